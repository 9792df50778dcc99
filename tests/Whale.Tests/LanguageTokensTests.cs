/*
 * Checks how the whale language's text is split and read by the classes that use it. Flow lines
 * are parsed into a CodeBlock condition, queue lines are classified by their first token, and
 * highlighting tokens must rebuild a line character for character. Conditions are also evaluated
 * on a bare interpreter whose one frame holds a variable, covering keyword values, compass and
 * tilt angles, and unknown names.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The whale language's tokens, checked through the classes that read them: CodeBlock (compiling
/// conditions), RollingQueueLineData and BlockData (the queue display), syntax highlighting's
/// whitespace-keeping tokenising, and BooleanCondition reading variables through TokenisedString.
/// </summary>
public class LanguageTokensTests
{
	static CodeBlock Line(string line)
	{
		// Parses a one-line program and returns its only block.
		return CodeBlock.Parse(new List<string> { line }).subBlocks[0];
	}

	[Theory]
	[InlineData("WHILE SPEED IS SLOW", ControlFlowType.While, "SPEED", Comparitor.Equal, "SLOW")]
	[InlineData("ELSE IF depth is less than  very  deep", ControlFlowType.ElseIf, "DEPTH", Comparitor.LessThan, "VERY DEEP")]
	[InlineData("STOPWHEN DEPTH>10", ControlFlowType.StopWhen, "DEPTH", Comparitor.GreaterThan, "10")]
	[InlineData("IF TRUE", ControlFlowType.If, "", Comparitor.True, "")]
	public void CodeBlockReadsTheConditionOfAFlowLine(string line, ControlFlowType flow, string left, Comparitor comparitor, string right)
	{
		var block = Line(line);
		Assert.Equal(flow, block.ControlFlowType);
		var condition = block.Condition;
		Assert.Equal(left, condition.Variable1);
		Assert.Equal(comparitor, condition.Comparitor);
		Assert.Equal(right, condition.Variable2);
	}

	[Theory]
	[InlineData("IF BANANA")]
	[InlineData("WHILE DEPTH >")]
	[InlineData("IF")]
	public void MalformedConditionGivesNoCondition(string line)
	{
		var block = Line(line);
		// A bad condition still leaves a flow block, only with a null Condition, so callers must
		// check for null.
		Assert.True(block.IsControlFlow);
		Assert.Null(block.Condition);
	}

	[Theory]
	[InlineData("TAIL VERY UP", TokenType.BodyPart, true)]
	[InlineData("  WAIT", TokenType.Wait, true)]
	[InlineData("BUBBLES", TokenType.NonBodyAction, true)]
	[InlineData("SWIM 3", TokenType.FunctionAndParameter, false)]
	[InlineData("DOWN", TokenType.FunctionAndParameter, false)]
	[InlineData("SET X TO X + 1", TokenType.Set, false)]
	[InlineData("## a note", TokenType.CommentStart, false)]
	[InlineData("{", TokenType.BlockStart, false)]
	[InlineData("    }", TokenType.BlockEnd, false)]
	public void QueueLineKnowsItsKind(string code, TokenType first, bool isQueueCommand)
	{
		var line = new RollingQueueLineData(code, 0, 0, string.Empty, 0);
		Assert.True(line.HasCode);
		Assert.Equal(first, line.FirstTokenType);
		Assert.Equal(isQueueCommand, line.IsQueueCommand);
	}

	[Theory]
	[InlineData("REPEAT 3", BlockType.loop)]
	[InlineData("DO", BlockType.doThings)]
	[InlineData("ELSE", BlockType.ifStatement)]
	[InlineData("WHILE X < 3", BlockType.whileLoop)]
	public void BlockDataTakesItsTypeFromTheFlowKeyword(string code, BlockType type)
	{
		Assert.Equal(type, new BlockData(new RollingQueueLineData(code, 0, 1, string.Empty, 0)).type);
	}

	[Fact]
	public void HighlightTokensRebuildTheLineExactly()
	{
		const string line = "  If depth  >=10 {\tTAIL  up and JAW OPEN } ## deep enough";
		var types = new List<TokenType>();
		var rebuilt = string.Empty;
		// IncludeSpaces keeps whitespace as tokens, which is what lets the concatenation match the
		// line, tab and double spaces included.
		foreach (var token in Tokeniser.TokeniseLine(line, Tokeniser.TokeniserOptions.IncludeSpaces))
		{
			rebuilt += token.tokenOrigText;
			if (token.tokenType != TokenType.WhiteSpace)
				types.Add(token.tokenType);
		}
		Assert.Equal(line, rebuilt);
		// ">=10" splits into a comparitor and a value; positions such as up and OPEN tokenise as
		// variables; the note text is one token; a LineEnd token closes the line.
		Assert.Equal(new[] {
			TokenType.FlowControl, TokenType.Variable, TokenType.Comparitor, TokenType.Variable, TokenType.BlockStart,
			TokenType.BodyPart, TokenType.Variable, TokenType.And, TokenType.BodyPart, TokenType.Variable, TokenType.BlockEnd,
			TokenType.CommentStart, TokenType.CommentText, TokenType.LineEnd }, types);
	}

	[Theory]
	[InlineData("X IS VERY DEEP", ConditionResult.True)]
	[InlineData("X > 5", ConditionResult.True)]
	[InlineData("DEEP IS X", ConditionResult.False)]
	[InlineData("Y > 5", ConditionResult.DidNotParse)]
	public void ConditionReadsKeywordsAndFrameVariables(string text, ConditionResult expected)
	{
		PlayerLoop.Reset();
		var mind = new GameObject("mind").AddComponent<WhaleCodeInterpreter>();
		var frame = new Frame(null);
		// Set as lower-case x but read as X below, so lookup ignores case; 130 is the depth being
		// compared.
		frame.SetVariable("x", new Variable(Variable.Context.Depth, 130));
		mind.currentFrameStack.Add(frame);
		// Y names no variable in the frame, so it gives DidNotParse rather than False.
		Assert.Equal(expected, mind.EvaluateBooleanCondition(BooleanCondition.ParseSingle(text, true)));
	}

	[Theory]
	[InlineData(Variable.Context.AngleAbsoluteDirection, 135, "X IS SOUTH EAST", ConditionResult.True)]
	[InlineData(Variable.Context.AngleAbsoluteDirection, 70, "X IS EAST", ConditionResult.False)]
	[InlineData(Variable.Context.AngleAbsoluteDirection, 70, "X IS ENE", ConditionResult.True)]
	[InlineData(Variable.Context.AngleAbsoluteDirection, 90, "X IS RIGHT OF NORTH", ConditionResult.True)]
	[InlineData(Variable.Context.AngleAbsoluteDirection, 90, "X IS LEFT OF NORTH", ConditionResult.False)]
	[InlineData(Variable.Context.AngleAbsoluteTilt, 60, "X > STRAIGHT", ConditionResult.True)]
	[InlineData(Variable.Context.AngleAbsoluteTilt, 60, "X < STRAIGHT", ConditionResult.False)]
	public void AngleConditionsTakeTheLongestKeywordAndTurnClockwise(Variable.Context context, float value, string text, ConditionResult expected)
	{
		PlayerLoop.Reset();
		var mind = new GameObject("mind").AddComponent<WhaleCodeInterpreter>();
		var frame = new Frame(null);
		frame.SetVariable("x", new Variable(context, value));
		mind.currentFrameStack.Add(frame);
		Assert.Equal(expected, mind.EvaluateBooleanCondition(BooleanCondition.ParseSingle(text, true)));
	}

	[Fact]
	public void AVariableEvaluatesForAnyContextItShares()
	{
		var depth = new Variable(Variable.Context.Depth, 5);
		// Depth shares the Number context, so the same instance comes back; Boolean is not shared
		// and throws.
		Assert.Same(depth, depth.GetEvaluatedVariableForContext(Variable.Context.Number));
		Assert.Throws<IncorrectContextException>(() => depth.GetEvaluatedVariableForContext(Variable.Context.Boolean));
	}
}
