using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class FormattedText {

	[System.Serializable]
	public class Line {
		public string Text = string.Empty;
		public int IndentationLevel;

		/// <summary>
		/// Renders the line with spaces for indentation, e.g. level 2 with size 4 gives 8 spaces
		/// before Text.
		/// </summary>
		public string GetText(int indentSize) {
			return new string(' ', indentSize*IndentationLevel) + Text;
		}

		public int FormattedLength(int indentSize) {
			return IndentationLevel*indentSize + Text.Length;
		}

		/// <summary>
		/// Only the start of the trimmed, upper-cased text is checked, so a line such as "IFFY"
		/// also counts as a block start.
		/// </summary>
		public bool IsBlockStart {
			get {
				var keywords = Text.Trim().ToUpper();
				return keywords.StartsWith("WHILE") ||
					keywords.StartsWith("IF") ||
					keywords.StartsWith("LOOP") ||
					keywords.StartsWith("BLOCK") ;
			}
		}
	}

	public int lineNum;
	public int charPosInLine;
	public List<Line> lines;
	public bool strictIndentation;
	public int indentSize = 4;

	/// <summary>
	/// Clear leaves one empty line, so lines is never empty after construction and lineNum 0 is
	/// always valid.
	/// </summary>
	public FormattedText() {
		lines = new List<Line>();
		Clear();
	}

	/// <summary>
	/// Converts indentation-based code to braced code, e.g. "IF X\n    Y" becomes "IF X\n{\n
	/// Y\n" with a closing brace only when a later line drops back.
	/// </summary>
	public static string GetBracedCodeFromIndented(string indentedCode, int indentSize = 4) {
		var f = new FormattedText();
		f.SetAlreadyFormattedText(indentedCode, indentSize);

		return f.GetBracedText(indentSize);
	}

	public void Clear() {
		lines.Clear();
		lines.Add(new Line() {Text = string.Empty, IndentationLevel = 0});
		lineNum = 0;
		charPosInLine = 0;
	}

	public string GetBracedText(int indentationSize = 4) {
		var str = string.Empty;
		for (int i=0; i<lines.Count; i++) {

			// Blank lines take the previous line's level and keep it, so they never open or close
			// a block and later lines compare against that level.
			var previousIndentationLevel = 0;

			if (i > 0 ) {
				previousIndentationLevel = lines[i-1].IndentationLevel;
			}

			if (lines[i].Text.Trim() == string.Empty) {
				lines[i].IndentationLevel = previousIndentationLevel;
			}

			var indentationDiff = lines[i].IndentationLevel - previousIndentationLevel;

			// One opening brace per level gained, each written at the level being left, e.g. going
			// from 0 to 2 writes "{" at 0 and "{" at 4 spaces.
			for (int indDiff = 0; indDiff<indentationDiff; indDiff++) {
				str += new string(' ', indentationSize*(previousIndentationLevel + indDiff)) + "{\n";
			}
			// One closing brace per level lost; the Max keeps the brace column from going
			// negative.
			for (int indDiff = 0; indDiff>indentationDiff; indDiff--) {
				str += new string(' ', indentationSize*Mathf.Max(0, previousIndentationLevel + indDiff - 1)) + "}\n";
			}

			str +=
				new string(' ', indentationSize*lines[i].IndentationLevel) +
				lines[i].Text +
				"\n";
		}

		return str;
	}

	/// <summary>
	/// Tabs become indentSize spaces first, then each whole leading run of indentSize spaces counts
	/// as one level; leftover spaces stay in Text.
	/// </summary>
	public void SetAlreadyFormattedText(string text, int indentSize) {
		var indentation = new string(' ', indentSize);

		text = text.Replace("\t", indentation);

		// Clear adds a placeholder line, so the list is emptied again before the split lines are
		// added.
		Clear();
		lines.Clear();
		var linesInText = text.Split(new char[] {'\n'});
		foreach (var lstr in linesInText) {
			var dechortedLine = lstr;
			var a = 0;
			while (dechortedLine.StartsWith(indentation)) {
				dechortedLine = dechortedLine.Substring(indentSize);
				a++;
			}

			lines.Add(new Line() {Text=dechortedLine, IndentationLevel = a});
		}
	}

	/// <summary>
	/// Returns the text upper-cased, with the caret offset in that joined string, counting
	/// indentation on the caret line.
	/// </summary>
	public string GetFormattedText(out int carretPosition) {
		var linesArray = lines.ConvertAll(l => l.GetText(indentSize).ToUpper()).ToArray();
		var j = string.Join("\n", linesArray);
		carretPosition = 0;
		// Each line before the caret line adds its rendered length plus one for the joining
		// newline.
		for (int i=0; i<lineNum; i++) {
			carretPosition += linesArray[i].Length+1;
		}
		Debug.Log(lineNum + "/" + lines.Count);
		carretPosition += lines[lineNum].IndentationLevel*indentSize;
		carretPosition += charPosInLine;

		return j;
	}

	/// <summary>
	/// Inverse of GetFormattedText: maps an offset in the rendered text back to a line and an
	/// offset in unindented text. A caret inside indentation is clamped to 0; past the end,
	/// charPosInLine stays -1.
	/// </summary>
	public void GetFormattedCharPosition(int carretPosition, out int lineNum, out int charPosInLine) {
		var cPos = carretPosition+0;
		charPosInLine = -1;

		lineNum = 0;

		while (lineNum < lines.Count) {
			if (lineNum != 0) {
				cPos--; //Accounting for a newline at the end of each line
			}
			var len = lines[lineNum].FormattedLength(indentSize);
			// Strictly greater, so an offset exactly at a line's end stays on that line instead of
			// moving to the next.
			if (cPos > len) {
				cPos-=len;
			} else {
				cPos -= lines[lineNum].IndentationLevel*indentSize;
				if (cPos < 0 ) {
					Debug.LogWarning("Carret inside indentation, limiting to start of line sans indentation");
				}
				cPos = Mathf.Max(0, cPos);
				charPosInLine = cPos;
				break;
			}
			lineNum++;
		}
	}


	public void RegisterNewCarretPosition(int carretPosition, int carretMovement) {
		Debug.Log("Carret movement " + carretMovement);
		// A move of -1 at column 0 goes to the end of the previous line without re-deriving the
		// position from the rendered offset.
		if (charPosInLine == 0 && lineNum > 0 && carretMovement == -1) {//Moving up at the beginning of a line
			lineNum--;
			charPosInLine = lines[lineNum].Text.Length;
			return;
		} else {
			GetFormattedCharPosition(carretPosition, out lineNum, out charPosInLine);
		}

		Debug.LogWarning("RegisterNewCarretPosition " + carretPosition + ":" + lineNum + ":" + charPosInLine);
	}

	/*
	Scenario 1: no additional indent; non-block line; adds new lines at 0 indentation; last line stays the same ; end up at end of last line
	Scenario 2: no additional indent; block line; adds new lines at  +1 indentation; end up at end of last line

	Scenario 3: text added directly after block beginning; adds one indent level to all new lines; no additinoal indentation; last line in [lineNum] stays the same; end up at end of last line

	Scenario 4: text added in middle of non-block line; adds new lines at 0 indentation;  text is added after pasted text; [lineNum] set to one after pasted text; caret set to after the pasted text ended
	Scenario 5: text added in middle of block line; caret ok
	Scenario 6: text added before block (same level)
	Scenario 7: text added directly after block, multiple lines, after B line is non-B

	 */
	public void RegisterNewTextAtCarretPosition(string newText, bool carretGoesToEndOfNewText = true) {
		// A tab indents only at column 0 and is never inserted as text.
		if (newText == "\t") {
			Debug.LogWarning("INDENTAITONSSS");
			if (charPosInLine == 0) {
				TryAddIndentationAtCaretPosition();
			}
			return;
		}

		var linesStrings = newText.Split(new char[]{'\n'});

		var firstLine = linesStrings[0];
		var restOfLines = new List<string>(linesStrings);
		restOfLines.RemoveAt(0);


		// True on the last line, where there is no following line to copy an indentation level
		// from.
		var insertingAtEndOfLines = lineNum >= lines.Count - 1;


		var previousLineIndentation = lines[lineNum].IndentationLevel;
		var nextLineIndentation = insertingAtEndOfLines ? previousLineIndentation : lines[lineNum+1].IndentationLevel;
		var thereisAnotherLineIncreasingIndentation = nextLineIndentation > previousLineIndentation;
		var thereisAnotherLineDecreasingIndentation = nextLineIndentation < previousLineIndentation;

		// Pasted lines keep the caret line's level, or the next line's level when that is deeper,
		// so text pasted right after a block start lands inside the block.
		int newLinesIndentationLevel = previousLineIndentation;

		if (!insertingAtEndOfLines) {
			if (thereisAnotherLineIncreasingIndentation) {
				newLinesIndentationLevel = nextLineIndentation;
			}
		}

		var partBeforeCarret = lines[lineNum].Text.Substring(0, charPosInLine);
		var partAfterCarret = lines[lineNum].Text.Substring(charPosInLine);



		lines[lineNum].Text = partBeforeCarret + firstLine; //Dont forget first line

		// Lines after the first are inserted below the caret line; the first pasted line was
		// already joined onto the text before the caret.
		lines.InsertRange(lineNum + 1, restOfLines.ConvertAll(l => new Line() {Text = l, IndentationLevel = newLinesIndentationLevel}));

		//Add remaining text
		var lineToPutTheRestOfTheCaretLine = lineNum + restOfLines.Count;
		// Taken before partAfterCarret is reattached, so the caret ends right after the pasted
		// text.
		var lengthOfLastInsertion = lines[lineToPutTheRestOfTheCaretLine].Text.Length;
		// The rest of the caret line follows the last inserted line.
		lines[lineToPutTheRestOfTheCaretLine].Text = lines[lineToPutTheRestOfTheCaretLine].Text + partAfterCarret;

		//Update caret position to be after the pasted text
		lineNum = lineToPutTheRestOfTheCaretLine;
		charPosInLine = lengthOfLastInsertion;

	}

	//Returns remaing number of characters that indentation could not increase by because indentation cannot be smaller than the next line's
	public int TryRemoveIndentationAtLine(int lineNumberToRemove) {
		if (!strictIndentation) {
			if (lines[lineNum].IndentationLevel > 0) {
				lines[lineNum].IndentationLevel -= 1;
				return 1;
			}
			return 0;
		}

		//Others are too high
		if (lineNum == lines.Count-1) {
			return 0;
		}

		// In strict mode a line may not go shallower than the line below it.
		if (lines[lineNum].IndentationLevel > lines[lineNum+1].IndentationLevel || !strictIndentation) {
			var diffMax = Mathf.Min(1, lines[lineNum].IndentationLevel - lines[lineNum+1].IndentationLevel);
			lines[lineNum].IndentationLevel -= diffMax;
			return diffMax;
		}
		return 0;
	}

	//Returns remaing number of characters that indentation could not increase by because indentation cannot be smaller than the next line's
	public int TryAddIndentationAtCaretPosition() {
		if (!strictIndentation) {
			lines[lineNum].IndentationLevel += 1;
			return 1;
		}

		//Others are too low
		if (lineNum == 0) {
			return 0;
		}

		if (lines[lineNum].IndentationLevel < lines[lineNum-1].IndentationLevel) {
			var diffMax = Mathf.Min(1, lines[lineNum-1].IndentationLevel - lines[lineNum].IndentationLevel);
			lines[lineNum].IndentationLevel += diffMax;
			return diffMax;
		}

		return 0;
	}

	/// <summary>
	/// Replays a deletion from the input field on the line model; counts include rendered
	/// indentation and a newline per line join.
	/// </summary>
	public void RegisterRemovalOfCharacters(string charactersDeleted, bool deletedBackwards) {

		var toDeleteCount = charactersDeleted.Length;

		if (deletedBackwards) { 
			// Cap so a count that never reaches zero cannot freeze the frame.
			var maxIterFail = 100;
			while (toDeleteCount > 0) {
				maxIterFail--;
				if (maxIterFail <= 0) {
					Debug.LogError("Infinite loop found");
					break;
				}
				if (charPosInLine == 0) {
					if (lineNum == 0) {
						Debug.LogWarning("trying to delete character before the beginning of the text!");
					} else {
						var indentationCount = lines[lineNum].IndentationLevel * indentSize;
						// Joining with the previous line uses up this line's indentation plus one
						// newline, e.g. level 1 with size 4 costs 5 characters.
						if (toDeleteCount >= indentationCount+1) { //Can remove until previous line end
							lineNum--;
							charPosInLine = lines[lineNum].Text.Length;
							lines[lineNum].Text += lines[lineNum+1].Text;
							lines.RemoveAt(lineNum+1);

							toDeleteCount -= indentationCount+1;
						} else if (toDeleteCount == 1) {
							var removed = TryRemoveIndentationAtLine(lineNum);
							if (removed == 0) {
								toDeleteCount = indentationCount+1;
							} else {
								toDeleteCount = 0;
							}
						} else {
							toDeleteCount = 0;
						}
					}
				} else {
					if (toDeleteCount >= charPosInLine) {
						lines[lineNum].Text = lines[lineNum].Text.Substring(charPosInLine);
						toDeleteCount-=charPosInLine;
						charPosInLine-=charPosInLine;
					} else if (toDeleteCount < charPosInLine) {
						lines[lineNum].Text = lines[lineNum].Text.Substring(0, charPosInLine-toDeleteCount) + lines[lineNum].Text.Substring(charPosInLine);
						charPosInLine -= toDeleteCount;
						toDeleteCount -= toDeleteCount;
					} 
				}
			}
		} else {
			var maxIterFail = 100;
			while (toDeleteCount > 0) {
				maxIterFail--;
				if (maxIterFail <= 0) {
					Debug.LogError("Infinite loop found");
					break;
				}
				var lengthAfterCarret = lines[lineNum].Text.Length - charPosInLine;
				if (charPosInLine == lines[lineNum].Text.Length) {
					if (lineNum == lines.Count-1) {
						Debug.LogWarning("trying to delete character after the end of the text!");						
					} else {

						// A forward join also uses up the next line's indentation plus its
						// newline.
						var indentationCount = lines[lineNum+1].IndentationLevel * indentSize;
						lines[lineNum].Text += lines[lineNum+1].Text;
						lines.RemoveAt(lineNum+1);
						toDeleteCount -= indentationCount+1;
					}
				} else if (toDeleteCount >= lengthAfterCarret) {
					lines[lineNum].Text = lines[lineNum].Text.Substring(0, charPosInLine);
					toDeleteCount -= lengthAfterCarret;
				} else if (toDeleteCount < lengthAfterCarret) {
					lines[lineNum].Text = lines[lineNum].Text.Substring(0,charPosInLine) + lines[lineNum].Text.Substring(charPosInLine + toDeleteCount);
					toDeleteCount -= toDeleteCount;
				} 
			}
		}
	}

	public void EnsureIndentationValidity() {
	}
} 
