// The scene's views (issue 6): the camera rig, the HUD overlays and the views of running code, with
// the game's own components and their inspector values in plainest working form.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the camera rig, the HUD and the views of running code under roots that stay inactive
/// until `Build` has set every field, then activates those roots together.
/// </summary>
public static class ViewsScene
{
	/// <summary>Templates (prefabs) of the views: active objects under this inactive holder.</summary>
	static Transform templates;
	/// <summary>The views' roots, built inactive so that each wakes with its inspector values set.</summary>
	static readonly List<GameObject> roots = new List<GameObject>();

	/// <summary>
	/// Steps run in a fixed order: reset statics, make the templates holder, build the three view
	/// groups, then activate the roots. Any component added through `Root` wakes only after all the
	/// builders have run.
	/// </summary>
	public static void Build()
	{
		// This runs first, so no view component can wake into events or states left from an
		// earlier scene.
		FreshStatics();
		WhalePlayer whale = StartScene.Whale.GetComponent<WhalePlayer>();
		Transform canvas = StartScene.Canvas.transform;
		// Objects placed under this holder stay active themselves but are inactive in the
		// hierarchy, so their components do not run while the holder is inactive.
		templates = Ui("View Templates", canvas).transform;
		templates.gameObject.SetActive(false);

		BuildCameraRig(whale);
		BuildHud(canvas);
		BuildCodeViews();
		// Roots activate in the order they were added: camera rig, water particles, boat, whale
		// overlay, rolling queue, block panel, minimap, history, then queue dots.
		foreach (GameObject root in roots) root.SetActive(true);
		// Clearing the list means a later `Build` activates only the roots it creates itself.
		roots.Clear();
	}

