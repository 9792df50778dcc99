// The start scene's part (issue 5): the player whale with its parts, the water surface, the console, the
// code areas (behaviour editor, behaviour list, log), the help page, analytics and the main camera, as the
// Unity editor held them, with their inspector values in plainest working form.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using TMPro;
using UnityEngine;

public static partial class StartScene
{
	/// <summary>The player whale's root.</summary>
	public static GameObject Whale { get; private set; }

	/// <summary>The root UI canvas; other parts may parent their UI under it.</summary>
	public static GameObject Canvas { get; private set; }

	public static void Build()
	{
		FreshPlaySession();
		BuildWater();
		BuildCamera();
		Canvas = new GameObject("Canvas");
		Canvas.AddComponent<RectTransform>();
		Canvas.AddComponent<Canvas>();
		Whale = BuildWhale("Whale", true);
		BuildAnalytics();
		BuildConsoleAndCodeAreas();
	}

	/// <summary>
	/// What starting the player gives a scene: the game's static subscriber lists (events and hooks) and its
	/// log start empty, and the working folder, where BehaviourMemory saves FUNC_*.txt files, is a folder
	/// under the system's temp folder rather than the repository.
	/// </summary>
	static void FreshPlaySession()
	{
		foreach (Type type in typeof(WhalePlayer).Assembly.GetTypes()) {
			if (type.IsGenericTypeDefinition || type.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false)) continue;
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsInitOnly && !field.IsLiteral) field.SetValue(null, null);
		}
		Log.Entries.Clear();
		TBAW_GA_Interface.CustomID = null;
		string folder = Path.Combine(Path.GetTempPath(), "whale-behaviours");
		Directory.CreateDirectory(folder);
		Directory.SetCurrentDirectory(folder);
	}

	/// <summary>An object under parent (inactive while it is built when active is false).</summary>
	static GameObject Child(Transform parent, string name, Vector3 localPosition)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.transform.localPosition = localPosition;
		return go;
	}

	static MultipliedAnimationCurve Flat(float multiplier)
	{
		return new MultipliedAnimationCurve { Curve = AnimationCurve.Linear(0, 1, 1, 1), Multiplier = multiplier };
	}

	static PositionTransformCurves StraightCurves()
	{
		return new PositionTransformCurves {
			MoveCurves = new PositionTransformCurves.DirectionalTransformCurves(),
			FullMoveCurves = new PositionTransformCurves.DirectionalTransformCurves(),
			HalfMoveCurves = new PositionTransformCurves.DirectionalTransformCurves()
		};
	}

	static Gradient Fade(Color from, Color to)
	{
		var gradient = new Gradient();
		gradient.colorKeys = new[] { new GradientColorKey(from, 0), new GradientColorKey(to, 1) };
		return gradient;
	}

	static AudioSource Sound(Transform parent, string name)
	{
		var source = Child(parent, name, Vector3.zero).AddComponent<AudioSource>();
		source.clip = new AudioClip { name = name };
		return source;
	}

	static MultiClipAudioSource MultiSound(Transform parent, string name)
	{
		AudioSource source = Sound(parent, name);
		var multi = source.gameObject.AddComponent<MultiClipAudioSource>();
		multi.Set("audioSource", source);
		multi.Set("clips", new[] { new AudioClip { name = name + " 1" }, new AudioClip { name = name + " 2" } });
		return multi;
	}

	/// <summary>
	/// A whale with all its parts (the whale prefab). With player false, WhalePlayer is disabled, as on
	/// the prefab that AI whales are made from. The whale is 14 m long, faces +z and floats at the origin.
	/// </summary>
	public static GameObject BuildWhale(string name, bool player)
	{
		var whale = new GameObject(name);
		whale.SetActive(false);
		Transform t = whale.transform;

		var rigidBody = whale.AddComponent<Rigidbody>();
		rigidBody.useGravity = false;
		rigidBody.drag = 0;
		rigidBody.angularDrag = 0;

		// Placeholder model: empty transforms named as the model's joints.
		Transform scaled = Child(t, "Scale Sensitive Components", Vector3.zero).transform;
		GameObject model = Child(scaled, "Whale Model", Vector3.zero);
		Animator animator = model.AddComponent<Animator>();
		Transform root = Child(model.transform, "Root", Vector3.zero).transform;
		Transform body = Child(root, "Body", Vector3.zero).transform;
		Transform head = Child(body, "Head", new Vector3(0, 0, 5)).transform;
		GameObject jaw = Child(head, "Jaw", new Vector3(0, -0.8f, 1.5f));
		Child(head, "Blowhole Joint", new Vector3(0, 1, 0));
		Child(body, "Left Flipper", new Vector3(-1.5f, -0.5f, 2.5f));
		Child(body, "Right Flipper", new Vector3(1.5f, -0.5f, 2.5f));
		Child(body, "Stomach Joint", new Vector3(0, -0.5f, 0));
		Transform tail = Child(body, "Tail", new Vector3(0, 0, -4)).transform;
		Child(tail, "Fluke", new Vector3(0, 0, -3));
		model.AddComponent<ModelUtility>().Set("root", root);
		GameObject babyModel = Child(scaled, "Baby Whale Model", Vector3.zero);
		Animator babyAnimator = babyModel.AddComponent<Animator>();
		babyModel.AddComponent<ModelUtility>().Set("root", Child(babyModel.transform, "Root", Vector3.zero).transform);

		Transform followTarget = Child(t, "Follow Target", new Vector3(0, 2, -12)).transform;

		// Mass points along the body, and the offset point that puts their centre on the rigidbody's.
		Transform massPointHolder = Child(t, "Mass Points", Vector3.zero).transform;
		var massPoints = new Transform[4];
		for (int i = 0; i < massPoints.Length; i++)
			massPoints[i] = Child(massPointHolder, "Mass Point " + (i + 1), new Vector3(0, 0, 5 - i * 10f / 3f)).transform;
		Transform massPointOffset = Child(massPointHolder, "Mass Point Offset", Vector3.zero).transform;

		var waterProperties = whale.AddComponent<WaterProperties>();
		waterProperties.Set("densityModel", DensityModel.Explicit);
		waterProperties.Set("ThermoclineFactorByDepth", AnimationCurve.Linear(0, 2, 200, 1));
		var properties = whale.AddComponent<WhaleProperties>();
		properties.Set("waterProperties", waterProperties);
		properties.Set("densityModel", DensityModel.SimpleModel);
		properties.Set("explicitTissueDensity", AnimationCurve.Linear(0, 1000, 200, 1000));

		var physics = whale.AddComponent<WhalePhysics>();
		physics.Set("whaleProperties", properties);
		physics.Set("rigidBody", rigidBody);
		physics.Set("massPoints", massPoints);
		physics.Set("massPointOffset", massPointOffset);
		physics.Set("airInLungs", 1f);
		physics.Set("emergencyBreachAt200mPercentage", 1f);
		// A tail stroke (up, then down) gives the 25 t whale about 1 m/s; a flipper about 20 degrees of turn.
		physics.Set("tailMovementForce", Flat(8000));
		physics.Set("tailVeryMovementForce", Flat(16000));
		physics.Set("flippersMovementForce", Flat(4000));
		physics.Set("flippersVeryMovementForce", Flat(8000));
		physics.Set("flipperRollTorque", Flat(12500));
		physics.Set("flipperVeryRollTorque", Flat(25000));
		physics.Set("flipperOrientationTorque", Flat(12500));
		physics.Set("flipperVeryOrientationTorque", Flat(25000));
		physics.Set("flippersTiltTorque", Flat(12500));
		physics.Set("flippersVeryTiltTorque", Flat(25000));
		// A bent body turns the whale while the tail strokes down: torque per m/s of forward speed. Up/down
		// beats the righting at the surface (BODY VERY DOWN and four strokes dive below 3 m); the pitch drag
		// below keeps the turn under water to about 15 degrees a second, so the whale does not loop over.
		physics.Set("bodyTorqueAtFullUpDownBend", new AffectorInfo { ForcePerVelocity = new Vector3(-50000, 0, 0) });
		physics.Set("bodyTorqueAtFullLeftRightBend", new AffectorInfo { ForcePerVelocity = new Vector3(0, 5000, 0) });
		physics.Set("flipperTorqueAtFullUpDownTilt", new AffectorInfo());
		physics.Set("flipperForceAtFullUpDownTilt", new AffectorInfo());
		physics.Set("tailMoveOnBodyAffectDistribution", Flat(1));
		physics.Set("linearDragFactor", new Vector3(25000, 25000, 2500));
		physics.Set("linearDragBackwardsFactor", 10000f);
		physics.Set("linearDragMovingFactor", 2500f);
		physics.Set("linearDragPower", 2f);
		physics.Set("angularDragFactor", new Vector3(250000, 50000, 50000));
		physics.Set("angularDragPower", 1f);
		physics.Set("velocityTransferedForwardPerSecondByAngle", AnimationCurve.Linear(0, 0.1f, 180, 0.1f));

		var animatorController = whale.AddComponent<WhaleAnimatorController>();
		animatorController.Set("animator", animator);
		animatorController.Set("whaleModel", model.transform);
		animatorController.Set("bodyLeftRightTransforms", StraightCurves());
		animatorController.Set("bodyUpDownOffsetForTailUpDownTransforms", StraightCurves());
		animatorController.Set("bodyUpDownTransform", StraightCurves());
		animatorController.Set("flipperTransferFromNeutralToBackAtNeutral", new MultipliedAnimationCurve { Curve = AnimationCurve.Linear(0, 0, 1, 0), Multiplier = 1 });
		animatorController.Set("flipperTransferFromRollToUpDownAtRoll", new MultipliedAnimationCurve { Curve = AnimationCurve.Linear(-1, 0, 1, 0), Multiplier = 1 });
		animatorController.Set("inflation1Amount", AnimationCurve.Linear(0, 0, 1, 1));
		animatorController.Set("inflation2Amount", AnimationCurve.Linear(0, 0, 1, 0));
		animatorController.Set("inflation3Amount", AnimationCurve.Linear(0, 0, 1, 0));

		Transform sounds = Child(t, "Sounds", Vector3.zero).transform;
		var whaleSounds = whale.AddComponent<WhaleSounds>();
		whaleSounds.Set("flipperSound", Sound(sounds, "Flipper Sound"));
		whaleSounds.Set("tailUpSound", MultiSound(sounds, "Tail Up Sound"));
		whaleSounds.Set("tailDownSound", MultiSound(sounds, "Tail Down Sound"));
		whaleSounds.Set("bubbleSound", Sound(sounds, "Bubble Sound"));
		whaleSounds.Set("fountainSound", Sound(sounds, "Fountain Sound"));
		whaleSounds.Set("jawOpenSound", Sound(sounds, "Jaw Open Sound"));
		whaleSounds.Set("jawCloseSound", Sound(sounds, "Jaw Close Sound"));

		// Blowhole: the fountain spray and the bubbles.
		GameObject blowholeObject = Child(t, "Blowhole", new Vector3(0, 1, 5));
		ParticleSystem fountain = blowholeObject.AddComponent<ParticleSystem>();
		GameObject bubblesObject = Child(blowholeObject.transform, "Bubbles", Vector3.zero);
		ParticleSystem bubbleSystem = bubblesObject.AddComponent<ParticleSystem>();
		var bubbles = bubblesObject.AddComponent<WhaleBubbleParticles>();
		bubbles.Set("system", bubbleSystem);
		var blowhole = whale.AddComponent<WhaleBlowhole>();
		blowhole.Set("bubbleEffect", bubbles);

		// Song: two notes of each pitch, and the sound wave source with its hidden sphere template.
		var songPlayer = whale.AddComponent<WhaleSongPlayer>();
		songPlayer.Set("source", Sound(sounds, "Song Source"));
		songPlayer.Set("highNotes", new List<SongNote> { new SongNote { Clip = new AudioClip { name = "High 1" }, EndTime = 1 }, new SongNote { Clip = new AudioClip { name = "High 2" }, EndTime = 1 } });
		songPlayer.Set("lowNotes", new List<SongNote> { new SongNote { Clip = new AudioClip { name = "Low 1" }, EndTime = 1 }, new SongNote { Clip = new AudioClip { name = "Low 2" }, EndTime = 1 } });
		GameObject waveObject = Child(t, "Sound Wave Source", new Vector3(0, 0, 6));
		GameObject sphere = Child(waveObject.transform, "Sound Wave Sphere", Vector3.zero);
		sphere.AddComponent<MeshFilter>();
		sphere.AddComponent<MeshRenderer>();
		var waveSource = waveObject.AddComponent<SoundWaveSource>();
		waveSource.sphereMesh = sphere;
		waveSource.constantlyEmit = false;
		waveSource.startTint = new Color(0.5f, 0.5f, 0.5f);
		waveSource.endTint = Color.black;
		var song = whale.AddComponent<WhaleSongController>();
		song.Set("songPlayer", songPlayer);
		song.Set("soundWaveSource", waveSource);
		song.Set("randomiseSignituresOnStart", !player);

		var whaleBody = whale.AddComponent<WhaleBody>();
		whaleBody.Set("blowhole", blowhole);
		whaleBody.Set("whaleSong", song);
		whaleBody.Set("animationController", animatorController);
		whaleBody.Set("whaleSounds", whaleSounds);
		whaleBody.Set("whalePhysics", physics);
		whaleBody.Set("scaleSensitiveComponents", scaled);
		whaleBody.Set("waterProperties", waterProperties);
		animatorController.Set("whaleBody", whaleBody);
		animatorController.Set("whalePhysics", physics);

		// Lungs and stomach: the see-through organ models.
		GameObject lungModel = Child(t, "Lungs", new Vector3(0, 0.3f, 2));
		lungModel.AddComponent<MeshFilter>();
		var lungRenderer = lungModel.AddComponent<MeshRenderer>();
		var lungs = lungModel.AddComponent<WhaleLungs>();
		lungs.Set("whalePhysics", physics);
		lungs.Set("whaleBody", whaleBody);
		lungs.Set("whaleSounds", whaleSounds);
		lungs.Set("whaleBlowhole", blowhole);
		lungs.Set("blowholeLocation", blowholeObject.transform);
		lungs.Set("fountainEffect", fountain);
		lungs.Set("lungRenderer", lungRenderer);
		lungs.Set("emptyColor", new Color(0.2f, 0.2f, 0.2f));
		lungs.Set("inhaleColour", new Color(0.6f, 0.9f, 1f));
		lungs.Set("activeColourGradient", Fade(Color.red, new Color(0.3f, 0.7f, 1f)));
		lungs.Set("inactiveColourGradient", Fade(new Color(0.6f, 0, 0), new Color(0.2f, 0.5f, 0.8f)));
		GameObject stomachModel = Child(t, "Stomach", new Vector3(0, -0.5f, 0));
		stomachModel.AddComponent<MeshFilter>();
		var stomachRenderer = stomachModel.AddComponent<MeshRenderer>();
		var stomach = stomachModel.AddComponent<WhaleStomach>();
		stomach.Set("stomachRenderer", stomachRenderer);
		stomach.Set("colourGradient", Fade(Color.grey, new Color(1f, 0.6f, 0.2f)));
		stomach.Set("stomachFillAmount", player ? 0.5f : 0f);
		jaw.AddComponent<WhaleMouth>().Set("whaleBody", whaleBody).Set("whaleStomach", stomach);

		// The gyro (compass) rides on the whale: SHOW COMPASS and SHOW ALL find it there.
		Transform gyro = Child(t, "Gyro", Vector3.zero).transform;
		gyro.gameObject.AddComponent<GyroController>()
			.Set("innerCircleInner", Child(gyro, "Inner Circle Inner", Vector3.zero).AddComponent<MeshRenderer>())
			.Set("innerCircleOuter", Child(gyro, "Inner Circle Outer", Vector3.zero).AddComponent<MeshRenderer>())
			.Set("middleCircle", Child(gyro, "Middle Circle", Vector3.zero).AddComponent<MeshRenderer>())
			.Set("outerCircle", Child(gyro, "Outer Circle", Vector3.zero).AddComponent<MeshRenderer>())
			.Set("simpleCircle", Child(gyro, "Simple Circle", Vector3.zero).AddComponent<MeshRenderer>())
			.Set("directionShortTextMesh", Child(gyro, "Direction Short Text", Vector3.zero).AddComponent<TextMesh>())
			.Set("directionTextMesh", Child(gyro, "Direction Text", Vector3.zero).AddComponent<TextMeshPro>())
			.Set("tiltTextMesh", Child(gyro, "Tilt Text", Vector3.zero).AddComponent<TextMeshPro>())
			.Set("rollTextMesh", Child(gyro, "Roll Text", Vector3.zero).AddComponent<TextMeshPro>());

		var mind = whale.AddComponent<WhaleCodeInterpreter>();
		mind.Set("whaleBody", whaleBody);
		mind.Set("whaleLungs", lungs);
		mind.Set("songController", song);

		var scale = whale.AddComponent<WhaleScaleController>();
		scale.whalePhysics = physics;
		scale.animatorController = animatorController;
		scale.adultWhaleAnimatorAndModel = animator;
		scale.babyWhaleAnimatorAndModel = babyAnimator;

		var whalePlayer = whale.AddComponent<WhalePlayer>();
		whalePlayer.Set("whaleBody", whaleBody);
		whalePlayer.Set("whaleMind", mind);
		whalePlayer.Set("whalePhysics", physics);
		whalePlayer.Set("startBehaviour", "TAIL UP\nTAIL DOWN");
		whalePlayer.Set("playStartBehaviour", false);
		whalePlayer.Set("followTarget", followTarget);
		whalePlayer.Set("whaleStomachModel", stomachModel.transform);
		whalePlayer.Set("whaleStomach", stomach);
		whalePlayer.Set("whaleLungModel", lungModel.transform);
		whalePlayer.Set("whaleLung", lungs);
		whalePlayer.enabled = player;

		whale.SetActive(true);
		return whale;
	}
}
