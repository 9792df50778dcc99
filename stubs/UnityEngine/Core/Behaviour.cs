// Stand-in for UnityEngine.Behaviour (Unity engine, not available here): a component that can be enabled and disabled (OnEnable/OnDisable for MonoBehaviours).
namespace UnityEngine {
	public class Behaviour : Component {
		internal bool _enabled = true;

		public bool enabled {
			get { return _enabled; }
			set {
				if (value == _enabled) return;
				_enabled = value;
				if (this is MonoBehaviour mb) Lifecycle.EnabledChanged(mb);
			}
		}

		public bool isActiveAndEnabled { get { return _enabled && gameObject != null && gameObject.activeInHierarchy; } }
	}
}
