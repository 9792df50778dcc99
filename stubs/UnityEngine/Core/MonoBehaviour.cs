// Stand-in for UnityEngine.MonoBehaviour (Unity engine, not available here): a script component that gets Unity's messages and runs coroutines.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine {
	public class MonoBehaviour : Behaviour {
		internal bool awoken, started, enableSent;
		internal Action mAwake, mOnEnable, mStart, mFixedUpdate, mUpdate, mLateUpdate, mOnDisable, mOnDestroy;
		internal Func<IEnumerator> mStartCoroutine;

		/// <summary>Binds the message methods (any visibility, no parameters) found on the runtime type.</summary>
		internal void BindMessages() {
			mAwake = Bind("Awake");
			mOnEnable = Bind("OnEnable");
			mFixedUpdate = Bind("FixedUpdate");
			mUpdate = Bind("Update");
			mLateUpdate = Bind("LateUpdate");
			mOnDisable = Bind("OnDisable");
			mOnDestroy = Bind("OnDestroy");
			MethodInfo start = Find("Start");
			if (start == null) return;
			if (start.ReturnType == typeof(void)) mStart = (Action)start.CreateDelegate(typeof(Action), this);
			else if (start.ReturnType == typeof(IEnumerator)) mStartCoroutine = (Func<IEnumerator>)start.CreateDelegate(typeof(Func<IEnumerator>), this);
		}

		Action Bind(string name) {
			MethodInfo m = Find(name);
			return m != null && m.ReturnType == typeof(void) ? (Action)m.CreateDelegate(typeof(Action), this) : null;
		}

		MethodInfo Find(string name) {
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				MethodInfo m = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
				if (m != null && !m.IsGenericMethodDefinition) return m;
			}
			return null;
		}

		/// <summary>Starts a coroutine: it runs at once up to its first yield, then from the player loop.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) {
			if (routine == null) return null;
			if (!gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutine.Start(this, routine);
		}

		public void StopCoroutine(Coroutine routine) {
			if (routine != null && routine.owner == this) routine.done = true;
		}

		public void StopAllCoroutines() { Coroutine.StopAll(this); }
	}
}
