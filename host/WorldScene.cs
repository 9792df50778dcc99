// The world's part of the scene (issue 7): the conversable creatures and their name labels, an AI whale,
// a fish flock, the tutorials and the environment (WorldSceneEnvironment.cs), with the game's own
// components and their inspector values in plainest working form. The creatures' dialogue tables are
// src/Resources/Dialogue (codes.txt and one table a species).
using System.Collections.Generic;
using System.Reflection;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using TMPro;
using UnityEngine;

public static partial class WorldScene
{
	/// <summary>The AI whale's behaviour, repeated after each quiet spell.</summary>
	public const string AiWhaleBehaviour = "JAW OPEN\nJAW CLOSE";

	/// <summary>Templates (prefabs) of the world: active objects under this inactive holder.</summary>
	static Transform templates;

	public static void Build()
	{
		FreshStatics();
		templates = new GameObject("World Templates").transform;
		templates.gameObject.SetActive(false);

		BuildCreature("Shark", "Bruce", new Vector3(15, -10, 30), false);
		BuildCreature("Turtle", "Shelly", new Vector3(-20, -8, 25), false);
		BuildCreature("Dolphin", "Flipper", new Vector3(25, -5, -15), true);
		BuildAiWhale("Humphrey", new Vector3(-12, 0, -9));
		BuildNameDisplay();
		BuildFishFlock(new Vector3(0, -15, 15));
		BuildTutorials();
		BuildEnvironment();
	}

	/// <summary>
	/// A new play session starts with the game's statics fresh (Unity reloads them): the conversables'
	/// list, the console's conversation partner and the tutorial state that an earlier scene of this
	/// process left behind.
	/// </summary>
	static void FreshStatics()
	{
		const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
		Conversable.conversables.Clear();
		typeof(ConsoleController).GetProperty("CurrentConversable", statics).SetValue(null, null);
		typeof(TutorialManager).GetProperty("CurrentTutorial", statics).SetValue(null, null);
	}

