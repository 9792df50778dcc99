// Stand-in for UnityEngine.Light (Unity engine, not available here): holds light settings; lights nothing.
namespace UnityEngine {
	public class Light : Behaviour {
		public float intensity = 1;
	}
}
