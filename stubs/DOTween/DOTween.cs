// Stand-in for DG.Tweening.DOTween (DOTween asset, not available here): the tween list, advanced by the player loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);
	public delegate void TweenCallback();

	/// <summary>Unset is DOTween's default ease, OutQuad.</summary>
	public enum Ease { Unset, Linear, InSine, OutSine, InOutSine }

	public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

	public static class DOTween
	{
		internal static readonly List<Tween> live = new List<Tween>();

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Make(null, () => getter(), v => setter(v), endValue, duration, Lerp);
		}

		public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return Make(null, () => getter(), v => setter(v), endValue, duration, Lerp);
		}

		public static Sequence Sequence()
		{
			return new Sequence();
		}

		/// <summary>Kills the live tweens whose target is targetOrId, or targetOrId itself when it is a tween.</summary>
		public static int Kill(object targetOrId, bool complete = false)
		{
			if (targetOrId == null)
				return 0;
			int count = 0;
			if (targetOrId is Tween own && !own.killed)
			{
				own.DoKill(complete);
				count++;
			}
			foreach (Tween t in live.ToArray())
			{
				if (!t.killed && ReferenceEquals(t.target, targetOrId))
				{
					t.DoKill(complete);
					count++;
				}
			}
			return count;
		}

		/// <summary>Advances every live tween by deltaTime; the player loop calls it each frame after Update.</summary>
		public static void ManualUpdate(float deltaTime, float unscaledDeltaTime)
		{
			foreach (Tween t in live.ToArray())
			{
				if (t.killed)
					continue;
				// Like DOTween's safe mode: a tween whose target object was destroyed is dropped.
				if (t.target is UnityEngine.Object o && o == null)
					t.killed = true;
				else
				{
					// Like DOTween's safe mode: a tween whose getter, setter or callback throws is dropped.
					try
					{
						if (t.Goto(t.position + deltaTime))
							t.killed = true;
					}
					catch (Exception e)
					{
						t.killed = true;
						Debug.LogException(e);
					}
				}
			}
			live.RemoveAll(t => t.killed);
		}

		internal static Tweener Make<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
		{
			T start = default(T);
			return new Tweener(target, duration, () => start = get(), t => set(t >= 1f ? end : lerp(start, end, t)));
		}

		internal static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * t;
		}

		internal static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			return new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t));
		}

		internal static Color Lerp(Color a, Color b, float t)
		{
			return new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t));
		}

		internal static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
				case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
				case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
				default: return t * (2f - t);
			}
		}
	}
}
