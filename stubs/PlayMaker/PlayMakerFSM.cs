// Stand-in for PlayMakerFSM (PlayMaker asset, not available here): runs one state's actions while enabled.
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

/// <summary>
/// While enabled, the state is entered at the first Update (OnEnter of each action), then each action
/// gets OnUpdate every frame until it calls Finish(); disabling exits the state (OnExit of each action).
/// </summary>
public class PlayMakerFSM : MonoBehaviour
{
	/// <summary>The actions of the FSM's one state, set by whoever builds the scene.</summary>
	public List<FsmStateAction> Actions = new List<FsmStateAction>();

	public Fsm Fsm { get; } = new Fsm();

	bool entered;

	void OnEnable()
	{
		entered = false;
	}

	void Update()
	{
		if (!entered)
		{
			entered = true;
			foreach (FsmStateAction action in Actions.ToArray())
			{
				action.Fsm = Fsm;
				action.owner = this;
				action.Finished = false;
				action.OnEnter();
			}
			return;
		}
		foreach (FsmStateAction action in Actions.ToArray())
		{
			if (!action.Finished)
				action.OnUpdate();
		}
	}

	void OnDisable()
	{
		if (!entered)
			return;
		entered = false;
		foreach (FsmStateAction action in Actions.ToArray())
			action.OnExit();
	}
}
