// Stand-in for HutongGames.PlayMaker (PlayMaker asset, not available here): the FSM with its states, events, variables and the action base.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	/// <summary>
	/// The state machine of one PlayMakerFSM. An event its actions send moves it on only when the
	/// active state has a transition for it: the state's actions are exited and the next state's entered.
	/// </summary>
	public class Fsm
	{
		/// <summary>The state entered when the FSM starts, set by whoever builds the scene.</summary>
		public FsmState StartState = new FsmState();

		public FsmState ActiveState { get; private set; }

		internal MonoBehaviour owner;

		public void Event(FsmEvent fsmEvent)
		{
			FsmState next;
			if (fsmEvent != null && ActiveState != null && ActiveState.Transitions.TryGetValue(fsmEvent.Name, out next))
			{
				Exit();
				Enter(next);
			}
		}

		internal void Enter(FsmState state)
		{
			ActiveState = state;
			foreach (FsmStateAction action in state.Actions.ToArray())
			{
				action.Fsm = this;
				action.owner = owner;
				action.Finished = false;
				action.OnEnter();
			}
		}

		internal void Exit()
		{
			foreach (FsmStateAction action in ActiveState.Actions.ToArray())
				action.OnExit();
		}
	}

	/// <summary>One state: its actions, and the state each event (by name) leads to.</summary>
	public class FsmState
	{
		public List<FsmStateAction> Actions = new List<FsmStateAction>();
		public Dictionary<string, FsmState> Transitions = new Dictionary<string, FsmState>();
	}

	public class FsmEvent
	{
		public string Name;

		public FsmEvent(string name)
		{
			Name = name;
		}

		public override string ToString()
		{
			return Name;
		}
	}

	public abstract class NamedVariable
	{
	}

	public class FsmString : NamedVariable
	{
		public string Value;

		public static implicit operator FsmString(string value)
		{
			return new FsmString { Value = value };
		}
	}

	public class FsmFloat : NamedVariable
	{
		public float Value;

		public static implicit operator FsmFloat(float value)
		{
			return new FsmFloat { Value = value };
		}
	}

	public abstract class FsmStateAction
	{
		internal MonoBehaviour owner;

		public Fsm Fsm { get; internal set; }

		/// <summary>True once the action has called Finish() since it was entered.</summary>
		public bool Finished { get; internal set; }

		public virtual void Reset()
		{
		}

		public virtual void OnEnter()
		{
		}

		public virtual void OnExit()
		{
		}

		public virtual void OnUpdate()
		{
		}

		public void Finish()
		{
			Finished = true;
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return owner.StartCoroutine(routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			owner.StopCoroutine(routine);
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActionCategoryAttribute : Attribute
	{
		public ActionCategoryAttribute(string category)
		{
		}
	}

	public enum UIHint { None, TextArea }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class UIHintAttribute : Attribute
	{
		public UIHintAttribute(UIHint hint)
		{
		}
	}
}
