// Stand-in for DG.Tweening.Tween, Tweener and Sequence (DOTween asset, not available here): tweens run on elapsed time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public abstract class Tween
	{

		internal object target;
		internal float delay, duration;
		/// <summary>Time since the tween was created, delay included.</summary>
		internal float position;
		internal Ease ease = Ease.Unset;
		internal TweenCallback onComplete, onUpdate;
		internal bool started, completed, killed;

		internal Tween(object target, float duration)
		{
			this.target = target;
			this.duration = duration;
			DOTween.live.Add(this);
		}

		internal float Length => delay + duration;

		/// <summary>Moves the tween to time (since creation); the start value is read when it first runs after the delay. True once complete.</summary>
		internal bool Goto(float time)
		{
			if (completed || killed)
				return true;
			position = time;
			if (position < delay)
				return false;
			if (!started)
			{
				started = true;
				Startup();
			}
			float elapsed = position - delay;
			bool done = elapsed >= duration;
			Render(done ? duration : elapsed, done);
			onUpdate?.Invoke();
			if (done)
			{
				completed = true;
				onComplete?.Invoke();
			}
			return done;
		}

		internal void DoKill(bool complete)
		{
			if (killed)
				return;
			if (complete)
				Goto(float.PositiveInfinity);
			killed = true;
		}

		internal abstract void Startup();
		internal abstract void Render(float elapsed, bool done);
	}

	public class Tweener : Tween
	{
		readonly Action start;
		readonly Action<float> apply;

		internal Tweener(object target, float duration, Action start, Action<float> apply) : base(target, duration)
		{
			this.start = start;
			this.apply = apply;
		}

		internal override void Startup()
		{
			start();
		}

		internal override void Render(float elapsed, bool done)
		{
			apply(done ? 1f : DOTween.Evaluate(ease, elapsed / duration));
		}
	}

	/// <summary>Plays its tweens one after another, each from the time it was appended at.</summary>
	public sealed class Sequence : Tween
	{
		readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();

		internal Sequence() : base(null, 0f)
		{
		}

		internal void Add(Tween tween)
		{
			DOTween.live.Remove(tween);
			items.Add(new KeyValuePair<float, Tween>(duration, tween));
			duration += tween.Length;
		}

		internal void AddInterval(float interval)
		{
			duration += interval;
		}

		internal override void Startup()
		{
		}

		internal override void Render(float elapsed, bool done)
		{
			foreach (KeyValuePair<float, Tween> item in items.ToArray())
			{
				if (done)
					item.Value.Goto(float.PositiveInfinity);
				else if (elapsed >= item.Key)
					item.Value.Goto(elapsed - item.Key);
			}
		}
	}

	/// <summary>Waits in a coroutine until the tween completes or is killed.</summary>
	sealed class TweenCompletion : YieldInstruction
	{
		readonly Tween tween;

		internal TweenCompletion(Tween tween)
		{
			this.tween = tween;
		}

		public override bool KeepWaiting => !tween.completed && !tween.killed;
	}
}
