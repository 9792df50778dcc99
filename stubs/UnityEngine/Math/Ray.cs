// Stand-in for UnityEngine.Ray (Unity engine, not available here): an origin and a normalised direction.

namespace UnityEngine
{
	public struct Ray
	{
		Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; m_Direction = direction.normalized; }

		public Vector3 origin { get; set; }
		public Vector3 direction { get => m_Direction; }

		public override string ToString() => "Origin: " + origin + ", Dir: " + m_Direction;
	}
}
