// Stand-in for LPWAsset.Displacement (Low Poly Water asset, not available here): a flat sea without waves.
using UnityEngine;

namespace LPWAsset
{
	public static class Displacement
	{
		/// <summary>The wave height at point: with no waves, the sampled point's own y.</summary>
		public static float Get(Vector3 point, Material mat, float time)
		{
			return point.y;
		}
	}
}
