using System;
using System.Collections.Generic;

/// <summary>
/// Splits whale code into tokens using the Keywords tables. Keywords match whatever the case and
/// only as whole words ("DOWN" is not DO), and a space inside a keyword matches any run of
/// whitespace. With IncludeSpaces every run of whitespace becomes a WhiteSpace token, so joining
/// the tokens' original texts gives back the input exactly; with None whitespace is dropped.
/// </summary>
public static class Tokeniser {

	public enum TokeniserOptions {
		None,
		IncludeSpaces
	}

	/// <summary>
	/// Braces are tokens wherever they stand, a comment goes last as CommentStart and
	/// CommentText, and the line always ends with a LineEnd token, so a blank line gives only
	/// LineEnd.
	/// </summary>
	public static IEnumerable<Token> TokeniseLine(string line, TokeniserOptions options) {
		var tokens = new List<Token>();
		string code, commentSymbols, commentText;
		bool hasComment = Keywords.ParseLineForComments(line ?? string.Empty, out code, out commentSymbols, out commentText);

		int start = 0;
		for (int i = 0; i <= code.Length; i++) {
			if (i == code.Length || code[i] == '{' || code[i] == '}') {
				AddStatement(tokens, code.Substring(start, i - start), options);
				if (i < code.Length) {
					Add(tokens, code[i] == '{' ? TokenType.BlockStart : TokenType.BlockEnd, code[i].ToString(), 0, options);
				}
				start = i + 1;
			}
		}

		if (hasComment) {
			Add(tokens, TokenType.CommentStart, commentSymbols, 0, options);
			if (options == TokeniserOptions.IncludeSpaces) {
				// The comment is kept whole, spaces and all.
				tokens.Add(new Token { tokenType = TokenType.CommentText, tokenStringData = commentText.Trim(), tokenOrigText = commentText });
			} else {
				tokens.Add(new Token { tokenType = TokenType.CommentText, tokenStringData = commentText.Trim(), tokenOrigText = commentText.Trim() });
			}
		}

		tokens.Add(new Token { tokenType = TokenType.LineEnd, tokenStringData = string.Empty, tokenOrigText = string.Empty });
		return tokens;
	}

	/// <summary>
	/// Clauses joined by AND, each "variable comparator variable" or a lone TRUE or FALSE. A clause
	/// that is neither becomes one MalformedBooleanCondition token.
	/// </summary>
	public static IEnumerable<Token> TokeniseBooleanCondition(string condition, TokeniserOptions options) {
		var tokens = new List<Token>();
		AddCondition(tokens, condition ?? string.Empty, options);
		return tokens;
	}

	/// <summary>
	/// The whole text as one Variable token; blank text gives none.
	/// </summary>
	public static IEnumerable<Token> TokeniseVariable(string variable, TokeniserOptions options) {
		var tokens = new List<Token>();
		Add(tokens, TokenType.Variable, variable ?? string.Empty, 0, options);
		return tokens;
	}

	#region Statements

