using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class CodeBlock {

	public string originalLine;
	public List<Token> tokenised = new List<Token>();
	public List<CodeBlock> subBlocks;
	
	public int BlockStart {get; private set;}
	public int BlockEnd  {get; private set;}

	public int LineNumber {
		get {
			return this.BlockStart;
		}
	}

	private void SetLine(string line)
    {
		this.originalLine = line; 

		this.tokenised = new List<Token>(Tokeniser.TokeniseLine(line, Tokeniser.TokeniserOptions.None));
	}

	/// <summary>
	/// An end of -1 means the end of the list. For a block header at i, children are parsed from
	/// i+2 (after the "{") up to endOfBlock, exclusive. The loop then resumes at endOfBlock+1, so
	/// the line at endOfBlock is never parsed as a leaf.
	/// </summary>
	public static CodeBlock Parse(List<string> lines, int start = 0, int end = -1) {
		var blocks = new List<CodeBlock>();
		for (int i = start; i <  (end != -1 ? end : lines.Count); i++) {
			if (i < lines.Count-1 && lines[i+1] == "{") {
				var endOfBlock = WhaleCodeCompiler.FindEndOfBlock(lines, i, false);
				var blockBlock = Parse(lines, i+2, endOfBlock);
				blockBlock.SetLine(lines[i]);
				blockBlock.BlockStart = i;
				blockBlock.BlockEnd = endOfBlock;
				blocks.Add(blockBlock);
				i = endOfBlock;
			} else {
				var line = new CodeBlock();
				line.SetLine(lines[i]);
				line.BlockEnd
					= line.BlockStart
					= i;
				blocks.Add(line);
			}
		}
		// A range holding only one empty line collapses to that leaf instead of being wrapped.
		if (blocks.Count == 1 && blocks[0].originalLine == string.Empty) {
			return blocks[0];
		}
		// A wrapper has a null originalLine and an empty token list, so IsControlFlow is false for
		// it.
		var b = new CodeBlock();
		// An empty range gives null subBlocks rather than an empty list.
		b.subBlocks = blocks.Count != 0 ? blocks : null; 
		b.BlockStart = start;
		b.BlockEnd 
			= end != -1 
				? end 
				: lines.Count;
		return b;
	}
	
	
	public TokenType FirstTokenType {
		get {
			if (this.tokenised.Count > 0) 
				return this.tokenised[0].tokenType;
			return TokenType.Undefined;
		}
	}

	public bool IsControlFlow {
		get {
			return this.tokenised.Count > 0 && this.tokenised[0].tokenType == TokenType.FlowControl;
		}
	}

	public ControlFlowType ControlFlowType {
		get {
			// Non-flow lines cast 0 to ControlFlowType.
			return (ControlFlowType)(this.IsControlFlow ? this.tokenised[0].tokenEnumData : 0);
		}
	}

	public bool HasCondition {
		get {
			return this.HasLongCondition || this.HasShortCondition;
		}
	}

	public bool HasLongCondition {
		get {
			return this.IsControlFlow
				&& this.tokenised.Count >= 4 
				&& this.tokenised[1].tokenType == TokenType.Variable 
				&& this.tokenised[2].tokenType == TokenType.Comparitor 
				&& this.tokenised[3].tokenType == TokenType.Variable;
		}
	}
	/// <summary>
	/// This never overlaps the long form: that form needs a Variable at index 1, while this one
	/// needs a Comparitor there.
	/// </summary>
	public bool HasShortCondition {
		get {
			return this.IsControlFlow 
				&& this.tokenised.Count >= 2 
				&& this.tokenised[1].tokenType == TokenType.Comparitor;
		}
	}

	public BooleanCondition Condition {
			get {
				if (this.HasLongCondition) {
					// Operands use tokenStringData, while the stored text joins each token's
					// original text with single spaces.
					return new BooleanCondition(this.tokenised[1].tokenStringData, (Comparitor)this.tokenised[2].tokenEnumData, this.tokenised[3].tokenStringData, this.tokenised[1].tokenOrigText + " " + this.tokenised[2].tokenOrigText  + " " +this.tokenised[3].tokenOrigText);
				} else if (this.HasShortCondition) {
					// A short condition has empty-string operands rather than null ones.
					return new BooleanCondition(string.Empty, (Comparitor)this.tokenised[1].tokenEnumData, string.Empty, this.tokenised[1].tokenOrigText);
				}
				return null;
			}
	}

    public override string ToString() {
        return this.originalLine + " " + this.BlockStart + ":" + this.BlockEnd + "\n" + (this.subBlocks != null ? string.Join("\n", this.subBlocks.ConvertAll((CodeBlock b) => { return b.originalLine; }).ToArray()) : "no subblocks");
    }
}
