/*
 * Plays the start scene as a player would. Play.Start builds the scene and runs it for 0.2 s.
 * Play.Type enters console lines or bracketed key presses one frame apart, and Play.Run advances
 * time in 1/60 s frames. The static properties reach the current whale through StartScene and
 * return its interpreter, body and physics components. Assertions read the log's latest entry, the
 * focused input field, body positions, physics values, texts on screen and the analytics error
 * events. Waits are sized so that the body animations, queued steps and panel fades they depend on
 * have finished.
 */
using System.IO;
using System.Linq;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

/// <summary>
/// The start scene (issue 5) played as a player does: lines typed into the console and keys pressed,
/// through the host's scene and the player loop.
/// </summary>
public class StartTests
{
	/// <summary>
	/// Each property re-reads StartScene.Whale on every access, so after a new Scene.Build it
	/// reaches the new whale.
	/// </summary>
	static GameObject Whale { get { return StartScene.Whale; } }
	static WhaleCodeInterpreter Mind { get { return Whale.GetComponent<WhaleCodeInterpreter>(); } }
	static WhaleBody Body { get { return Whale.GetComponent<WhaleBody>(); } }
	static WhalePhysics Physics { get { return Whale.GetComponent<WhalePhysics>(); } }

	/// <summary>The object of that name at or below root.</summary>
	static GameObject Part(GameObject root, string name)
	{
		// The search is depth-first and checks the root itself first. It returns the first match,
		// or null when no object below root has that name.
		if (root.name == name) return root;
		foreach (Transform child in root.transform) {
			GameObject found = Part(child.gameObject, name);
			if (found != null) return found;
		}
		return null;
	}

	static string LastAnalytics(string containing)
	{
		// Analytics events are captured as error events whose messages carry JSON. This returns
		// the newest message containing the text, or null when none does.
		return GameAnalytics.ErrorEvents.Select(e => e.Message).LastOrDefault(m => m.Contains(containing));
	}

	// 1. Console

	[Fact]
	public void ATypedLineIsLoggedHandledAndClearsTheField()
	{
		Start();
		Type("tail up");
		// The typed line is upper-cased and logged as a think entry.
		Assert.Equal(LogEntryType.think, Log.latestEntry.Type);
		Assert.Equal("TAIL UP", Log.latestEntry.Text);
		// The field is emptied but keeps the focus, ready for the next line.
		Assert.Equal(string.Empty, InputField.Focused.text);
		Assert.Equal("Console Input", InputField.Focused.name);
		Assert.Equal(Position.Up, Body.TailPosition);
		// The event's JSON sits escaped inside the message, so its quotes appear as
		// backslash-quote.
		Assert.Contains("\\\"subType\\\":\\\"BodyCall\\\"", LastAnalytics("TAIL UP"));
	}

	[Fact]
	public void AnUnknownLineIsAnInvalidCallAndIsNotRecalled()
	{
		Start();
		// With no history yet, the arrows write nothing to standard error and leave the field
		// empty.
		Assert.Equal(string.Empty, Errors(() => Type("[UpArrow]", "[DownArrow]")));
		Assert.Equal(string.Empty, InputField.Focused.text);
		// The count is taken before the lines are typed, so the final assertion sees only events
		// those lines add.
		int before = GameAnalytics.ErrorEvents.Count;
		Type("TAIL UP", "FLY AWAY");
		Assert.Contains("InvalidCall", LastAnalytics("FLY AWAY"));
		Assert.Equal("I don't know a behaviour called \"FLY AWAY\"", Log.latestEntry.Text);
		// An unknown call is logged but never queued.
		Assert.Equal(0, Mind.nextCommandsQueue.Count(f => f.functionName.Contains("FLY")));
		// Up recalls TAIL UP, not the rejected FLY AWAY, so invalid lines are left out of the
		// recall history. Down then returns to the empty field.
		Type("[UpArrow]");
		Assert.Equal("TAIL UP", InputField.Focused.text);
		Type("[DownArrow]");
		Assert.Equal(string.Empty, InputField.Focused.text);
		Assert.True(GameAnalytics.ErrorEvents.Count > before);
	}

