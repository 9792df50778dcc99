/*
 * Runs the editor-side language tools inside a freshly built scene and checks what each one
 * produces. Each test builds the scene with Scene.Build and attaches a tool component. The
 * mini-map test first instantiates a drawer for its tool. The test then sets the tool's public
 * request flags or input fields and advances the player loop a frame at a time, so the tool's
 * per-frame update picks the request up. Assertions read the output fields the tool fills in that
 * frame. Request flags such as executeOnce are expected to be cleared once served.
 */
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
		// The IF body is given by indentation. The expected formatted text shows that body
		// upper-cased and wrapped in braces.
		test.testFunctionIsIndentedCode = true;
		test.testFunction = "if depth > 10\n    tail up\nbubbles";
		test.executeOnce = true;
		// A single 1/60 s frame is enough for the tool to serve the request. executeOnce being
		// false afterwards shows it ran once and cleared the flag.
		PlayerLoop.RunFrame(1 / 60f);
		Assert.False(test.executeOnce);
		Assert.Equal("IF DEPTH > 10\n{\n    TAIL UP\n}\nBUBBLES", test.formattedFunction.Replace("\r", "").TrimEnd());
		// The IF must survive optimisation as a conditional jump.
		Assert.Contains(test.optimisedMachineCode, i => i.Code == MachineInstruction.InstructionCode.JumpIfFalse);
		// For this input, optimisation does not add instructions to the raw compiler output.
		Assert.True(test.rawMachineCode.Count >= test.optimisedMachineCode.Count);

		// A jump with no condition prints too; formatting on Enter keeps code that does not
		// compile as typed.
		test.formatOnEnter = true;
		// The loop has to produce an unconditional Jump, which the next assertion looks for.
		test.testFunction = "loop 2\n    tail up";
		test.executeOnce = true;
		PlayerLoop.RunFrame(1 / 60f);
		Assert.Contains(test.optimisedMachineCode, i => i.Code == MachineInstruction.InstructionCode.Jump);
		// Every instruction's printed form names the source line it came from.
		Assert.All(test.optimisedMachineCode, i => Assert.Contains(" @ Line ", i.ToString()));
		test.testFunction = "tail";
		test.executeOnce = true;
		PlayerLoop.RunFrame(1 / 60f);
		// Had formatting been applied, the text would read "TAIL". Equality with the lowercase
		// input shows it was left as typed.
		Assert.Equal("tail", test.testFunction);
	}

	[Fact]
	public void TesterToolsTokeniseAndEvaluateAgainstThePlayersMind()
	{
		Scene.Build();
		var tools = new GameObject("Testers");
		var lineTester = tools.AddComponent<CodeLineTester>();
		var tokeniserTester = tools.AddComponent<TokeniserTester>();
		// Both testers live on one object, so a single frame serves them together.
		lineTester.debugCommand = "depth < 10";
		tokeniserTester.line = "tail up";
		PlayerLoop.RunFrame(1 / 60f);
		// The tokeniser tester writes its line back upper-cased.
		Assert.Equal("TAIL UP", tokeniserTester.line);
		// UP is classed as a Variable token rather than a position keyword. A LineEnd token closes
		// the line.
		Assert.Equal(new[] { TokenType.BodyPart, TokenType.WhiteSpace, TokenType.Variable, TokenType.LineEnd }, tokeniserTester.tokens.Select(t => t.tokenType));
		Assert.StartsWith("Token Count: 3", lineTester.debugCommandOutput);
		Assert.EndsWith("=> True", lineTester.debugCommandOutput);
	}

	[Fact]
	public void WhaleCodeTesterRunsTheBehaviourAndFailsACheckOnAMissingTarget()
	{
		Scene.Build();
		// Set assigns the named field and returns the component, so the chain still yields the
		// WhaleCodeTester.
		var tester = new GameObject("Whale Code Tester").AddComponent<WhaleCodeTester>().Set("testFunction", "TAIL UP");
		// The three checks are a Label check, a check that the tail is up between 0.5 and 3 s, and
		// a distance check against "NOBODY", which the scene is expected not to contain.
		tester.testFunctionChecks = new[] {
			new WhaleCodeTester.TestCondition { type = WhaleCodeTester.TestCondition.CheckType.Label },
			new WhaleCodeTester.TestCondition { type = WhaleCodeTester.TestCondition.CheckType.BodyPartInPosition, bodyPart = BodyPart.Tail, bodyPosition = Position.Up, timeRange = new Vector2(0.5f, 3) },
			new WhaleCodeTester.TestCondition { type = WhaleCodeTester.TestCondition.CheckType.DistanceToTarget, targetName = "NOBODY" } }.ToList();
		tester.RunTest();
		// 120 frames of 1/60 s make 2 s, which falls inside the tail check's 0.5–3 s window.
		for (int i = 0; i < 120; i++) PlayerLoop.RunFrame(1 / 60f);
		// The Label check is not reported as testing; the other two are.
		Assert.Equal(new[] { false, true, true }, tester.testFunctionChecks.Select(c => c.Testing));
		Assert.Equal(WhaleCodeTester.TestCondition.TestStatus.Passed, tester.testFunctionChecks[1].TestState);
		Assert.Equal(WhaleCodeTester.TestCondition.TestStatus.Failed, tester.testFunctionChecks[2].TestState);
		Assert.NotEqual("All checks passed", tester.testingStatus);
	}

	[Fact]
	public void BehaviourMemoryTestCompilesASavedBehaviourButNotABrokenOne()
	{
		Scene.Build();
		var test = Object.FindObjectOfType<BehaviourMemory>().gameObject.AddComponent<BehaviourMemoryTest>();
		// "TAIL" has no position, so compiling this code is expected to give no function.
		test.function = new FunctionData { Name = "BROKEN", BracedFunctionCode = "TAIL" };
		test.compileFunction = true;
		PlayerLoop.RunFrame(1 / 60f);
		Assert.Null(test.compiledFunction);
		test.functionName = "swim";
		test.loadFunction = true;
		// The save happens after the load is requested but before the frame runs. The loaded SWIM
		// still lacks JAW, so this save does not replace what is loaded.
		BehaviourMemory.SaveFunction("SWIM", "JAW OPEN", new[] { "" });
		PlayerLoop.RunFrame(1 / 60f);
		Assert.Equal("SWIM", test.compiledFunction.functionName);
		Assert.DoesNotContain("JAW", test.function.BracedFunctionCode);
	}

	[Fact]
	public void MiniMapTesterDrawsTheNextSavedBehaviourOnEachPressOfA()
	{
		Scene.Build();
		var hookup = Object.FindObjectOfType<MiniMapHookupper>();
		var drawer = Object.Instantiate(hookup.drawerPrefab, hookup.transform).GetComponent<MiniMapDrawer>();
		// The tester shares the hookup's texture options so it draws as the hookup's own drawers
		// do.
		drawer.gameObject.AddComponent<MiniMapTester>().miniMapOptions = hookup.textureOptions;
		var shown = new string[2];
		// Each press of A lasts one frame and steps to the next saved behaviour.
		for (int i = 0; i < 2; i++) {
			Input.PressForFrame(KeyCode.A);
			PlayerLoop.RunFrame(1 / 60f);
			shown[i] = drawer.nameText.text;
		}
		// The parameter part is wrapped in a colour tag. EMERGENCY BREACH takes no parameter, so
		// its tag is empty, while APPROACH shows TARGET.
		Assert.Equal("EMERGENCY BREACH <color=#fba243></color>", shown[0]);
		Assert.Equal("APPROACH <color=#fba243>TARGET</color>", shown[1]);
	}
}