	/// <summary>
	/// A new play session starts with the game's statics fresh (Unity reloads them): the events and
	/// states of the views' static classes that an earlier scene of this process left behind.
	/// </summary>
	static void FreshStatics()
	{
		// For each static field of these two types, delegate fields are set to null, which drops
		// their subscribers. Value-type fields get their default, for example 0 for an int or
		// false for a bool. Other reference fields keep their objects, so the stack is emptied
		// separately by popping until `Count` reaches 0.
		foreach (Type type in new[] { typeof(CameraDepth), typeof(BlockStack) })
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
				// Readonly and const fields cannot be written through `SetValue`, so they are
				// skipped.
				if (field.IsInitOnly || field.IsLiteral) continue;
				if (typeof(Delegate).IsAssignableFrom(field.FieldType)) field.SetValue(null, null);
				else if (field.FieldType.IsValueType) field.SetValue(null, Activator.CreateInstance(field.FieldType));
			}
		while (BlockStack.Count > 0) BlockStack.Pop();
		// `FollowTarget` and `HistoryLine` are not in the reflection list above, so their statics
		// are set by hand.
		FollowTarget.NoLerp = false;
		// The reset value is `int.MaxValue`, not the 0 a default reset would give.
		HistoryLine.globalLineCenter = int.MaxValue;
	}

	// ---------------------------------------------------------------- camera rig

	static void BuildCameraRig(WhalePlayer whale)
	{
		// Rig (follows the whale) > Look (LOOK commands: heading and pitch) > Rotation (pitch with
		// climbs and dives) > Dolly (distance behind) > Main Camera (with the sky map camera).
		GameObject rig = Root(new GameObject("Camera Rig"));
		// The rig starts at the whale's follow target rather than at the origin.
		rig.transform.position = whale.FollowTarget.position;
		Transform look = Child("Camera Look", rig.transform);
		Transform rotation = Child("Camera Rotation", look);
		Transform dolly = Child("Camera Dolly", rotation);
		Camera camera = StartScene.MainCamera;
		Transform mainCamera = camera.transform;
		// Parenting with `worldPositionStays` false, then zeroing the local position and rotation,
		// puts the camera exactly at the dolly's origin. The dolly's own offset therefore sets the
		// distance behind.
		mainCamera.SetParent(dolly, false);
		mainCamera.localPosition = Vector3.zero;
		mainCamera.localRotation = Quaternion.identity;
		// `Camera.main` is pointed at this camera before any rig component wakes.
		Camera.main = camera;
		// `Set` assigns the inspector field named by its string and returns the same component,
		// which lets the calls chain.
		FadeToColor internalsFader = mainCamera.gameObject.AddComponent<FadeToColor>()
			.Set("material", new Material((Shader)null) { name = "Fade To Colour" });
		var fog = mainCamera.gameObject.AddComponent<GlobalFogWithCustomBackgroundAndColourCorrection>();
		// `WorldScene.BuildImageEffects` later fetches this same component and replaces its
		// shader.
		fog.fogShader = Shader.Find("Hidden/GlobalFogWithCustomBackgroundAndColourCorrection");
		// `CameraDepth` is one of the two types whose statics `FreshStatics` resets.
		mainCamera.gameObject.AddComponent<CameraDepth>().Set("target", mainCamera);

		Transform sky = Child("Sky Map", mainCamera);
		sky.gameObject.AddComponent<Camera>();
		// The water particles form their own root, not a child of the rig. `EnableBasedOnDepth` on
		// the rig switches them on and off through `toActivate`.
		var waterParticles = Root(new GameObject("Water Particles")).AddComponent<ParticleSystem>();
		sky.gameObject.AddComponent<SkyMapSwitcher>()
			.Set("waterParticels", waterParticles)
			.Set("emergeSound", Child("Emerge Sound", sky).gameObject.AddComponent<AudioSource>())
			.Set("submergeSound", Child("Submerge Sound", sky).gameObject.AddComponent<AudioSource>());

		// These three curves are flat across depths 0 to 200, for example 0.5 at both ends for
		// up-down dampening and -45 at both ends for the minimum rotation.
		rig.AddComponent<FollowTarget>()
			.Set("cameraRotation", rotation)
			.Set("upDownDampeningByDepth", AnimationCurve.Linear(0, 0.5f, 200, 0.5f))
			.Set("highAngleDampeningByDepth", AnimationCurve.Linear(0, 1, 200, 1))
			.Set("minUpDownRotationByDepth", AnimationCurve.Linear(0, -45, 200, -45));
		rig.AddComponent<WhaleCameraController>()
			.Set("mainCamera", camera)
			.Set("whaleInternalsOverlayFader", internalsFader)
			.Set("backgroundCompositorMaterial", new Material((Shader)null) { name = "Background Compositor" })
			.Set("globalFog", fog)
			.Set("cameraDollyTransform", dolly)
			// The player whale's WhaleScaleController sets this from the whale's size as it wakes
			// (here it woke before the rig existed).
			.Set("cameraDollyMultiplier", whale.GetComponent<WhaleScaleController>().linearFactor);
		rig.AddComponent<WhaleFollowTarget>()
			.Set("whalePhysics", whale.Physics)
			.Set("followTarget", whale.FollowTarget);
		// The water particles show under water only.
		var underWater = rig.AddComponent<EnableBasedOnDepth>();
		// The component holds the particles' GameObject, not the `ParticleSystem`, so it is the
		// object that gets switched.
		underWater.toActivate = waterParticles.gameObject;
		underWater.aboveWaterIsEnabled = false;
		var lookCommands = look.gameObject.AddComponent<CameraLookCommands>();
		// The array holds only the main camera; the sky map camera is left out.
		lookCommands.cams = new[] { camera };

		// The renderer and `BoatMaterialController` hold the same `Material` instance, so whatever
		// the controller changes on it shows on the boat.
		var boatMaterial = new Material((Shader)null) { name = "Boat" };
		GameObject boat = Root(new GameObject("Boat"));
		boat.AddComponent<MeshRenderer>().sharedMaterial = boatMaterial;
		boat.AddComponent<BoatMaterialController>().Set("boatMaterial", boatMaterial);
	}

	// ---------------------------------------------------------------- HUD

	static void BuildHud(Transform canvas)
	{
		GameObject hud = Root(Ui("Whale Overlay", canvas));
		var overlay = hud.AddComponent<WhaleOverlayController>();
		overlay.lungOverlayMaterial = new Material((Shader)null) { name = "Lung Overlay" };
		overlay.stomachOverlayMaterial = new Material((Shader)null) { name = "Stomach Overlay" };
		// Passed to `WhaleOverlayController` as a plain number, with no unit given here.
		overlay.overlayMinDistance = 200;

		// Each group comes from `Group`, so it starts at alpha 0 until something fades it in.
		overlay.lungFadeGroup = Group("Lung Overlay", hud.transform);
		overlay.oxygenText = UiText("Oxygen Text", overlay.lungFadeGroup.transform);
		overlay.stomachFadeGroup = Group("Stomach Overlay", hud.transform);
		overlay.hungerText = UiText("Hunger Text", overlay.stomachFadeGroup.transform);

		overlay.speedFadeGroup = Group("Speed UI", hud.transform);
		overlay.speedSlider = Ui("Speed Slider", overlay.speedFadeGroup.transform).AddComponent<Slider>();
		overlay.speedText = UiText("Speed Text", overlay.speedFadeGroup.transform);
		overlay.speedDescriptionText = UiText("Speed Description", overlay.speedFadeGroup.transform);

		overlay.depthFadeGroup = Group("Depth UI", hud.transform);
		overlay.depthSlider = Ui("Depth Slider", overlay.depthFadeGroup.transform).AddComponent<Slider>();
		overlay.depthText = UiText("Depth Text", overlay.depthFadeGroup.transform);
		overlay.depthDescriptionText = UiText("Depth Description", overlay.depthFadeGroup.transform);

		CanvasGroup labels = Group("Body Part Labels", hud.transform);
		overlay.bodyPartsUICanavasGroup = labels;
		var parts = labels.gameObject.AddComponent<WhalePartsOverlay>()
			.Set("debugImage", Ui("Centre", labels.transform).AddComponent<Image>())
			.Set("debugImage2", Ui("Centre Offset", labels.transform).AddComponent<Image>());
		// Each entry pairs a `WhalePartsOverlay` field name with its body part, label text and
		// option list. There are 3 positions for the tail, 7 for each flipper, 5 for the body and
		// 2 for the jaw.
		var joints = new[] {
			new { field = "tail", part = BodyPart.Tail, name = "Tail", positions = new[] { Position.Up, Position.Straight, Position.Down } },
			new { field = "leftFlipper", part = BodyPart.LeftFlipper, name = "Left Flipper", positions = new[] { Position.Up, Position.Down, Position.Raised, Position.Lowered, Position.Forward, Position.Back, Position.Straight } },
			new { field = "rightFlipper", part = BodyPart.RightFlipper, name = "Right Flipper", positions = new[] { Position.Up, Position.Down, Position.Raised, Position.Lowered, Position.Forward, Position.Back, Position.Straight } },
			new { field = "body", part = BodyPart.Body, name = "Body", positions = new[] { Position.Up, Position.Down, Position.Left, Position.Right, Position.Straight } },
			new { field = "jaw", part = BodyPart.Jaw, name = "Jaw", positions = new[] { Position.Open, Position.Closed } },
		};
		foreach (var joint in joints) {
			GameObject label = Ui(joint.name + " Label", labels.transform);
			// This per-joint option template, a `CanvasGroup` with one text child, lives under the
			// label and is passed as `optionTextScenePrefab`.
			GameObject template = Ui(joint.name + " Option", label.transform);
			template.AddComponent<CanvasGroup>();
			UiText(joint.name + " Position", template.transform);
			var ui = label.AddComponent<BodyPartOverlayUI>()
				.Set("part", joint.part)
				.Set("bodyPartText", UiText(joint.name + " Name", label.transform))
				.Set("optionTextsHolder", Ui(joint.name + " Options", label.transform).GetComponent<RectTransform>())
				.Set("bodyPosTextHolder", Ui(joint.name + " Name Holder", label.transform).GetComponent<RectTransform>())
				.Set("pointerLine", Ui(joint.name + " Pointer", label.transform).GetComponent<RectTransform>())
				.Set("positions", new List<Position>(joint.positions))
				.Set("optionTextScenePrefab", template);
			// The string picks the overlay field to fill. For example, "jaw" receives a
			// `JointInfo` with `jointName` "Jaw" and the jaw's `BodyPartOverlayUI`.
			parts.Set(joint.field, new WhalePartsOverlay.JointInfo { jointName = joint.name, uiObject = ui });
		}
	}

	// ---------------------------------------------------------------- views of running code

	static void BuildCodeViews()
	{
		// Rolling queue: five lines on a drum, slot 2 the running command.
		Transform queueSpot = StartScene.QueueDisplay.transform;
		GameObject queue = Root(Ui("Rolling Queue", queueSpot));
		Transform drum = Ui("Drum", queue.transform).transform;
		// The bracket lives under the inactive templates holder and is shared by all five lines as
		// `bracketPrefab`.
		GameObject bracket = Ui("Bracket", templates);
		bracket.AddComponent<Image>();
		var bracketTemplate = bracket.AddComponent<RollingQueueBracket>();
		bracketTemplate.startSprite = new Sprite { name = "Bracket Start" };
		bracketTemplate.midSprite = new Sprite { name = "Bracket Mid" };
		bracketTemplate.endSprite = new Sprite { name = "Bracket End" };
		bracketTemplate.soloSprite = new Sprite { name = "Bracket Solo" };
		// Index 2 is the running command, indices 0 and 1 are done, and 3 and 4 are next; the
		// array order is the order the animator receives.
		string[] slotNames = { "Queue Done 2", "Queue Done 1", "Queue Running", "Queue Next 1", "Queue Next 2" };
		var lines = new RollingQueueLine[slotNames.Length];
		for (int i = 0; i < lines.Length; i++) {
			GameObject slot = Ui(slotNames[i] + " Line", drum);
			// Slots sit around the drum's x axis at 30-degree steps: i=0 gives -60, i=2 gives 0
			// and i=4 gives 60.
			slot.transform.localEulerAngles = new Vector3((i - 2) * 30, 0, 0);
			Image panel = slot.AddComponent<Image>();
			GameObject highlight = Ui(slotNames[i] + " Highlight", slot.transform);
			highlight.AddComponent<Image>();
			var sweep = highlight.AddComponent<RollingQueueHighlight>();
			sweep.colorOverTime = new Gradient();
			sweep.xExtremes = 200;
			sweep.duration = 0.5f;
			var line = slot.AddComponent<RollingQueueLine>();
			line.text = UiText(slotNames[i], slot.transform);
			line.panel = panel;
			line.highlight = sweep;
			line.bracketParent = Ui(slotNames[i] + " Brackets", slot.transform).transform;
			line.bracketPrefab = bracketTemplate;
			// Seven colours from three behind to three ahead, brightest at the running line.
			line.textColors = new Color[7];
			line.panelColors = new Color[7];
			for (int c = 0; c < 7; c++) {
				// Alpha falls by a quarter per step from the centre. For example, c=3 gives 1, c=2
				// or 4 gives 0.75, and c=0 or 6 gives 0.25. Panels use half that, so 0.5 at the
				// centre and 0.125 at the ends.
				float a = 1 - Mathf.Abs(c - 3) / 4f;
				line.textColors[c] = new Color(1, 1, 1, a);
				line.panelColors[c] = new Color(0, 0, 0, a / 2);
			}
			lines[i] = line;
		}
		// The `lines` array is in slot order, from Queue Done 2 to Queue Next 2.
		var animator = queue.AddComponent<RollingQueueAnimator>().Set("lines", lines).Set("drum", drum);
		queue.AddComponent<RollingQueueHookupper>().rollingQueueAnimator = animator;

		// Block panel: the condition of each running IF / WHILE / LOOP block, indented by depth.
		GameObject blocks = Root(Ui("Block Panel", queueSpot));
		// The container and condition templates sit under the inactive holder; the spawner below
		// references them as `conditionContainerPrefab` and `conditionPrefab`.
		GameObject container = Ui("Block Container", templates);
		var containerTemplate = container.AddComponent<ConditionContainer>();
		containerTemplate.indentation = 20;
		containerTemplate.rectTransformToIndent = Ui("Block Indent", container.transform).GetComponent<RectTransform>();
		GameObject condition = Ui("Block", templates);
		condition.AddComponent<Image>();
		var conditionTemplate = condition.AddComponent<ConditionDisplay>();
		conditionTemplate.fadeTime = 0.5f;
		conditionTemplate.colorTrue = Color.green;
		conditionTemplate.colorFalse = Color.red;
		conditionTemplate.colorNeutral = Color.grey;
		conditionTemplate.colorFaded = new Color(0.5f, 0.5f, 0.5f, 0.3f);
		conditionTemplate.colorFadedText = new Color(1, 1, 1, 0.3f);
		conditionTemplate.text = UiText("Block Condition", condition.transform);
		// The spawner sits on "Block Containers", while the conditions get a sibling object as
		// their parent.
		var spawner = Ui("Block Containers", blocks.transform).AddComponent<ConditionSpawner>();
		spawner.conditionParent = Ui("Block Conditions", blocks.transform).transform;
		spawner.conditionContainerPrefab = containerTemplate;
		spawner.conditionPrefab = conditionTemplate;

		// Minimap: one drawer per running behaviour.
		GameObject miniMap = Root(Ui("MiniMap", StartScene.MinimapDisplay.transform));
		miniMap.AddComponent<CanvasGroup>();
		GameObject drawer = Ui("MiniMap Drawer", templates);
		drawer.AddComponent<CanvasGroup>();
		var drawerTemplate = drawer.AddComponent<MiniMapDrawer>();
		drawerTemplate.baseScaling = 1;
		drawerTemplate.downScaleFactor = 0.8f;
		drawerTemplate.transparancyFactor = 0.7f;
		drawerTemplate.defaultFontSize = 30;
		drawerTemplate.rawImage = Ui("MiniMap Image", drawer.transform).AddComponent<RawImage>();
		// This is the same `CanvasGroup` added to the drawer just above.
		drawerTemplate.canvasGroup = drawer.GetComponent<CanvasGroup>();
		drawerTemplate.nameText = UiText("MiniMap Name", drawer.transform);
		var hookup = miniMap.AddComponent<MiniMapHookupper>();
		hookup.drawerParent = Ui("MiniMap Drawers", miniMap.transform).transform;
		hookup.positionParent = Ui("MiniMap Positions", miniMap.transform).transform;
		// Unlike the other templates, which are passed as components, the drawer is passed as its
		// GameObject.
		hookup.drawerPrefab = drawer;
		hookup.textureOptions = new MiniMapTextureOptions {
			name = "MiniMapOptions", lineThickness = 2, lineHeight = 2, characterWidth = 2,
			indentationLead = 2, indentationThickness = 1, indentationTrail = 2,
			leftMargin = 4, rightMargin = 40, topMargin = 4, bottomMargin = 4, width = 160, alpha = 128,
			backgroundColor = new Color32(0, 0, 0, 0), lineColor = new Color32(255, 255, 255, 255),
		};

		// History: the lines run, around the running line.
		GameObject history = Root(Ui("History", queueSpot));
		GameObject historyLine = Ui("History Line", templates);
		// `HistoryLine.globalLineCenter` is one of the statics reset in `FreshStatics`.
		var lineTemplate = historyLine.AddComponent<HistoryLine>().Set("text", UiText("History Text", historyLine.transform));
		history.AddComponent<ExpandableHistoryArea>()
			.Set("historyLinePrefab", lineTemplate)
			.Set("lineHolder", Ui("History Lines", history.transform).transform);

		GameObject dots = Root(Ui("Queue Dots", queueSpot));
		dots.AddComponent<Image>();
		dots.AddComponent<QueueDotsImage>();
	}

	// ---------------------------------------------------------------- plain building blocks

	static GameObject Root(GameObject go)
	{
		// The root is made inactive at once, so components added to it afterwards do not wake
		// until `Build` activates it.
		go.SetActive(false);
		roots.Add(go);
		return go;
	}

	static Transform Child(string name, Transform parent)
	{
		var go = new GameObject(name);
		// Parenting with `worldPositionStays` false keeps the new object's default local position,
		// rotation and scale.
		go.transform.SetParent(parent, false);
		return go.transform;
	}

	static GameObject Ui(string name, Transform parent)
	{
		var go = new GameObject(name);
		// The `RectTransform` is added before parenting, so the object joins the canvas as a UI
		// element.
		go.AddComponent<RectTransform>();
		go.transform.SetParent(parent, false);
		return go;
	}

	static Text UiText(string name, Transform parent)
	{
		// The `Text` component sits on its own new UI child of `parent`.
		return Ui(name, parent).AddComponent<Text>();
	}

	/// <summary>A HUD group, hidden until a SHOW command fades it in.</summary>
	static CanvasGroup Group(string name, Transform parent)
	{
		CanvasGroup group = Ui(name, parent).AddComponent<CanvasGroup>();
		// Alpha 0 hides the group's children until something raises the alpha.
		group.alpha = 0;
		return group;
	}
}
