// Stand-in for DG.Tweening.ShortcutExtensions (DOTween asset, not available here): the DO* shortcuts, targeted at their object.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}

		public static int DOKill(this Material target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}

		/// <summary>
		/// The end volume is not clamped here, unlike DOTween, which clamps endValue to the 0 to 1
		/// range before tweening the AudioSource volume.
		/// </summary>
		public static Tweener DOFade(this AudioSource target, float endValue, float duration)
		{
			return DOTween.Make(target, () => target.volume, v => target.volume = v, endValue, duration, DOTween.Lerp);
		}

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return DOTween.Make(target, () => target.alpha, v => target.alpha = v, endValue, duration, DOTween.Lerp);
		}

		public static Tweener DOFade(this Text target, float endValue, float duration)
		{
			return Fade(target, () => target.color, c => target.color = c, endValue, duration);
		}

		public static Tweener DOFade(this Image target, float endValue, float duration)
		{
			return Fade(target, () => target.color, c => target.color = c, endValue, duration);
		}

		public static Tweener DOFade(this TMP_Text target, float endValue, float duration)
		{
			return Fade(target, () => target.color, c => target.color = c, endValue, duration);
		}

		public static Tweener DOColor(this Image target, Color endValue, float duration)
		{
			return DOTween.Make(target, () => target.color, c => target.color = c, endValue, duration, DOTween.Lerp);
		}

		public static Tweener DOColor(this Text target, Color endValue, float duration)
		{
			return DOTween.Make(target, () => target.color, c => target.color = c, endValue, duration, DOTween.Lerp);
		}

		public static Tweener DOColor(this Material target, Color endValue, string property, float duration)
		{
			return DOTween.Make(target, () => target.GetColor(property), c => target.SetColor(property, c), endValue, duration, DOTween.Lerp);
		}

		public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
		{
			return DOTween.Make(target, () => target.GetFloat(property), v => target.SetFloat(property, v), endValue, duration, DOTween.Lerp);
		}

		public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
		{
			return DOTween.Make(target, () => target.anchoredPosition.x, x =>
			{
				Vector2 p = target.anchoredPosition;
				p.x = Snap(x, snapping);
				target.anchoredPosition = p;
			}, endValue, duration, DOTween.Lerp);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return DOTween.Make(target, () => target.localPosition, v => target.localPosition = snapping ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v, endValue, duration, DOTween.Lerp);
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return DOTween.Make(target, () => target.position.y, y =>
			{
				Vector3 p = target.position;
				p.y = Snap(y, snapping);
				target.position = p;
			}, endValue, duration, DOTween.Lerp);
		}

		/// <summary>Fast turns the shortest way to the end rotation, FastBeyond360 goes through the Euler angles, the Add modes add endValue to the start.</summary>
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			Quaternion start = Quaternion.identity;
			Vector3 startEuler = Vector3.zero;
			return new Tweener(target, duration, () =>
			{
				start = target.rotation;
				startEuler = start.eulerAngles;
			}, t =>
			{
				switch (mode)
				{
					case RotateMode.Fast:
						target.rotation = t >= 1f ? Quaternion.Euler(endValue) : Quaternion.Slerp(start, Quaternion.Euler(endValue), t);
						break;
					case RotateMode.FastBeyond360:
						target.rotation = Quaternion.Euler(DOTween.Lerp(startEuler, endValue, t));
						break;
					case RotateMode.WorldAxisAdd:
						target.rotation = Quaternion.Euler(DOTween.Lerp(Vector3.zero, endValue, t)) * start;
						break;
					default:
						target.rotation = start * Quaternion.Euler(DOTween.Lerp(Vector3.zero, endValue, t));
						break;
				}
			});
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return DOTween.Make(target, () => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration, DOTween.Lerp);
		}

		static Tweener Fade(object target, Func<Color> get, Action<Color> set, float endValue, float duration)
		{
			return DOTween.Make(target, () => get().a, a =>
			{
				Color c = get();
				c.a = a;
				set(c);
			}, endValue, duration, DOTween.Lerp);
		}

		static float Snap(float v, bool snapping)
		{
			return snapping ? (float)Math.Round(v) : v;
		}
	}
}
