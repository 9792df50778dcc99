// Stand-in for PlayMakerFSM (PlayMaker asset, not available here): runs its Fsm's active state while enabled.
using HutongGames.PlayMaker;
using UnityEngine;

/// <summary>
/// While enabled, the start state is entered at the first Update (OnEnter of each action), then each
/// action of the active state gets OnUpdate every frame until it calls Finish(); disabling exits the
/// active state (OnExit of each action), and enabling again starts over from the start state.
/// </summary>
public class PlayMakerFSM : MonoBehaviour
{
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
			Fsm.owner = this;
			Fsm.Enter(Fsm.StartState);
			return;
		}
		FsmState state = Fsm.ActiveState;
		foreach (FsmStateAction action in state.Actions.ToArray())
		{
			// An action that moved the FSM on leaves the rest of the old state's actions un-updated.
			if (Fsm.ActiveState != state)
				break;
			if (!action.Finished)
				action.OnUpdate();
		}
	}

	void OnDisable()
	{
		if (!entered)
			return;
		entered = false;
		Fsm.Exit();
	}
}
