// Stand-in for DG.Tweening.TweenSettingsExtensions and TweenExtensions (DOTween asset, not available here).
using UnityEngine;

namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		/// <summary>
		/// On a Sequence the ease is stored but never used, unlike DOTween, which eases the
		/// sequence's whole timeline.
		/// </summary>
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.delay = delay;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}

		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onUpdate = action;
			return t;
		}

		public static Sequence Append(this Sequence s, Tween t)
		{
			s.Add(t);
			return s;
		}

		public static Sequence AppendInterval(this Sequence s, float interval)
		{
			s.AddInterval(interval);
			return s;
		}
	}

	public static class TweenExtensions
	{
		public static void Kill(this Tween t, bool complete = false)
		{
			t.DoKill(complete);
		}

		public static YieldInstruction WaitForCompletion(this Tween t)
		{
			return new TweenCompletion(t);
		}
	}
}
