// Stand-in for UnityEngine.GameObject (Unity engine, not available here): a named, activatable holder of components with a Transform.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class GameObject : Object {
		/// <summary>Every live GameObject in creation order.</summary>
		internal static readonly List<GameObject> all = new List<GameObject>();

		internal readonly List<Component> components = new List<Component>();
		internal bool _activeSelf = true;
		Transform _transform;

		/// <summary>
		/// Any int is kept here, while Unity accepts only layers 0 to 31 and logs an error for
		/// others.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool rectTransform) {
			this.name = name;
			all.Add(this);
			Attach(rectTransform ? new RectTransform() : new Transform());
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy {
			get {
				for (Transform t = _transform; t != null; t = t.parentInternal) if (!t.gameObject._activeSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value) {
			if (value == _activeSelf) return;
			bool before = activeInHierarchy;
			_activeSelf = value;
			if (before != activeInHierarchy) Lifecycle.ActivationChanged(this, !before);
		}

		/// <summary>Adds a component without any messages (used when building and cloning).</summary>
		internal void Attach(Component c) {
			c.gameObject = this;
			if (c is Transform t) {
				if (_transform != null) components.Remove(_transform);
				_transform = t;
				components.Insert(0, t);
			}
			else components.Add(c);
			if (c is MonoBehaviour mb) Lifecycle.Register(mb);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type) {
			if (type == typeof(RectTransform)) {
				if (_transform is RectTransform rt0) return rt0;
				var rt = new RectTransform();
				_transform.ReplaceWith(rt);
				Attach(rt);
				return rt;
			}
			if (typeof(Transform).IsAssignableFrom(type)) return _transform;
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				// Only the first type named by each RequireComponent is added here, while Unity
				// also adds its second and third types.
				Type r = req.m_Type0;
				if (r == null || r.IsInterface || r.IsAbstract || GetComponent(r) != null) continue;
				AddComponent(r);
			}
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (c is MonoBehaviour mb && activeInHierarchy) Lifecycle.Awaken(mb);
			return c;
		}

		public T GetComponent<T>() {
			foreach (var c in components) if (c is T t) return t;
			return default(T);
		}

		public Component GetComponent(Type type) {
			foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T[] GetComponents<T>() {
			var result = new List<T>();
			foreach (var c in components) if (c is T t) result.Add(t);
			return result.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive) {
			if (!includeInactive && !activeInHierarchy) return default(T);
			T own = GetComponent<T>();
			if (own != null) return own;
			foreach (var child in _transform.children) {
				if (!includeInactive && !child.gameObject._activeSelf) continue;
				T found = child.gameObject.GetComponentInChildren<T>(includeInactive);
				if (found != null) return found;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			var result = new List<T>();
			if (includeInactive || activeInHierarchy) CollectInChildren(result, includeInactive);
			return result.ToArray();
		}

		void CollectInChildren<T>(List<T> result, bool includeInactive) {
			foreach (var c in components) if (c is T t) result.Add(t);
			foreach (var child in _transform.children) {
				if (includeInactive || child.gameObject._activeSelf) child.gameObject.CollectInChildren(result, includeInactive);
			}
		}

		/// <summary>The first T on this object or a parent, looking only at active objects.</summary>
		public T GetComponentInParent<T>() {
			for (Transform t = _transform; t != null; t = t.parentInternal) {
				if (!t.gameObject.activeInHierarchy) continue;
				T found = t.gameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default(T);
		}
	}
}
