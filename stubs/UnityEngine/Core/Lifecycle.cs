// Part of the UnityEngine stand-in (Unity engine, not available here): when MonoBehaviours get Awake/OnEnable/OnDisable/OnDestroy, and destroying objects.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	internal static class Lifecycle {
		/// <summary>Every MonoBehaviour in creation order (destroyed ones are dropped at the end of a frame).</summary>
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

		internal static void Register(MonoBehaviour mb) {
			mb.BindMessages();
			behaviours.Add(mb);
		}

		/// <summary>Runs a message the way Unity does: an exception is logged and the loop goes on.</summary>
		internal static void Call(Action message) {
			if (message == null) return;
			try { message(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		/// <summary>Awake (once) and OnEnable for a behaviour whose object is active in the hierarchy.</summary>
		internal static void Awaken(MonoBehaviour mb) {
			if (!mb.awoken) {
				mb.awoken = true;
				Call(mb.mAwake);
			}
			if (!mb.destroyed && mb._enabled && !mb.enableSent && mb.gameObject.activeInHierarchy) {
				mb.enableSent = true;
				Call(mb.mOnEnable);
			}
		}

		static void Disable(MonoBehaviour mb) {
			if (!mb.enableSent) return;
			mb.enableSent = false;
			Call(mb.mOnDisable);
		}

		internal static void EnabledChanged(MonoBehaviour mb) {
			if (mb.destroyed || !mb.awoken || mb.gameObject == null || !mb.gameObject.activeInHierarchy) return;
			if (mb._enabled && !mb.enableSent) {
				mb.enableSent = true;
				Call(mb.mOnEnable);
			}
			else if (!mb._enabled) Disable(mb);
		}

		/// <summary>The object's activeInHierarchy became nowActive: messages for it and for the children that follow it.</summary>
		internal static void ActivationChanged(GameObject go, bool nowActive) {
			if (go.destroyed || go.activeInHierarchy != nowActive) return;
			foreach (var c in go.components.ToArray()) {
				if (!(c is MonoBehaviour mb) || mb.destroyed || go.activeInHierarchy != nowActive) continue;
				if (nowActive) Awaken(mb);
				else {
					Disable(mb);
					Coroutine.StopAll(mb);
				}
			}
			foreach (var child in go.transform.children.ToArray()) {
				if (child.gameObject._activeSelf) ActivationChanged(child.gameObject, nowActive);
			}
		}

		internal static void DestroyComponent(Component c) {
			if (c.destroyed || c is Transform) return;
			if (c is MonoBehaviour mb) {
				Disable(mb);
				if (mb.awoken) Call(mb.mOnDestroy);
				Coroutine.StopAll(mb);
			}
			c.gameObject.components.Remove(c);
			c.destroyed = true;
		}

		internal static void DestroyGameObject(GameObject go) {
			if (go.destroyed) return;
			var all = new List<GameObject>();
			Collect(go, all);
			foreach (var g in all) foreach (var c in g.components.ToArray()) if (c is MonoBehaviour mb) Disable(mb);
			foreach (var g in all) foreach (var c in g.components.ToArray()) {
				if (c is MonoBehaviour mb && !mb.destroyed) {
					if (mb.awoken) Call(mb.mOnDestroy);
					Coroutine.StopAll(mb);
				}
			}
			Transform t = go.transform;
			if (t.parentInternal != null) t.parentInternal.children.Remove(t);
			t.parentInternal = null;
			foreach (var g in all) {
				g.destroyed = true;
				foreach (var c in g.components) c.destroyed = true;
			}
		}

		static void Collect(GameObject go, List<GameObject> into) {
			into.Add(go);
			foreach (var child in go.transform.children) Collect(child.gameObject, into);
		}
	}
}
