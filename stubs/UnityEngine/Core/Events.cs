// Stand-in for UnityEngine.Events (Unity engine, not available here): events holding runtime listeners, called in the order added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
	public abstract class UnityEventBase { }

	public class UnityEvent<T0> : UnityEventBase {
		readonly List<Action<T0>> listeners = new List<Action<T0>>();
		public void AddListener(Action<T0> call) { listeners.Add(call); }
		public void Invoke(T0 arg0) { foreach (var l in listeners.ToArray()) l(arg0); }
	}
}
