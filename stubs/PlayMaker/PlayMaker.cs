// Stand-in for HutongGames.PlayMaker (PlayMaker asset, not available here): events, variables and the action base.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	/// <summary>The state machine of one PlayMakerFSM; it records each event its actions send.</summary>
	public class Fsm
	{
		public readonly List<FsmEvent> SentEvents = new List<FsmEvent>();

		public void Event(FsmEvent fsmEvent)
		{
			if (fsmEvent != null)
				SentEvents.Add(fsmEvent);
		}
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