	/// <summary>
	/// One statement (the code between braces): flow control, SET, WAIT, RETURN, a body command,
	/// a non-body action, or else a call of a behaviour with its parameter.
	/// </summary>
	static void AddStatement(List<Token> tokens, string s, TokeniserOptions options) {
		int start = SkipSpace(s, 0);
		if (start == s.Length) {
			Add(tokens, TokenType.WhiteSpace, s, 0, options);
			return;
		}

		string keyword;
		int flowType;
		int end = MatchLongest(s, start, Keywords.FlowControlKeywords, out flowType, out keyword);
		if (end != -1) {
			var flow = (ControlFlowType)flowType;
			Add(tokens, TokenType.FlowControl, s.Substring(0, end), flowType, options);
			var rest = s.Substring(end);
			switch (flow) {
				case ControlFlowType.If:
				case ControlFlowType.ElseIf:
				case ControlFlowType.While:
				case ControlFlowType.StopWhen:
					AddCondition(tokens, rest, options);
					break;
				case ControlFlowType.Loop:
					// The loop count, a number or a variable.
					Add(tokens, TokenType.Variable, rest, 0, options);
					break;
				default:
					// DO and ELSE take nothing after them.
					Add(tokens, TokenType.MalformedWhaleCommand, rest, 0, options);
					break;
			}
			return;
		}

		end = MatchKeyword(s, start, Keywords.Set);
		if (end != -1) {
			Add(tokens, TokenType.Set, s.Substring(0, end), 0, options);
			Add(tokens, TokenType.SetRemainderHACK, s.Substring(end), 0, options);
			return;
		}

		// WAIT and RETURN only as the whole statement; "WAIT 3" is left to be a call.
		if (IsWholeStatement(s, start, Keywords.Wait)) {
			Add(tokens, TokenType.Wait, s, 0, options);
			return;
		}
		if (IsWholeStatement(s, start, Keywords.Return)) {
			Add(tokens, TokenType.Return, s, 0, options);
			return;
		}

		int bodyPart;
		end = MatchLongest(s, start, Keywords.BodyPartKeywords, out bodyPart, out keyword);
		if (end != -1) {
			Add(tokens, TokenType.BodyPart, s.Substring(0, end), bodyPart, options);
			var rest = s.Substring(end);
			// "TAIL UP AND JAW OPEN": the position ends at AND, and the rest is a statement again.
			int and = FindKeyword(rest, 0, Keywords.And);
			var position = and == -1 ? rest : rest.Substring(0, and);
			if (position.Trim() == string.Empty) {
				Add(tokens, TokenType.WhiteSpace, position, 0, options);
				tokens.Add(new Token { tokenType = TokenType.MalformedWhaleCommand, tokenStringData = string.Empty, tokenOrigText = string.Empty });
			} else {
				Add(tokens, TokenType.Variable, position, 0, options);
			}
			if (and != -1) {
				int andEnd = MatchKeyword(rest, and, Keywords.And);
				Add(tokens, TokenType.And, rest.Substring(and, andEnd - and), 0, options);
				AddStatement(tokens, rest.Substring(andEnd), options);
			}
			return;
		}

		int action;
		end = MatchLongest(s, start, Keywords.WhaleActionKeywords, out action, out keyword);
		if (end != -1) {
			Add(tokens, TokenType.NonBodyAction, s.Substring(0, end), action, options);
			Add(tokens, TokenType.NonBodyActionParameter, s.Substring(end), 0, options);
			return;
		}

		Add(tokens, TokenType.FunctionAndParameter, s, 0, options);
	}

	static void AddCondition(List<Token> tokens, string s, TokeniserOptions options) {
		if (s.Trim() == string.Empty) {
			Add(tokens, TokenType.WhiteSpace, s, 0, options);
			tokens.Add(new Token { tokenType = TokenType.MalformedBooleanCondition, tokenStringData = string.Empty, tokenOrigText = string.Empty });
			return;
		}
		int clauseStart = 0;
		while (true) {
			int and = FindKeyword(s, clauseStart, Keywords.And);
			if (and == -1) {
				AddClause(tokens, s.Substring(clauseStart), options);
				return;
			}
			AddClause(tokens, s.Substring(clauseStart, and - clauseStart), options);
			int andEnd = MatchKeyword(s, and, Keywords.And);
			Add(tokens, TokenType.And, s.Substring(and, andEnd - and), 0, options);
			clauseStart = andEnd;
		}
	}

	/// <summary>
	/// The comparator is the longest comparator keyword at the leftmost place one matches, so
	/// "IS LESS THAN" wins over "IS". TRUE and FALSE count only as a whole clause.
	/// </summary>
	static void AddClause(List<Token> tokens, string s, TokeniserOptions options) {
		var clause = Collapse(s);
		if (clause == Keywords.True || clause == Keywords.False) {
			Add(tokens, TokenType.Comparitor, s, (int)Keywords.ComparitorLibrary[clause], options);
			return;
		}

		for (int p = SkipSpace(s, 0); p < s.Length; p = SkipSpace(s, p + 1)) {
			int bestEnd = -1;
			string best = null;
			foreach (var keyword in Keywords.ComparitorKeywords) {
				if (keyword == Keywords.True || keyword == Keywords.False) {
					continue;
				}
				int end = MatchKeyword(s, p, keyword);
				if (end > bestEnd) {
					bestEnd = end;
					best = keyword;
				}
			}
			if (best == null) {
				continue;
			}
			var left = s.Substring(0, p);
			var right = s.Substring(bestEnd);
			if (left.Trim() == string.Empty || right.Trim() == string.Empty) {
				break;
			}
			Add(tokens, TokenType.Variable, left, 0, options);
			Add(tokens, TokenType.Comparitor, s.Substring(p, bestEnd - p), (int)Keywords.ComparitorLibrary[best], options);
			Add(tokens, TokenType.Variable, right, 0, options);
			return;
		}

		Add(tokens, TokenType.MalformedBooleanCondition, s, 0, options);
	}

