/*
 * Tests the whale-language compiler in two ways. Some tests read the instruction list or the flags
 * that CompiledFunction reports. Others run the compiled behaviour on a bare interpreter, stepping
 * the stub player loop frame by frame, and check the final value of X. Code that cannot compile
 * must throw with the failing line, counted from 0.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The whale language's compiler, checked through CompiledFunction (as the console and the
/// behaviour memory use it) and by running its machine code on a WhaleCodeInterpreter.
/// </summary>
public class CompilerTests
{
	static CompiledFunction Compile(string code)
	{
		// Every test compiles under the same function name; the code is passed as given, so braces
		// must already be in it.
		return new CompiledFunction(new FunctionData { Name = "TEST", BracedFunctionCode = code }, string.Empty, true);
	}

	static List<MachineInstruction> MachineCode(string code)
	{
		string formatted;
		CodeBlock blocks;
		// Only the instruction list is kept; the formatted text and block tree are dropped.
		return WhaleCodeCompiler.GetCompilation(code, out formatted, out blocks);
	}

	/// <summary>
	/// Runs the code on an interpreter with no whale body (only SET and flow control need none) and
	/// returns the value that X had when the code finished.
	/// </summary>
	static float RunAndReadX(string code)
	{
		// Clears objects left from earlier tests so this interpreter runs alone.
		PlayerLoop.Reset();
		var mind = new GameObject("mind").AddComponent<WhaleCodeInterpreter>();
		// NaN stays if X is never set, so such a run fails any equality check.
		float x = float.NaN;
		mind.OnFunctionInstructionPointerChange += (queue, frames) => {
			var v = mind.GetVariableSilentWithString("X");
			if (v != null) x = v.Value;
		};
		mind.QueueFunctionAndPutOntoStack(Compile(code));
		// Runs at most 20 frames of 0.02 s, stopping once nothing is stacked or queued; the next
		// assert then fails any code that needed more frames.
		for (int i = 0; i < 20 && (mind.currentFrameStack.Count > 0 || mind.nextCommandsQueue.Count > 0); i++)
			PlayerLoop.RunFrame(0.02f);
		Assert.Empty(mind.currentFrameStack);
		return x;
	}

	[Theory]
	[InlineData("TAIL UP", BodyPart.Tail, "UP")]
	[InlineData("body extreme down", BodyPart.Body, "EXTREME DOWN")]
	[InlineData("JAW POSE // a variable as the position", BodyPart.Jaw, "POSE")]
	public void BodyCommandIsOneLineBodyCommand(string code, BodyPart part, string position)
	{
		Assert.True(Compile(code).IsOneLineBodyCommand());
		// The command is the second instruction; the test checks that part and position survive,
		// and that the // text is dropped.
		var command = MachineCode(code)[1];
		Assert.Equal(part, command.WhaleCommandBodyPart);
		Assert.Equal(position, command.Text);
	}

	[Theory]
	[InlineData("BUBBLES", WhaleNonBodyAction.Exhale, "")]
	[InlineData("SING TO ALL", WhaleNonBodyAction.Sing, "ALL")]
	public void NonBodyCommandCarriesActionAndArgument(string code, WhaleNonBodyAction action, string argument)
	{
		var compiled = Compile(code);
		Assert.True(compiled.IsOneLineNonBodyCommand());
		Assert.False(compiled.IsOneLineBodyCommand());
		var command = MachineCode(code)[1];
		Assert.Equal(action, command.WhaleNonBodyAction);
		Assert.Equal(argument, command.Text);
	}

	[Theory]
	[InlineData(5, 1)]
	[InlineData(2, 2)]
	[InlineData(0, 3)]
	[InlineData(-1, 3)]
	public void IfElseIfElseRunsOneBranch(int start, int expected)
	{
		// Start 2 fails X > 3 but passes X > 1, giving 2; 0 and -1 fail both, giving 3.
		Assert.Equal(expected, RunAndReadX(
			"SET X TO " + start + "\nIF X > 3 {\n SET X TO 1\n} ELSE IF X > 1 {\n SET X TO 2\n} ELSE {\n SET X TO 3\n}"));
	}

	[Fact]
	public void IndentedWhileLoopsUntilItsConditionFails()
	{
		// Indentation becomes braces first; X counts 0, 1, 2, 3, 4, and the loop stops when 4 < 4
		// fails.
		Assert.Equal(4, RunAndReadX(FormattedText.GetBracedCodeFromIndented("SET X TO 0\nWHILE X < 4\n    SET X TO X + 1")));
	}

	[Fact]
	public void RepeatRunsItsBlockNTimes()
	{
		// Three passes of +2 give 6; the ## line is a note, not a step.
		Assert.Equal(6, RunAndReadX("SET X TO 0\nREPEAT 3\n{\n## twice as fast\nSET X TO X + 2\n}"));
	}

	[Fact]
	public void StopWhenLeavesItsBlockOnceTheConditionHolds()
	{
		// LOOP never ends by itself; STOPWHEN breaks out once X reaches 3, then +10 gives 13.
		Assert.Equal(13, RunAndReadX("SET X TO 0\nSTOPWHEN X > 2\n{\nLOOP\n{\nSET X TO X + 1\n}\n}\nSET X TO X + 10"));
	}

	[Fact]
	public void ReturnLeavesTheBehaviour()
	{
		Assert.Equal(1, RunAndReadX("SET X TO 1\nRETURN\nSET X TO 2"));
	}

	[Fact]
	public void WaitIsOneWaitStepOnItsLine()
	{
		var code = MachineCode("TAIL UP\nWAIT");
		Assert.Equal(MachineInstruction.InstructionCode.WaitStep, code[3].Code);
		Assert.Equal(1, code[3].LineNumber);
	}

	[Theory]
	[InlineData("TAIL", 0)]
	[InlineData("TAIL UP\nIF DEPTH\n{\nBUBBLES\n}", 1)]
	[InlineData("TAIL UP\nELSE\n{\nBUBBLES\n}", 1)]
	[InlineData("WHILE TRUE\n{\nTAIL UP\n}\n}", 4)]
	[InlineData("SET X TO", 0)]
	[InlineData("HALT\nREPEAT\n{\nBUBBLES NOW\n}", 3)]
	public void CodeThatCannotCompileThrowsWithItsLine(string code, int line)
	{
		var e = Assert.Throws<WhaleCodeCompilerException>(() => Compile(code));
		Assert.Equal(line, e.LineNumber);
	}
}
