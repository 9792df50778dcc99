// Stand-in for UnityEngine.Bounds (Unity engine, not available here): an axis-aligned box by centre and extents.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Bounds
	{
		public Vector3 center;
		public Vector3 extents;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", center, extents);
	}
}