	/// <summary>
	/// Each case must end with an error entry in the log. OOPS is defined below with the body FLY
	/// AWAY, so its error only appears once that body runs.
	/// </summary>
	[Theory]
	[InlineData("TAIL POSE", "I don't know what \"POSE\" is")]
	[InlineData("TAIL 5", "It doesn't make sense to use \"5\" here, it should be a Position")]
	[InlineData("SWIM HUH", "I don't know what \"HUH\" is")]
	[InlineData("OOPS", "I don't know a behaviour called \"FLY AWAY\"")]
	public void RuntimeErrorsOfRunningCodeReachTheLog(string line, string message)
	{
		Start();
		BehaviourMemory.SaveFunction("OOPS", "FLY AWAY", new string[0]);
		Type(line);
		// Half a second lets the queued line, or the body of OOPS, run far enough to raise its
		// error.
		Run(0.5f);
		Assert.Equal(LogEntryType.error, Log.latestEntry.Type);
		Assert.Equal(message, Log.latestEntry.Text);
	}

	[Fact]
	public void F7AndF5FadeTheConsoleButLinesAreStillTaken()
	{
		Start();
		Type("[F7+F5]");
		Run(0.3f);
		// F7+F5 is one key chord. After 0.3 s the console group is fully faded, to two decimal
		// places.
		Assert.Equal(0f, Part(StartScene.Canvas, "Console").GetComponent<CanvasGroup>().alpha, 2);
		// Lines typed while the console is faded are still handled and logged.
		Type("JAW OPEN");
		Assert.Equal(Position.Open, Body.JawPosition);
		Assert.Equal("JAW OPEN", Log.latestEntry.Text);
	}

	// 2. Body commands

	[Fact]
	public void TailStrokesDriveTheWhaleForwardOneStepEach()
	{
		Start();
		Type("TAIL UP", "TAIL DOWN");
		// Each stroke takes time: the tail still shows UP after 1.2 s and shows DOWN by 1.7 s.
		// Forward motion is measured on z once both strokes are done.
		Run(1.2f);
		Assert.Equal(Position.Up, Body.TailPosition);
		Run(0.5f);
		Assert.Equal(Position.Down, Body.TailPosition);
		Run(3);
		Assert.True(Whale.transform.position.z > 1, "moved " + Whale.transform.position.z);
		Assert.True(Physics.KPH > 1);
	}

	[Fact]
	public void FlippersTurnAndRollTheWhaleAndBodyBendsIt()
	{
		Start();
		// FORWARD then STRAIGHT on one flipper should leave the heading between 10° and 40°. UP on
		// the other flipper should leave a roll of 5° to 60° either way.
		Type("LEFT FLIPPER FORWARD", "LEFT FLIPPER STRAIGHT");
		Run(4);
		Assert.InRange(Body.Direction, 10, 40);
		Type("RIGHT FLIPPER UP", "RIGHT FLIPPER STRAIGHT");
		Run(4);
		Assert.InRange(Mathf.Abs(Body.Roll), 5, 60);
		Type("BODY LEFT");
		Run(1.6f);
		Assert.Equal(Position.Left, Body.BodyPosition);
		// The bend shows on the whale model's local y angle.
		Assert.True(Part(Whale, "Whale Model").transform.localEulerAngles.y > 1);
	}

	[Fact]
	public void AnOpenJawInflatesTheSwimmingWhale()
	{
		Start();
		Type("TAIL UP", "TAIL DOWN", "JAW OPEN");
		Run(6);
		// Inflation is read after 6 s of swimming with the jaw open.
		Assert.True(Physics.Inflation > 0.05f, "inflation " + Physics.Inflation);
	}

	[Fact]
	public void AJawClosedWithATailStrokeIsClosingForAFullStep()
	{
		Start();
		Type("JAW OPEN");
		Run(1.6f);
		// AND runs both parts in one step. The jaw is still closing 1 s in and has finished by 2
		// s.
		Type("JAW CLOSE AND TAIL UP");
		Run(1);
		Assert.True(Body.IsJawClosing);
		Run(1);
		Assert.False(Body.IsJawClosing);
	}

