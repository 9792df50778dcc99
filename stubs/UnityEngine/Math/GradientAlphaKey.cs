// Stand-in for UnityEngine.GradientAlphaKey (Unity engine, not available here): an alpha at a time 0..1.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}
}
