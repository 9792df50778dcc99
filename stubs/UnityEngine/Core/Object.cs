// Stand-in for UnityEngine.Object (Unity engine, not available here): names, Unity's "fake null" for destroyed objects, Destroy, Instantiate and FindObjectOfType(s).
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Object {
		string _name = "";
		internal bool destroyed;

		public string name {
			get { return this is Component c && c.gameObject is GameObject g ? g.name : _name; }
			set { if (this is Component c && c.gameObject is GameObject g) g.name = value; else _name = value; }
		}

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static bool operator ==(Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other) {
			if (other == null) return IsNull(this);
			return other is Object o && this == o;
		}

		public override int GetHashCode() { return base.GetHashCode(); }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		/// <summary>Destroys the object at the end of the current frame (PlayerLoop's destroy queue).</summary>
		public static void Destroy(Object obj) {
			if (IsNull(obj)) return;
			PlayerLoop.destroyQueue.Add(obj);
		}

		public static void DestroyImmediate(Object obj) {
			if (IsNull(obj)) return;
			// A Transform is silently left in place here, while Unity logs an error when asked to
			// destroy one.
			if (obj is GameObject go) Lifecycle.DestroyGameObject(go);
			else if (obj is Component c) Lifecycle.DestroyComponent(c);
			else obj.destroyed = true;
		}

		public static T Instantiate<T>(T original) where T : Object {
			return (T)Cloner.Clone(original, null, true, true);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object {
			return (T)Cloner.Clone(original, parent, false, false);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object {
			return (T)Cloner.Clone(original, parent, worldPositionStays, false);
		}

		/// <summary>The first component of type T on an active object (objects in creation order).</summary>
		public static T FindObjectOfType<T>() where T : Object {
			foreach (var go in GameObject.all.ToArray()) {
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (go is T g) return g;
				foreach (var c in go.components) if (c is T t && !c.destroyed) return t;
			}
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object {
			var result = new List<T>();
			foreach (var go in GameObject.all.ToArray()) {
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (go is T g) result.Add(g);
				foreach (var c in go.components) if (c is T t && !c.destroyed) result.Add(t);
			}
			return result.ToArray();
		}
	}
}
