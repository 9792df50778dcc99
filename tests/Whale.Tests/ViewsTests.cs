/*
 * Drives the camera rig, the HUD and the views of running code through typed commands and frames.
 * It then checks the rules those views rest on: queue expansion, compass names and look steps.
 * Look and Whale are found afresh on every access. Field reads private instance fields by
 * reflection, and Shown returns the non-empty visible texts of objects with a given name. Pitch
 * gives the signed tilt, negative when the view is up. Drive forces a rigidbody velocity each
 * frame so the camera sees a steady dive or climb.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;
using Object = UnityEngine.Object;

// Issue 6: the camera rig, the HUD and the views of running code, used as a player uses them.
public class ViewsTests
{
	static CameraLookCommands Look { get { return Object.FindObjectOfType<CameraLookCommands>(); } }
	static Transform Whale { get { return StartScene.Whale.transform; } }

	/// <summary>
	/// localEulerAngles.x runs from 0 to 360. DeltaAngle maps it to −180..180, so 350 becomes −10,
	/// a view tilted up by 10°.
	/// </summary>
	static float Pitch(Transform t) { return Mathf.DeltaAngle(0, t.localEulerAngles.x); }

	static T Field<T>(object owner, string name)
	{
		return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
	}

	static List<string> Shown(string objectName)
	{
		// Empty strings are dropped, so a text cleared to "" counts as not shown.
		return ScreenPrinter.VisibleTexts().Where(p => p.Key.name == objectName && p.Value != string.Empty).Select(p => p.Value).ToList();
	}

	[Fact]
	public void LookCommandsTurnAndTiltTheView()
	{
		Start();
		// Compass words set absolute headings, and FORWARD and BACK are 0 and 180. RIGHT and LEFT
		// step 22.5° from the current heading: after LOOK N, RIGHT gives 22.5, R gives 45 and LEFT
		// gives 22.5 again.
		var headings = new[] { ("LOOK NORTH", 0f), ("LOOK NE", 45f), ("LOOK EAST", 90f), ("LOOK SOUTH EAST", 135f),
			("LOOK S", 180f), ("LOOK WEST SOUTH", 225f), ("LOOK W", 270f), ("LOOK NW", 315f), ("LOOK N", 0f),
			("LOOK RIGHT", 22.5f), ("LOOK R", 45f), ("LOOK LEFT", 22.5f), ("LOOK EAST", 90f), ("LOOK FORWARD", 0f), ("LOOK BACK", 180f), ("LOOK E", 90f) };
		foreach (var (command, heading) in headings) {
			Type(command);
			Assert.Equal(heading, Look.targetDirRotation);
		}
		Run(1.5f);
		// After 1.5 s the view has turned to within 5° of the last heading, 90.
		Assert.InRange(Mathf.DeltaAngle(Look.transform.localEulerAngles.y, 90), -5, 5);

		Type("LOOK UP");
		Run(1);
		Assert.True(Pitch(Look.transform) < -20);
		Type("LOOK DOWN");
		Run(1.5f);
		Assert.True(Pitch(Look.transform) > 15);
		Type("LOOK STRAIGHT");
		Run(1.5f);
		Assert.InRange(Pitch(Look.transform), -10, 10);
	}

	[Fact]
	public void LookAroundSweepsWideAndLookAtFollowsTheTarget()
	{
		Start();
		float before = Look.targetDirRotation;
		Type("LOOK AROUND");
		Run(1);
		// LOOK AROUND moves the heading more than 5° in a second and widens the field of view past
		// 75°.
		Assert.True(Look.targetDirRotation > before + 5);
		Assert.True(Camera.main.fieldOfView > 75);

		Type("LOOK AT BRUCE");
		ViewTarget shark = ViewTarget.Find("BRUCE");
		for (int i = 0; i < 2; i++) {
			Run(1);
			Vector3 towards = shark.FocusPosition - Whale.position;
			// atan2(x, z) in degrees puts 0 on +z and 90 on +x, the same grid as the compass
			// headings.
			float expected = System.MathF.Atan2(towards.x, towards.z) * 180 / Mathf.PI;
			// The heading is checked twice, a second apart, so it keeps following the target.
			Assert.InRange(Mathf.DeltaAngle(Look.targetDirRotation, expected), -1, 1);
		}
		Assert.InRange(Mathf.DeltaAngle(Look.transform.localEulerAngles.y, Look.targetDirRotation), -10, 10);
		Assert.True(Camera.main.fieldOfView < 75);

		// A second sweep replaces the first, whose end no longer narrows the view.
		Type("LOOK AROUND");
		// The second sweep starts 9 s into the first and is checked 10 s later.
		Run(9);
		Type("LOOK AROUND");
		Run(10);
		Assert.True(Camera.main.fieldOfView > 75);
	}

	[Fact]
	public void LookCommandsWorkFromInsideABehaviour()
	{
		Start();
		// WAIT separates the two looks, so the heading is set at 0.3 s and the tilt is seen only
		// after a further 3 s.
		BehaviourMemory.SaveFunction("GAZE", "LOOK WEST\nWAIT\nLOOK UP", new[] { "" });
		Type("GAZE");
		Run(0.3f);
		Assert.Equal(270, Look.targetDirRotation);
		Run(3);
		Assert.True(Pitch(Look.transform) < -20);
	}

	[Fact]
	public void AKeyLineWithSecondsHoldsF5AndTheViewTiltsUntilReleased()
	{
		Start();
		// The number after the key holds F5 for 2 s. The view is tilted up while it is held and
		// back past −10° after release.
		Type("[F5] 2");
		Run(2);
		Assert.True(Pitch(Look.transform) < -10);
		Run(2);
		Assert.True(Pitch(Look.transform) > -10);
	}

	[Fact]
	public void FunctionKeysTiltTheViewAndSwitchTheSkyView()
	{
		Start();
		Type("[F6]");
		Run(1.5f);
		Assert.True(Pitch(Look.transform) < -45);
		Type("[F6]");
		Run(2);
		Assert.True(Pitch(Look.transform) > -30);

		Camera sky = Object.FindObjectOfType<SkyMapSwitcher>().GetComponent<Camera>();
		Assert.Equal(60, sky.fieldOfView);
		// The F7+F6 chord toggles the sky camera between 60° and 90°.
		Type("[F7+F6]");
		Assert.Equal(90, sky.fieldOfView);
		Type("[F7+F6]");
		Assert.Equal(60, sky.fieldOfView);
	}

	[Fact]
	public void CameraFollowsPitchesAndNoticesTheSurface()
	{
		Scene.Build();
		Run(0.5f);
		Assert.True(CameraDepth.IsAboveWater);
		var rig = Object.FindObjectOfType<FollowTarget>();
		Transform rotation = Field<Transform>(rig, "cameraRotation");
		Material boat = Object.FindObjectOfType<BoatMaterialController>().GetComponent<MeshRenderer>().sharedMaterial;
		GameObject particles = Object.FindObjectOfType<EnableBasedOnDepth>().toActivate;
		Rigidbody body = StartScene.Whale.GetComponent<Rigidbody>();
		var sky = Object.FindObjectOfType<SkyMapSwitcher>();

		// Dive: the camera pitches down with the dive and, once the whale holds still, is under water.
		Drive(body, Vector3.down * 5, 2);
		Assert.True(Pitch(rotation) > 10);
		Drive(body, Vector3.zero, 1.5f);
		// Once still, the rig sits within 0.5 units of the player's follow target.
		Assert.Equal(0, Vector3.Distance(rig.transform.position, WhalePlayer.PlayerInstance.FollowTarget.position), 0.5f);
		Assert.False(CameraDepth.IsAboveWater);
		// The boat material's cutoff reads 1 with the camera under water and 0 above it.
		Assert.Equal(1, boat.GetFloat("_CutoffBelow"));
		Assert.True(particles.activeSelf);
		Assert.True(Field<AudioSource>(sky, "submergeSound").isPlaying);

		// Climb out: the camera pitches up and emerges.
		Drive(body, Vector3.up * 5, 2.5f);
		Assert.True(Pitch(rotation) < -10);
		Drive(body, Vector3.zero, 1.5f);
		Assert.True(CameraDepth.IsAboveWater);
		Assert.Equal(0, boat.GetFloat("_CutoffBelow"));
		Assert.False(particles.activeSelf);
		Assert.True(Field<AudioSource>(sky, "emergeSound").isPlaying);
		Assert.False(Field<AudioSource>(sky, "submergeSound").isPlaying);
	}

	[Fact]
	public void TheMiniMapClipsANestedLongLineAtItsRightMargin()
	{
		Start();
		MiniMapTextureOptions options = Object.FindObjectOfType<MiniMapHookupper>().textureOptions;
		// Three nested LOOPs with a long line inside push that line past the map's right edge.
		var deep = new CompiledFunction(new FunctionData { Name = "DEEP", BracedFunctionCode =
			"LOOP 2\n{\nLOOP 2\n{\nLOOP 2\n{\nBODY VERY LEFT AND LEFT FLIPPER FORWARD AND RIGHT FLIPPER BACK AND TAIL VERY UP\n}\n}\n}" }, string.Empty, true);
		var map = new MiniMapTexture(new MiniMapData(deep.FormattedFunctionLines), options, 0);
		map.SetCurrentLine(deep.FormattedFunctionLines.FindIndex(l => l.Contains("TAIL")));
		Color32[] pixels = map.texture2D.GetPixels32();
		// Pixels are stored row by row, so i % width is the column. Every pixel in the rightmost
		// rightMargin columns must be fully transparent.
		for (int i = 0; i < pixels.Length; i++)
			if (i % options.width >= options.width - options.rightMargin) Assert.Equal(0, pixels[i].a);
	}

	[Fact]
	public void APausedGameKeepsTheCameraAndTheWhaleInPlace()
	{
		Start();
		Type("TAIL UP", "BODY UP");
		Run(0.5f);
		// With time stopped, later frames must not turn any transform position or rotation into
		// NaN.
		Time.timeScale = 0;
		Run(0.5f);
		Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => float.IsNaN(t.position.x + t.position.y + t.position.z + t.rotation.w));
	}

	static void Drive(Rigidbody body, Vector3 velocity, float seconds)
	{
		for (float t = 0; t < seconds; t += 1 / 60f) {
			body.velocity = velocity;
			PlayerLoop.RunFrame(1 / 60f);
		}
	}

	[Fact]
	public void ShowAndHideTheHudTexts()
	{
		// The scene is run for 1.2 s without typing anything, and no depth text shows yet.
		Scene.Build();
		Run(1.2f);
		Assert.Empty(Shown("Depth Text"));
		Type("SHOW DEPTH", "DISPLAY SPEED", "SHOW OXYGEN");
		Run(1.1f);
		// The depth text is −y rounded, plus " M". The speed is 0 KPH because the whale has not
		// moved.
		Assert.Equal(Mathf.RoundToInt(-Whale.position.y) + " M", Shown("Depth Text").Single());
		Assert.Equal(Keywords.GetDepthDescription(Whale.position.y), Shown("Depth Description").Single());
		Assert.Equal("0 KPH", Shown("Speed Text").Single());
		Assert.Equal(Keywords.GetSpeedDescription(0), Shown("Speed Description").Single());
		Assert.StartsWith("<size=34>OXYGEN</size>\n", Shown("Oxygen Text").Single());
		Assert.EndsWith("\n50%", Shown("Hunger Text").Single());

		// HIDE LUNG hides both the oxygen and the hunger texts, while speed stays shown.
		Type("HIDE DEPTH", "HIDE LUNG");
		Run(1.1f);
		Assert.Empty(Shown("Depth Text"));
		Assert.Empty(Shown("Oxygen Text"));
		Assert.Empty(Shown("Hunger Text"));
		Assert.Single(Shown("Speed Text"));

		Type("SHOW ALL");
		Run(1.1f);
		Assert.Single(Shown("Depth Text"));
		Assert.Single(Shown("Tail Name"));
		// SHOW ALL also brings up the part labels and the compass, and HIDE ALL takes them away.
		Assert.True(StartScene.Whale.GetComponentInChildren<GyroController>().Visible);
		Type("HIDE ALL");
		Run(1.1f);
		Assert.Empty(Shown("Speed Text"));
		Assert.Empty(Shown("Tail Name"));
		Assert.False(StartScene.Whale.GetComponentInChildren<GyroController>().Visible);
	}

	[Fact]
	public void CompassShowsDirectionTiltAndRoll()
	{
		Start();
		var gyro = StartScene.Whale.GetComponentInChildren<GyroController>();
		TextMeshPro direction = Field<TextMeshPro>(gyro, "directionTextMesh");
		TextMeshPro tilt = Field<TextMeshPro>(gyro, "tiltTextMesh");
		TextMeshPro roll = Field<TextMeshPro>(gyro, "rollTextMesh");
		Assert.Equal(0, direction.color.a);

		Type("SHOW COMPASS");
		Run(2.5f);
		Assert.Equal(1, direction.color.a);
		Assert.Equal(1, roll.color.a);
		Assert.EndsWith("\nNORTH\n0 DEG", direction.text);

		// Nose 10 degrees up, facing east, rolled onto the left side.
		StartScene.Whale.GetComponent<Rigidbody>().isKinematic = true;
		// x 350 puts the nose up 10°, y 90 faces east, and z 270 reads as a roll of −90°.
		Whale.rotation = Quaternion.Euler(350, 90, 270);
		Type("HIDE TILT");
		// The texts are updated in the same frame, before the hide fades them; 1.5 s later the
		// compass is hidden.
		Assert.EndsWith("\nEAST\n90 DEG", direction.text);
		Assert.EndsWith("\n" + Keywords.GetTiltDescription(10) + "\n10 DEG", tilt.text);
		Assert.EndsWith("\n" + Keywords.GetRollDescription(-90) + "\n-90 DEG", roll.text);
		Run(1.5f);
		Assert.Equal(0, direction.color.a);
		Assert.False(gyro.Visible);
	}

	[Fact]
	public void LabelsHighlightEachPartsPosition()
	{
		Start();
		Type("SHOW LABELS");
		Run(2.5f);
		Assert.Equal(new[] { "TAIL" }, Shown("Tail Name"));
		Assert.Equal(new[] { "STRAIGHT" }, Shown("Tail Position"));
		Assert.Equal(new[] { "CLOSED" }, Shown("Jaw Position"));

		Type("TAIL UP");
		Run(2.5f);
		Assert.Equal(new[] { "UP" }, Shown("Tail Position"));
		Text up = ScreenPrinter.VisibleTexts().Select(p => p.Key).OfType<Text>().Single(t => t.name == "Tail Position");
		// A part in a non-neutral position is coloured with a low blue channel.
		Assert.True(up.color.b < 0.3f);
		Type("HIDE LABELS");
		Run(1.1f);
		Assert.Empty(Shown("Tail Position"));
	}

	[Fact]
	public void RunningCodeIsShownAndStopClearsIt()
	{
		Start();
		BehaviourMemory.SaveFunction("PATROL", "WHILE DEPTH < 50 {\nTAIL UP\nTAIL DOWN\n}", new[] { "" });
		Type("PATROL");
		Run(0.5f);
		// After 0.5 s TAIL UP runs and TAIL DOWN is next. The block panel shows the condition with
		// DEPTH in brackets.
		Assert.Equal("TAIL UP", Shown("Queue Running").Single().Trim());
		Assert.Equal("TAIL DOWN", Shown("Queue Next 1").Single().Trim());
		Assert.Matches("^WHILE .*\\[DEPTH\\] < 50", Shown("Block Condition").Single());
		Assert.StartsWith("PATROL", Shown("MiniMap Name").Single());
		var drawer = Object.FindObjectsOfType<MiniMapDrawer>().Single(d => d.transform.parent.name == "MiniMap Drawers");
		Assert.Equal(2, Field<int>(Field<MiniMapTexture>(drawer, "miniMapTexture"), "currentLine"));
		List<string> history = Shown("History Text");
		Assert.Contains("> WHILE DEPTH < 50", history);
		Assert.Contains(">     TAIL DOWN", history);
		Assert.Contains(">     TAIL UP", Object.FindObjectsOfType<HistoryLine>().Where(l => l.Highlit).Select(l => l.GetComponentInChildren<Text>().text));
		var dots = Object.FindObjectOfType<QueueDotsImage>();
		// No waiting work is queued, so the dots image has no units.
		Assert.Equal(0, dots.units);

		// The loop waits frame by frame, at most 300 frames (5 s), until TAIL DOWN runs.
		for (int i = 0; i < 300 && Shown("Queue Running").Single().Trim() != "TAIL DOWN"; i++) Run(1 / 60f);
		Assert.Equal("TAIL UP", Shown("Queue Done 1").Single().Trim());
		Assert.Equal(3, Field<int>(Field<MiniMapTexture>(drawer, "miniMapTexture"), "currentLine"));

		Type("HALT");
		Run(1 / 60f);
		// The queued HALT adds one dot, 20 units wide. STOP clears it along with the panels and
		// the block stack.
		Assert.Equal(20, dots.GetComponent<RectTransform>().sizeDelta.x);
		Type("STOP");
		Run(1);
		Assert.Equal(0, dots.GetComponent<RectTransform>().sizeDelta.x);
		Assert.Empty(Shown("Queue Running"));
		Assert.Empty(Shown("Block Condition"));
		Assert.Empty(Shown("MiniMap Name"));
		Assert.Equal(0, BlockStack.Count);
	}

	[Fact]
	public void ABlockLeavesThePanelWhenItsBehaviourEndsByItself()
	{
		Start();
		BehaviourMemory.SaveFunction("DANCE", "LOOP 2 {\nTAIL UP\n}", new[] { "" });
		Type("DANCE");
		Run(0.5f);
		Assert.Equal("LOOP 2", Shown("Block Condition").Single().Trim());
		Run(4);
		Assert.Empty(Shown("Block Condition"));
		Assert.Equal(0, BlockStack.Count);
	}

	[Fact]
	public void AfterStopAndWhenIdleTheHistoryShowsOnlyLinesRun()
	{
		Start();
		BehaviourMemory.SaveFunction("PATROL", "WHILE DEPTH < 50 {\nTAIL UP\nTAIL DOWN\n}", new[] { "" });
		Type("PATROL", "JAW OPEN");
		Run(0.5f);
		// History colours: yellow running, grey waiting, white run (blue 1).
		System.Func<List<Text>> history = () => ScreenPrinter.VisibleTexts().Select(p => p.Key).OfType<Text>().Where(t => t.name == "History Text").ToList();
		// Lines still waiting have a blue channel of 0.5, so JAW OPEN queued behind PATROL is
		// found that way.
		Assert.Contains(history(), t => t.text == "JAW OPEN" && t.color.b == 0.5f);
		Type("STOP");
		// After STOP only lines that ran remain, all white, and the waiting JAW OPEN is gone.
		Assert.All(history(), t => Assert.Equal(1, t.color.b));
		Assert.DoesNotContain(history(), t => t.text == "JAW OPEN");
		Type("TAIL DOWN");
		Run(3);
		Assert.Contains(history(), t => t.text == "TAIL DOWN");
		Assert.All(history(), t => Assert.Equal(1, t.color.b));
	}

	// ---------------------------------------------------------------- the rules the views rest on

	[Fact]
	public void RollingQueueNestsCalledLinesByBlockDepthAndStopsDeepCalls()
	{
		Scene.Build();
		Run(0.1f);
		BehaviourMemory.SaveFunction("PATROL", "WHILE DEPTH < 50 {\nTAIL UP\nTAIL DOWN\n}", new[] { "" });
		var queue = new RollingQueue();
		// The PATROL call line is kept and followed by its expanded lines. Lines inside the WHILE
		// have block depth 1, and HALT returns to 0.
		queue.AddExpand(new List<string> { "PATROL", "HALT" });
		Assert.Equal(new[] { "PATROL", "WHILE DEPTH < 50", "TAIL UP", "TAIL DOWN", "HALT" }, queue.entireQueue.Select(l => l.OriginalCode.Trim()));
		Assert.Equal(new[] { 0, 0, 1, 1, 0 }, queue.entireQueue.Select(l => l.blockDepth));
		var start = RollingQueueLineData.BlockPosition.start;
		var mid = RollingQueueLineData.BlockPosition.mid;
		var end = RollingQueueLineData.BlockPosition.end;
		// positionInBlock is a list over the nesting levels a line is in. TAIL UP starts the block
		// and TAIL DOWN ends it, while HALT still carries an end marker.
		Assert.Equal(new[] { start, start }, queue.entireQueue[2].positionInBlock);
		Assert.Equal(new[] { mid, end }, queue.entireQueue[3].positionInBlock);
		Assert.Equal(new[] { end }, queue.entireQueue[4].positionInBlock);
		// Every line of one call shares the call's root, so the call is cleared as one.
		Assert.Single(queue.entireQueue.Take(4).Select(l => l.rootID).Distinct());

		// AGAIN calls itself. Expansion stops at MAX_STACK_DEPTH: the first AGAIN line plus a TAIL
		// UP and an AGAIN line for each level gives 1 + 2 × MAX lines.
		BehaviourMemory.SaveFunction("AGAIN", "TAIL UP\nAGAIN", new[] { "" });
		var deep = new RollingQueue();
		deep.AddExpand(new List<string> { "AGAIN" });
		Assert.Equal(RollingQueue.MAX_STACK_DEPTH, deep.entireQueue.Max(l => l.stackDepth));
		Assert.Equal(1 + 2 * RollingQueue.MAX_STACK_DEPTH, deep.entireQueue.Count);
	}

	[Fact]
	public void CompassNamesAndLookStepsKeepToTheirGrids()
	{
		Assert.Equal("N", Keywords.GetCompassDirectionShortName(0));
		// Angles wrap around, so −10 is N and 450 names the same direction as 90.
		Assert.Equal("N", Keywords.GetCompassDirectionShortName(-10));
		Assert.Equal("NE", Keywords.GetCompassDirectionShortName(45));
		Assert.Equal("NNW", Keywords.GetCompassDirectionShortName(345));
		Assert.Equal(Keywords.GetCompassDirectionLongName(90), Keywords.GetCompassDirectionLongName(450));
		Assert.Equal("SOUTH", Keywords.GetCompassDirectionLongName(180));
		Assert.Equal("WEST", Keywords.GetCompassDirectionSmartName(270));
		Assert.Equal("SW", Keywords.GetCompassDirectionSmartName(225));

		Start();
		// From 100, LEFT gives 67.5, and two RIGHTs give 90 and then 112.5. Each step lands on the
		// 22.5° grid.
		Look.targetDirRotation = 100;
		Type("LOOK LEFT");
		Assert.Equal(67.5f, Look.targetDirRotation);
		Type("LOOK RIGHT", "LOOK RIGHT");
		Assert.Equal(112.5f, Look.targetDirRotation);
	}

	[Fact]
	public void LookAtAnUnknownTargetIsNotHandled()
	{
		Start();
		// An unknown target is reported as an unknown behaviour and leaves the heading at 90.
		Type("LOOK EAST", "LOOK AT NOBODY");
		Run(1);
		Assert.Equal(90, Look.targetDirRotation);
		Assert.Equal(LogEntryType.error, Log.latestEntry.Type);
		Assert.Equal("I don't know a behaviour called \"LOOK AT NOBODY\"", Log.latestEntry.Text);
	}
}