	[Fact]
	public void WaterAndLungsSetTheWhalesDensity()
	{
		Start();
		// With the complex density model at 10 m, sea water should weigh 1024–1028 kg/m³.
		Whale.GetComponent<WaterProperties>().Set("densityModel", DensityModel.ComplexModel);
		WhalePropertyValues values = Whale.GetComponent<WhaleProperties>().GetWhaleProperties(10);
		Assert.InRange(values.seaWaterDensity, 1024, 1028);
		// The air mass equals 1.225, the standard sea-level air density in kg/m³, times the lung
		// volume at the surface, to four decimals.
		Assert.Equal(1.225f * values.lungVolumeAtSurface, values.massOfAirInFullLungs, 4);
	}

	[Fact]
	public void BodyVeryDownAndStrokesDiveAndBodyVeryUpBringsTheWhaleBack()
	{
		Start();
		Type("BODY VERY DOWN", "SWIM 4");
		Run(14);
		// After 14 s of strokes with the body very down, the whale should be below 3 m with its
		// nose more than 30° down.
		Assert.True(Whale.transform.position.y < -3 && Body.Tilt < -30, "depth " + Whale.transform.position.y + ", tilt " + Body.Tilt);
		Type("BODY VERY UP", "SWIM 3");
		Run(19);
		Assert.True(Whale.transform.position.y > -1, "depth " + Whale.transform.position.y);
	}

	// 3. Non-body commands

	[Fact]
	public void BubblesStartTheBlowholeCountdown()
	{
		Start();
		Type("BUBBLES");
		var blowhole = Whale.GetComponent<WhaleBlowhole>();
		Assert.True(blowhole.IsBubbleing);
		// Right after BUBBLES the countdown reads between 5 and 6 s. After 6.2 s the bubbling and
		// its sound have stopped.
		Assert.InRange(blowhole.BubbleCountDown, 5, 6);
		Assert.True(Part(Whale, "Bubble Sound").GetComponent<AudioSource>().isPlaying);
		Run(6.2f);
		Assert.False(blowhole.IsBubbleing);
		Assert.False(Part(Whale, "Bubble Sound").GetComponent<AudioSource>().isPlaying);
		// The fountain sound lasts until the blowhole goes under, after its spray has stopped.
		AudioSource fountain = Part(Whale, "Fountain Sound").GetComponent<AudioSource>();
		Assert.True(fountain.isPlaying);
		// Moving the whale to 10 m puts the blowhole under water, which is what stops the fountain
		// sound.
		Whale.transform.position = new Vector3(0, -10, 0);
		Run(0.5f);
		Assert.False(fountain.isPlaying);
	}

	[Fact]
	public void InhaleAtTheSurfaceFillsTheLungs()
	{
		Start();
		// The lungs start at 0.3 and must reach 1 within 0.5 s at the surface.
		Physics.AirInLungs = 0.3f;
		Type("INHALE");
		Run(0.5f);
		Assert.Equal(1f, Physics.AirInLungs, 2);
	}