	static GameObject Child(Transform parent, string name, Vector3 localPosition)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.transform.localPosition = localPosition;
		return go;
	}

	static Gradient Fade(Color from, Color to)
	{
		return new Gradient {
			colorKeys = new[] { new GradientColorKey(from, 0), new GradientColorKey(to, 1) },
			alphaKeys = new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) }
		};
	}

	// ---------------------------------------------------------------- creatures

	/// <summary>
	/// A creature that swims to its target 12 ahead: ViewTarget by its name, Creature movement with a
	/// placeholder model, Conversable answering from its species' table (Questionable), or, with
	/// conversation, through a Conversation whose PlayMaker FSM greets the player.
	/// </summary>
	static GameObject BuildCreature(string species, string creatureName, Vector3 position, bool conversation)
	{
		var go = new GameObject(species + " " + creatureName);
		go.SetActive(false);
		go.transform.position = position;
		go.AddComponent<ViewTarget>().TargetName = creatureName;

		GameObject model = Child(go.transform, species + " Model", Vector3.zero);
		model.AddComponent<MeshFilter>();
		model.AddComponent<MeshRenderer>();
		Transform target = new GameObject(creatureName + " Start Target").transform;
		target.position = position + new Vector3(0, 0, 12);
		go.AddComponent<Creature>()
			.Set("creatureAnimator", model.AddComponent<Animator>())
			.Set("targetPosition", target)
			.Set("stopNearTarget", true);

		var conversable = go.AddComponent<Conversable>();
		conversable.creatureName = creatureName;
		conversable.creatureSpecies = species;
		if (conversation) {
			conversable.defaultMode = Conversable.Mode.conversation;
			var talk = go.AddComponent<Conversation>();
			go.GetComponent<PlayMakerFSM>().Fsm.StartState.Actions.Add(new ConversationSay { conversation = talk, line = "Click click! Hello, big one!" });
		}
		else {
			conversable.defaultMode = Conversable.Mode.question;
			go.AddComponent<Questionable>();
		}
		go.SetActive(true);
		return go;
	}

	/// <summary>
	/// The AI whale: made from the whale prefab by WhaleAutomated.InitFromPlayerWhale (which drops
	/// WhalePlayer and the gyro) and run by WhaleAutomated with its behaviour; a visible ViewTarget by its
	/// name (FOLLOW, SING TO) and a Conversable whale that approaches when greeted. It swims 15 m from the
	/// player, within reach of a song (SoundWaveSource).
	/// </summary>
	static GameObject BuildAiWhale(string whaleName, Vector3 position)
	{
		GameObject whale = StartScene.BuildWhale(whaleName, false);
		whale.AddComponent<WhaleAutomated>().InitFromPlayerWhale(1, AiWhaleBehaviour);
		whale.SetActive(false);
		whale.transform.position = position;
		whale.transform.rotation = Quaternion.LookRotation(StartScene.Whale.transform.position - position, Vector3.up);
		whale.AddComponent<ViewTarget>().TargetName = whaleName;
		var conversable = whale.AddComponent<Conversable>();
		conversable.creatureName = whaleName;
		conversable.creatureSpecies = "Whale";
		conversable.defaultMode = Conversable.Mode.question;
		whale.AddComponent<Questionable>();
		whale.SetActive(true);
		return whale;
	}

	/// <summary>SHOW / HIDE NAMES: a label (NameObject prefab) below each conversable creature.</summary>
	static void BuildNameDisplay()
	{
		GameObject label = Child(templates, "Name Label", Vector3.zero);
		var nameObject = label.AddComponent<NameObject>();
		nameObject.textMeshPro = label.AddComponent<TextMeshProUGUI>();
		nameObject.straightness = 1;
		nameObject.toCamera = 2;
		nameObject.belowGameObject = 2;
		nameObject.minDistanceToCamera = 3;

		new GameObject("Name Display").AddComponent<NameDisplay>().nameObjectPrefab = label;
	}

	/// <summary>A flock of 20 fish (FishBoid prefab, a Fish that a closing jaw eats) that steer by their neighbours around the flock.</summary>
	static void BuildFishFlock(Vector3 position)
	{
		GameObject fish = Child(templates, "Fish", Vector3.zero);
		var body = fish.AddComponent<Rigidbody>();
		body.useGravity = false;
		fish.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.3f);
		var swim = fish.AddComponent<Animation>();
		swim.clip = new AnimationClip { name = "Swim", length = 1 };
		GameObject model = Child(fish.transform, "Fish Model", Vector3.zero);
		model.AddComponent<MeshFilter>();
		model.AddComponent<MeshRenderer>();
		fish.AddComponent<Fish>();
		var boid = fish.AddComponent<FishBoid>()
			.Set("placeHolderAnimation", swim)
			.Set("animator", model.AddComponent<Animator>())
			.Set("obsticleMask", (LayerMask)(1 << SeabedLayer));

		var flock = new GameObject("Fish Flock");
		flock.SetActive(false);
		flock.transform.position = position;
		flock.AddComponent<FishFlock>().Set("fishPrefab", boid);
		flock.SetActive(true);
	}

	// ---------------------------------------------------------------- tutorials

	/// <summary>
	/// TutorialManager with two tutorials: the movement tutorial (TutorialPrototype), started by
	/// TUTORIAL, and the shark tutorial (a PlayMaker FSM running TutorialMessage and
	/// TargetToTargetDistanceEvent, whose NEAR leads to a state asking to say HELLO BRUCE), started by
	/// SHARK TUTORIAL.
	/// </summary>
	static void BuildTutorials()
	{
		var holder = new GameObject("Tutorials");
		holder.SetActive(false);

		GameObject movement = Child(holder.transform, "Movement Tutorial", Vector3.zero);
		movement.SetActive(false);
		var prototype = movement.AddComponent<TutorialPrototype>();
		prototype.expireTime = 0.5f;
		prototype.shortBetween = 0.5f;
		prototype.waitCompliment = 2;
		prototype.waitDo = 3;
		prototype.waitForTypoTime = 3;

		GameObject shark = Child(holder.transform, "Shark Tutorial", Vector3.zero);
		shark.SetActive(false);
		var sayHello = new FsmState();
		sayHello.Actions.Add(new TutorialMessage { message = "Bruce is near. Say HELLO BRUCE.", messageDelayTime = 0.5f });
		FsmState swimToBruce = shark.AddComponent<PlayMakerFSM>().Fsm.StartState;
		swimToBruce.Transitions.Add("NEAR", sayHello);
		swimToBruce.Actions.AddRange(new FsmStateAction[] {
			new TutorialMessage { message = "Swim to Bruce the shark, then say HELLO BRUCE.", messageDelayTime = 0.5f },
			new TargetToTargetDistanceEvent {
				target1 = "player",
				target2 = "Bruce",
				distance = 30f,
				timeout = 0.5f,
				isGreaterThanRangeEvent = new FsmEvent("TOO FAR"),
				isLessThanRangeEvent = new FsmEvent("NEAR"),
				couldNotFindTarget = new FsmEvent("NO TARGET"),
			},
		});

		holder.AddComponent<TutorialManager>().tutorials = new[] {
			new TutorialManager.TutorialDefinition { tutorialObject = movement, startCommands = new List<string> { "TUTORIAL", "MOVEMENT TUTORIAL" } },
			new TutorialManager.TutorialDefinition { tutorialObject = shark, startCommands = new List<string> { "SHARK TUTORIAL" } },
		};
		holder.SetActive(true);
	}
}
