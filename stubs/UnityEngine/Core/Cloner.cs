// Part of the UnityEngine stand-in (Unity engine, not available here): Object.Instantiate's copying of objects and GameObject hierarchies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine {
	/// <summary>
	/// Clones as Unity does: new instances (constructors run), then the serialized fields copied. Fields of the game's
	/// types follow Unity's rules (public or [SerializeField], not [NonSerialized]; [Serializable] classes, arrays and
	/// lists copied, not shared); stand-in types copy every field, and stand-in values (AnimationCurve...) are copied.
	/// References to objects inside the cloned hierarchy point to their clones; runtime event listeners are not copied.
	/// </summary>
	internal static class Cloner {
		static readonly Assembly stubs = typeof(Cloner).Assembly;
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Clone(Object original, Transform parent, bool worldPositionStays, bool noParent) {
			if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject source = original is GameObject g ? g : original is Component c ? c.gameObject : null;
			if (source == null) {
				var copy = (Object)Create(original.GetType());
				CopyFields(original, copy, map, 0);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject root = Build(source, map);
			foreach (var pair in new List<KeyValuePair<object, object>>(map)) {
				if (pair.Key is Component from && !(from is Transform) || pair.Key is RectTransform) CopyFields(pair.Key, pair.Value, map, 0);
			}
			root.name = source.name + "(Clone)";
			root._activeSelf = false;
			Transform t = root.transform, s = source.transform;
			if (noParent || worldPositionStays) {
				t.localPosition = s.position;
				t.localRotation = s.rotation;
				t.localScale = noParent ? s.localScale : s.lossyScale;
			}
			if (!noParent && parent != null) t.SetParent(parent, worldPositionStays);
			root._activeSelf = source._activeSelf;
			if (root.activeInHierarchy) Lifecycle.ActivationChanged(root, true);
			return (Object)map[original];
		}

		static GameObject Build(GameObject source, Dictionary<object, object> map) {
			var go = new GameObject(source.name, source.transform is RectTransform);
			go._activeSelf = source._activeSelf;
			go.layer = source.layer;
			map[source] = go;
			Transform t = go.transform, s = source.transform;
			map[s] = t;
			t.localPosition = s.localPosition;
			t.localRotation = s.localRotation;
			t.localScale = s.localScale;
			foreach (var c in source.components) {
				if (c is Transform) continue;
				var copy = (Component)Create(c.GetType());
				map[c] = copy;
				go.Attach(copy);
			}
			foreach (var child in s.children) {
				Transform ct = Build(child.gameObject, map).transform;
				ct.parentInternal = t;
				t.children.Add(ct);
			}
			return go;
		}

		static object Create(Type type) {
			try { return Activator.CreateInstance(type, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(type); }
		}

		static bool IsCoreBase(Type t) {
			return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
				|| t == typeof(MonoBehaviour) || t == typeof(Transform);
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map, int depth) {
			for (Type t = from.GetType(); !IsCoreBase(t); t = t.BaseType) {
				bool stubType = t.Assembly == stubs;
				foreach (var f in t.GetFields(Fields)) {
					if (!stubType && (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField))))) continue;
					object copy;
					if (TryCopy(f.GetValue(from), stubType, map, depth, out copy)) f.SetValue(to, copy);
				}
			}
			if (from is Behaviour b) ((Behaviour)to)._enabled = b._enabled;
		}

		static bool IsFramework(Type t) {
			string n = t.Assembly.GetName().Name;
			return t.Assembly == typeof(object).Assembly || n.StartsWith("System", StringComparison.Ordinal);
		}

		/// <summary>The value to store in the clone; false when Unity would not serialize it (the clone keeps its own).</summary>
		static bool TryCopy(object value, bool stubRules, Dictionary<object, object> map, int depth, out object copy) {
			copy = value;
			// A null field stays null and a struct of any type is copied. Unity differs on both:
			// it gives a null field of a [Serializable] class a new default instance, and it
			// copies a custom struct field only when that struct is [Serializable].
			if (value == null || value is string || value.GetType().IsValueType) return true;
			if (value is Object o) {
				if (map.TryGetValue(o, out object mapped)) copy = mapped;
				return true;
			}
			if (value is UnityEventBase) {
				copy = Create(value.GetType());
				return true;
			}
			Type type = value.GetType();
			if (value is Array array && type.GetArrayRank() == 1) {
				var result = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) {
					object item = array.GetValue(i), itemCopy;
					result.SetValue(TryCopy(item, stubRules, map, depth + 1, out itemCopy) ? itemCopy : item, i);
				}
				copy = result;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				var result = (IList)Create(type);
				foreach (var item in (IList)value) {
					object itemCopy;
					result.Add(TryCopy(item, stubRules, map, depth + 1, out itemCopy) ? itemCopy : item);
				}
				copy = result;
				return true;
			}
			if (depth < 10 && !IsFramework(type) && !typeof(Delegate).IsAssignableFrom(type)
				&& (type.Assembly == stubs || type.IsDefined(typeof(SerializableAttribute), false))) {
				copy = Create(type);
				CopyFields(value, copy, map, depth + 1);
				return true;
			}
			return stubRules;
		}
	}
}
