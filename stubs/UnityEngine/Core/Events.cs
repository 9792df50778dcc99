// Stand-in for UnityEngine.Events (Unity engine, not available here): events holding runtime listeners, called in the order added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
	public abstract class UnityEventBase { }

	public class UnityEvent : UnityEventBase {
		readonly List<Action> listeners = new List<Action>();
		public void AddListener(Action call) { listeners.Add(call); }
		public void RemoveListener(Action call) { listeners.Remove(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
	}

	public class UnityEvent<T0> : UnityEventBase {
		readonly List<Action<T0>> listeners = new List<Action<T0>>();
		public void AddListener(Action<T0> call) { listeners.Add(call); }
		public void RemoveListener(Action<T0> call) { listeners.Remove(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke(T0 arg0) { foreach (var l in listeners.ToArray()) l(arg0); }
	}
}