	#endregion

	#region Helpers

	/// <summary>
	/// Adds text as one token of the given type, its leading and trailing whitespace split off
	/// into WhiteSpace tokens (dropped unless IncludeSpaces). Blank text adds no token of the
	/// type itself.
	/// </summary>
	static void Add(List<Token> tokens, TokenType type, string text, int enumData, TokeniserOptions options) {
		int start = SkipSpace(text, 0);
		int end = text.Length;
		while (end > start && char.IsWhiteSpace(text[end - 1])) {
			end--;
		}
		bool keepSpaces = options == TokeniserOptions.IncludeSpaces;
		if (start > 0 && keepSpaces) {
			tokens.Add(new Token { tokenType = TokenType.WhiteSpace, tokenStringData = string.Empty, tokenOrigText = text.Substring(0, start) });
		}
		if (end > start && type != TokenType.WhiteSpace) {
			var orig = text.Substring(start, end - start);
			tokens.Add(new Token { tokenType = type, tokenEnumData = enumData, tokenStringData = Collapse(orig), tokenOrigText = orig });
		}
		if (end < text.Length && keepSpaces) {
			tokens.Add(new Token { tokenType = TokenType.WhiteSpace, tokenStringData = string.Empty, tokenOrigText = text.Substring(end) });
		}
	}

	/// <summary>
	/// Upper case, trimmed, each run of whitespace made one space.
	/// </summary>
	static string Collapse(string s) {
		return string.Join(" ", s.ToUpperInvariant().Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
	}

	static int SkipSpace(string s, int i) {
		while (i < s.Length && char.IsWhiteSpace(s[i])) {
			i++;
		}
		return i;
	}

	static bool IsWholeStatement(string s, int start, string keyword) {
		int end = MatchKeyword(s, start, keyword);
		return end != -1 && SkipSpace(s, end) == s.Length;
	}

	static bool IsWordChar(char c) {
		return char.IsLetterOrDigit(c) || c == '_';
	}

	/// <summary>
	/// Where keyword, matched at pos, ends in s, or -1. Case is ignored, a space in the keyword
	/// matches a run of whitespace, and a keyword starting or ending with a letter must not run
	/// into a neighbouring letter.
	/// </summary>
	static int MatchKeyword(string s, int pos, string keyword) {
		if (keyword.Length == 0 || pos < 0 || pos >= s.Length) {
			return -1;
		}
		if (IsWordChar(keyword[0]) && pos > 0 && IsWordChar(s[pos - 1])) {
			return -1;
		}
		int i = pos;
		for (int k = 0; k < keyword.Length; k++) {
			if (keyword[k] == ' ') {
				if (i >= s.Length || !char.IsWhiteSpace(s[i])) {
					return -1;
				}
				i = SkipSpace(s, i);
			} else {
				if (i >= s.Length || char.ToUpperInvariant(s[i]) != keyword[k]) {
					return -1;
				}
				i++;
			}
		}
		if (IsWordChar(keyword[keyword.Length - 1]) && i < s.Length && IsWordChar(s[i])) {
			return -1;
		}
		return i;
	}

	/// <summary>
	/// The first place at or after from where keyword stands as a word, or -1.
	/// </summary>
	static int FindKeyword(string s, int from, string keyword) {
		for (int p = from; p < s.Length; p++) {
			if (MatchKeyword(s, p, keyword) != -1) {
				return p;
			}
		}
		return -1;
	}

	/// <summary>
	/// The longest keyword of the table matching at pos: where it ends (or -1), its enum value as
	/// int and the keyword.
	/// </summary>
	static int MatchLongest<T>(string s, int pos, Dictionary<T, IEnumerable<string>> table, out int enumData, out string keyword) where T : Enum {
		int bestEnd = -1;
		enumData = 0;
		keyword = null;
		foreach (var pair in table) {
			foreach (var candidate in pair.Value) {
				int end = MatchKeyword(s, pos, candidate);
				if (end > bestEnd) {
					bestEnd = end;
					enumData = Convert.ToInt32(pair.Key);
					keyword = candidate;
				}
			}
		}
		return bestEnd;
	}

	#endregion
}
