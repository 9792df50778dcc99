using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The editor tools built on the language, run in the scene as the editor ran them.
/// </summary>
public class LanguageToolsTests
{
	[Fact]
	public void WhaleCodeTestShowsEveryCompileStepAndTheFormattedFunction()
	{
		Scene.Build();
		var test = new GameObject("Whale Code Test").AddComponent<WhaleCodeTest>();
		test.testFunctionIsIndentedCode = true;
		test.testFunction = "if depth > 10\n    tail up\nbubbles";
		test.executeOnce = true;
		PlayerLoop.RunFrame(1 / 60f);
		Assert.False(test.executeOnce);
		Assert.Equal("IF DEPTH > 10\n{\n    TAIL UP\n}\nBUBBLES", test.formattedFunction.Replace("\r", "").TrimEnd());
		Assert.Contains(test.optimisedMachineCode, i => i.Code == MachineInstruction.InstructionCode.JumpIfFalse);
		Assert.True(test.rawMachineCode.Count >= test.optimisedMachineCode.Count);
	}

	[Fact]
	public void TesterToolsTokeniseAndEvaluateAgainstThePlayersMind()
	{
		Scene.Build();
		var tools = new GameObject("Testers");
		var lineTester = tools.AddComponent<CodeLineTester>();
		var tokeniserTester = tools.AddComponent<TokeniserTester>();
		lineTester.debugCommand = "depth < 10";
		tokeniserTester.line = "tail up";
		PlayerLoop.RunFrame(1 / 60f);
		Assert.Equal("TAIL UP", tokeniserTester.line);
		Assert.Equal(new[] { TokenType.BodyPart, TokenType.WhiteSpace, TokenType.Variable, TokenType.LineEnd }, tokeniserTester.tokens.Select(t => t.tokenType));
		Assert.StartsWith("Token Count: 3", lineTester.debugCommandOutput);
		Assert.EndsWith("=> True", lineTester.debugCommandOutput);
	}
}
