// Stand-in for UnityEngine.Animator, Animation, AnimationClip and AnimationState (Unity engine, not available here): parameters and states held, nothing animated.
using System.Collections.Generic;

namespace UnityEngine {
	public class Animator : Behaviour {
		public readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		/// <summary>Triggers set and not yet consumed.</summary>
		public readonly HashSet<string> triggers = new HashSet<string>();

		public void SetFloat(string name, float value) { floats[name] = value; }
		public void SetTrigger(string name) { triggers.Add(name); }
	}

	public class Animation : Behaviour {
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationClip clip;
		public bool isPlaying { get; private set; }

		public bool Play() {
			isPlaying = clip != null;
			return isPlaying;
		}

		/// <summary>The state of the named clip (made on first use).</summary>
		public AnimationState this[string name] {
			get {
				AnimationState s;
				if (!states.TryGetValue(name, out s)) {
					s = new AnimationState { name = name };
					states[name] = s;
				}
				return s;
			}
		}
	}

	public class AnimationClip : Object {
		public float length;
	}

	public class AnimationState {
		public string name;
		public float time;
	}
}