	[Fact]
	public void ResetStraightensAndHaltStops()
	{
		Start();
		Type("LEFT FLIPPER UP", "LEFT FLIPPER STRAIGHT");
		Run(3.2f);
		// A roll above 5° is built first so that RESET has something to straighten.
		Assert.True(Mathf.Abs(Body.Roll) > 5);
		Type("RESET");
		Run(1.6f);
		Assert.InRange(Body.Roll, -1, 1);
		// A forward speed is forced on the rigidbody so that HALT has motion to stop.
		Whale.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 2);
		Type("HALT");
		Run(1.6f);
		Assert.True(Physics.Velocity.magnitude < 0.05f, "speed " + Physics.Velocity.magnitude);
	}

	[Fact]
	public void SingToSendsASoundWaveTowardsTheTarget()
	{
		Start();
		WhaleSoundInfo heard = null;
		// The handler records the last sound emitted while the test runs.
		SoundWaveSource.OnSoundEmit += (source, info) => heard = info;
		Type("SING TO SEAL");
		Run(1);
		// Nothing is emitted in the first second. By 2.5 s the wave has gone out from the whale's
		// source object towards SEAL, with two one-shot sounds played.
		Assert.Null(heard);
		Run(1.5f);
		Assert.Equal("SEAL", heard.TargetObject);
		Assert.Same(Part(Whale, "Sound Wave Source"), heard.SourceObject);
		Assert.Equal(2, Part(Whale, "Song Source").GetComponent<AudioSource>().oneShots.Count);
	}

	// 4. STOP and HELP

	[Fact]
	public void StopClearsTheQueueAndTheRunningCode()
	{
		Start();
		Type("SWIM 3", "TAIL UP");
		// SWIM 3 is running on the frame stack and TAIL UP is waiting in the queue.
		Assert.True(Mind.currentFrameStack.Count > 0 && Mind.nextCommandsQueue.Count > 0);
		// STOP empties both in the same frame it is typed, with no extra run time.
		Type("STOP");
		Assert.Empty(Mind.currentFrameStack);
		Assert.Empty(Mind.nextCommandsQueue);
	}

	[Fact]
	public void HelpShowsAndHidesTheHelpPage()
	{
		Start();
		Assert.Null(ScreenPrinter.Shown("Help Text"));
		Type("HELP");
		Run(1);
		Assert.Contains("NEW BEHAVIOUR", ScreenPrinter.Shown("Help Text"));
		// "?" hides the help page that HELP showed.
		Type("?");
		Run(1);
		Assert.Null(ScreenPrinter.Shown("Help Text"));
	}

	// 5. Behaviours

	[Fact]
	public void ANewBehaviourIsWrittenSavedAndCalledWithItsArgument()
	{
		Start();
		// The new behaviour is saved as FUNC_ plus name plus parameter in the working directory.
		// The old file is deleted first so its presence later proves the save.
		string saved = Path.Combine(Directory.GetCurrentDirectory(), "FUNC_DANCETIMES.txt");
		File.Delete(saved);
		// NB opens the editor, and within 0.2 s the name field has the focus.
		Type("NB");
		Run(0.2f);
		Assert.Equal("Behaviour Name", InputField.Focused.name);
		// "dance" fills the name and "times" the parameter. The remaining lines go into the code
		// field, and the name shows upper-cased.
		Type("dance", "times", "loop times", "    tail up");
		Assert.Equal("Behaviour Code", InputField.Focused.name);
		Assert.Equal("DANCE", ScreenPrinter.Shown("Behaviour Name Text"));
		// Characters are sent straight to the focused field as key events, so the autocompleter
		// sees the partial word. It shows the typed prefix TA inside a colour tag, followed by the
		// rest, IL.
		foreach (char c in "    ta") InputField.Focused.ProcessEvent(UnityEngine.Event.KeyboardEvent(c.ToString()));
		Run(0.1f);
		Assert.Contains("<color=#0000004f>TA</color>IL", ScreenPrinter.Shown("Autocomplete Text"));
		Assert.Contains("<color=#", ScreenPrinter.Shown("Highlit Code"));
		// Two backspaces remove "ta" but keep the four-space indent, so "tail down" lands as the
		// indented third line.
		Type("[Backspace]", "[Backspace]", "tail down");
		Assert.Equal("LOOP TIMES\n    TAIL UP\n    TAIL DOWN\n", InputField.Focused.text);
		// Escape saves and closes the editor. After 1.5 s the console has the focus again and a
		// Closed event names DANCE.
		Type("[Escape]");
		Run(1.5f);
		Assert.Equal("Console Input", InputField.Focused.name);
		Assert.True(File.Exists(saved));
		Assert.False(File.Exists(Path.Combine(System.AppContext.BaseDirectory, "FUNC_DANCETIMES.txt")));
		Assert.Contains("Closed", LastAnalytics("\"functionName\":\"DANCE\""));

		// DANCE 2 loops twice. The tail is up at 1 s, down 1.5 s later and up again 1.2 s after
		// that, and the call has left the frame stack 3 s later.
		Type("DANCE 2");
		Run(1);
		Assert.Equal("DANCE", Mind.CurrentFunction.functionName);
		Assert.Equal(Position.Up, Body.TailPosition);
		Run(1.5f);
		Assert.Equal(Position.Down, Body.TailPosition);
		Run(1.2f);
		Assert.Equal(Position.Up, Body.TailPosition);
		Run(3);
		Assert.Empty(Mind.currentFrameStack);

		// Calling a behaviour that takes a parameter without one shows this message instead of
		// running it.
		Type("DANCE");
		Run(0.2f);
		Assert.Equal("DANCE needs a parameter, but I didn't get one!", ScreenPrinter.Shown("Single Log Text"));
	}

	[Fact]
	public void SavingANameThatBeginsAnotherBehavioursNameKeepsBoth()
	{
		Start();
		// SW is a prefix of SWIM. Saving it must not touch SWIM, whose stored code still contains
		// LOOP.
		BehaviourMemory.SaveFunction("SW", "TAIL UP", new[] { "" });
		Assert.Contains(BehaviourMemory.GetFunctionList(), f => f.Name == "SWIM" && f.BracedFunctionCode.Contains("LOOP"));
		Assert.Contains(BehaviourMemory.GetFunctionList(), f => f.Name == "SW" && f.BracedFunctionCode == "TAIL UP");
	}

	[Fact]
	public void EscapeWarnsOnceBeforeClosingAnUnnamedBehaviour()
	{
		Start();
		// NEW opens the editor with no name, and Escape then warns instead of closing. The message
		// is gone after 5 s, and a second Escape closes the editor.
		Type("NEW", "[Escape]");
		Run(0.2f);
		Assert.Equal("Unnamed function, are you sure you want to delete this?", ScreenPrinter.Shown("Single Log Text"));
		Assert.True(StartScene.Canvas.GetComponentInChildren<BehaviourEditor>().Expanded);
		Run(5);
		Assert.Equal(string.Empty, ScreenPrinter.Shown("Single Log Text"));
		Type("[Escape]");
		Assert.False(StartScene.Canvas.GetComponentInChildren<BehaviourEditor>().Expanded);
	}

	[Fact]
	public void AConfirmedOverwriteSavesTheTypedCode()
	{
		Start();
		Type("NB");
		Run(0.2f);
		// The name SWIM, an empty parameter and the code JAW OPEN are typed, then Escape is
		// pressed twice. Afterwards SWIM 1 opens the jaw and its code holds JAW OPEN, so the
		// existing SWIM was replaced.
		Type("SWIM", "", "JAW OPEN", "[Escape]");
		Run(0.2f);
		Type("[Escape]", "SWIM 1");
		Run(1);
		Assert.Equal(Position.Open, Body.JawPosition);
		Type("EDIT SWIM");
		Assert.Contains("JAW OPEN", StartScene.Canvas.GetComponentInChildren<BehaviourEditor>().BehaviourCode);
	}

	[Fact]
	public void TheSecondEscapeAfterTheUnnamedAndCantNameWarningsDoesNotSave()
	{
		Start();
		Type("NB");
		Run(0.2f);
		// The backspace leaves the name empty, so the two Escapes close without saving. XYZZY then
		// reaches the console as an unknown call.
		Type("[Backspace]", "", "TAIL UP", "[Escape]");
		Run(0.2f);
		Type("[Escape]", "XYZZY");
		Assert.Equal("I don't know a behaviour called \"XYZZY\"", Log.latestEntry.Text);
		Type("NB");
		Run(0.2f);
		// Escaping twice while trying to save under the existing EMERGENCY BREACH leaves it
		// unchanged: its code still starts with STOPWHEN.
		Type("EMERGENCY BREACH", "", "TAIL UP", "[Escape]");
		Run(0.2f);
		Type("[Escape]", "EDIT EMERGENCY BREACH");
		Assert.StartsWith("STOPWHEN", StartScene.Canvas.GetComponentInChildren<BehaviourEditor>().BehaviourCode);
	}

	[Fact]
	public void EditReopensABehaviourAndArrowsMoveBetweenTheFields()
	{
		Start();
		Type("EDIT SWIM");
		Run(0.2f);
		var editor = StartScene.Canvas.GetComponentInChildren<BehaviourEditor>();
		Assert.Equal("SWIM", editor.BehaviourName);
		Assert.Equal("TIMES", editor.ParameterName);
		Assert.Contains("TAIL UP", editor.BehaviourCode);
		Assert.Equal("Behaviour Name", InputField.Focused.name);
		// After two Right arrows the parameter field has the focus, and Down then moves to the
		// code field.
		Type("[RightArrow]", "[RightArrow]");
		Assert.Equal("Behaviour Parameter", InputField.Focused.name);
		Type("[DownArrow]");
		Assert.Equal("Behaviour Code", InputField.Focused.name);
		// F3 toggles the editor between collapsed and expanded.
		Type("[F3]");
		Assert.False(editor.Expanded);
		Type("[F3]");
		Assert.True(editor.Expanded);
	}

	[Fact]
	public void BehavioursRunFlowControlVariablesAndConditions()
	{
		Start();
		// The WHILE body bends the body up twice. The jaw opens only if the whale is at the
		// surface and stopped. The right flipper goes down only if the whale faces north and is
		// level. The behaviour is saved with Escape and then called.
		Type("NB", "BEND", "", "SET X TO 0", "WHILE X < 2", "    SET X TO X + 1", "    BODY UP",
			"IF DEPTH IS SURFACE AND SPEED IS STOPPED", "    JAW OPEN", "ELSE", "    JAW CLOSE",
			"IF DIRECTION IS NORTH AND TILT IS STRAIGHT AND ROLL IS STRAIGHT", "    RIGHT FLIPPER DOWN", "[Escape]", "BEND");
		Run(0.2f);
		Assert.Equal(Position.Up, Body.BodyPosition);
		Run(3.2f);
		Assert.Equal(Position.Open, Body.JawPosition);
		Run(1.5f);
		Assert.Equal(Position.Down, Body.RightFlipperPosition);
	}

	[Fact]
	public void ListAndLogOpenTheirPanelsAndEscapeClosesThem()
	{
		Start();
		Type("LIST");
		Run(1.3f);
		// The list panel shows one row text per saved behaviour, and the behaviours named here
		// must be among them.
		var rows = ScreenPrinter.VisibleTexts().Where(p => p.Key.name == "Behaviour Row Name").Select(p => p.Value).ToList();
		Assert.Contains("APPROACH TARGET", rows);
		Assert.Contains("EMERGENCY BREACH", rows);
		Type("[Escape]", "LOG");
		Run(1.3f);
		Assert.Null(ScreenPrinter.Shown("Behaviour Row Name"));
		// The log panel shows the typed commands in order, each prefixed with "> ".
		Assert.Contains("> LIST\n> LOG", ScreenPrinter.Shown("Log Text"));
		Type("[Escape]");
		Run(1.3f);
		Assert.Null(ScreenPrinter.Shown("Log Text"));
		Assert.Equal(CodeAreasController.CodeAreaState.Console, CodeAreasController.instance.State);
	}

	// 6. Start behaviour, emergency breach, lungs and stomach

	[Fact]
	public void TheStartBehaviourRunsByItself()
	{
		// The scene is built without Play.Start, so the start behaviour's first step can be seen
		// 0.1 s in.
		Scene.Build();
		Whale.GetComponent<WhalePlayer>().Set("playStartBehaviour", true);
		Run(0.1f);
		Assert.Equal(Position.Up, Body.TailPosition);
	}

	[Fact]
	public void LowAirUnderwaterClearsTheQueueAndBreaches()
	{
		Start();
		// The whale dives for 12 s, then its air is forced down to 0.01.
		Type("BODY VERY DOWN", "SWIM 9");
		Run(12);
		Physics.AirInLungs = 0.01f;
		Run(1);
		// One second later SWIM is still on the frame stack, so the breach is not immediate.
		Assert.Contains(Mind.currentFrameStack, f => f.Function.functionName == "SWIM");
		Run(6);
		// After 6 more seconds the last frame is EMERGENCY BREACH, the queue is empty and SWIM is
		// gone.
		Assert.Equal("EMERGENCY BREACH", Mind.currentFrameStack.Last().Function.functionName.ToUpper());
		Assert.Empty(Mind.nextCommandsQueue);
		Assert.DoesNotContain(Mind.currentFrameStack, f => f.Function.functionName == "SWIM");
	}

	[Fact]
	public void ABreachTypedByThePlayerIsNotClearedAndForcedAgain()
	{
		Start();
		// The whale is deep with little air, but the breach is typed by the player.
		Whale.transform.position = new Vector3(0, -30, 0);
		Physics.AirInLungs = 0.05f;
		int clears = 0;
		Mind.OnClearAllCommands += () => clears++;
		Type("EMERGENCY BREACH");
		Run(6);
		// The clear-all event never fires during the 6 s.
		Assert.Equal(0, clears);
	}

	[Fact]
	public void EmergencyBreachSurfacesAndTakesAFullBreath()
	{
		Start();
		Whale.transform.position = new Vector3(0, -8, 0);
		Physics.AirInLungs = 0.3f;
		Type("EMERGENCY BREACH");
		// Starting at 8 m with 0.3 air, after 16 s the breach has finished and the lungs are
		// exactly full.
		Run(16);
		Assert.Empty(Mind.currentFrameStack);
		Assert.Equal(1, Physics.AirInLungs);
	}

	[Fact]
	public void LungsDrainUnderwaterAndRefillAtTheSurfaceAndTheStomachEmpties()
	{
		Start();
		var stomach = Whale.GetComponentInChildren<WhaleStomach>();
		float fill = stomach.Fillness;
		// At 10 m, air is sampled after 1 s and compared 2 s later. The stomach is compared with
		// its fill at the surface.
		Whale.transform.position = new Vector3(0, -10, 0);
		Run(1);
		float air = Physics.AirInLungs;
		Run(2);
		Assert.True(Physics.AirInLungs < air);
		Assert.True(stomach.Fillness < fill);
		Whale.transform.position = Vector3.zero;
		// Back at the surface, air set to 0.2 must rise above 0.6 within a second.
		Physics.AirInLungs = 0.2f;
		Run(1);
		Assert.True(Physics.AirInLungs > 0.6f);
	}

	// 7. Analytics

	[Fact]
	public void AnUnloadedSceneLeavesNoHandlersInTheStaticEvents()
	{
		Start();
		// PlayerLoop.Reset unloads the scene.
		PlayerLoop.Reset();
		// Every static delegate field in the game's assembly is read by reflection. Any handler
		// whose target is a UnityEngine.Object is a component that left itself subscribed, and it
		// is reported as Type.Method.
		var held = typeof(WhalePlayer).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
			.SelectMany(t => t.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
			.Where(f => typeof(System.Delegate).IsAssignableFrom(f.FieldType))
			.SelectMany(f => ((System.Delegate)f.GetValue(null))?.GetInvocationList() ?? new System.Delegate[0])
			.Where(d => d.Target is Object).Select(d => d.Method.DeclaringType.Name + "." + d.Method.Name);
		Assert.Empty(held);
	}

	[Fact]
	public void AnalyticsHearTheSessionConsoleMetricsAndBehaviours()
	{
		// The count is taken before Start so that the session-start event is among the new events.
		int before = GameAnalytics.ErrorEvents.Count;
		Start();
		Type("TAIL UP", "NB", "WAVE", "", "FLIPPERS UP", "[Escape]");
		Run(5);
		// Quitting sends the session-end event.
		PlayerLoop.Quit();
		var sent = GameAnalytics.ErrorEvents.Skip(before).Select(e => e.Message).ToList();
		// Every event sent carries the interface's custom ID.
		Assert.All(sent, m => Assert.Contains(TBAW_GA_Interface.CustomID, m));
		foreach (string kind in new[] { "\\\"type\\\":\\\"Session\\\",\\\"subType\\\":\\\"Start", "\\\"type\\\":\\\"Console\\\",\\\"subType\\\":\\\"BodyCall",
			"\\\"type\\\":\\\"Metric", "\\\"type\\\":\\\"Function\\\",\\\"subType\\\":\\\"Open", "\\\"type\\\":\\\"Function\\\",\\\"subType\\\":\\\"Closed",
			"\\\"type\\\":\\\"Session\\\",\\\"subType\\\":\\\"End" })
			Assert.Contains(sent, m => m.Contains(kind));
	}
}
