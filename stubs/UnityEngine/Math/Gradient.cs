// Stand-in for UnityEngine.Gradient (Unity engine, not available here): colour keys and alpha keys, each blended
// linearly (white and opaque by default).
using System;

namespace UnityEngine
{
	[Serializable]
	public class Gradient
	{
		GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		// Copies in and out; kept sorted by time.
		public GradientColorKey[] colorKeys
		{
			get => (GradientColorKey[])m_ColorKeys.Clone();
			set { m_ColorKeys = (GradientColorKey[])value.Clone(); Array.Sort(m_ColorKeys, (a, b) => a.time.CompareTo(b.time)); }
		}

		public GradientAlphaKey[] alphaKeys
		{
			get => (GradientAlphaKey[])m_AlphaKeys.Clone();
			set { m_AlphaKeys = (GradientAlphaKey[])value.Clone(); Array.Sort(m_AlphaKeys, (a, b) => a.time.CompareTo(b.time)); }
		}

		public Color Evaluate(float time)
		{
			Color c = Color.white;
			int n = m_ColorKeys.Length;
			if (n > 0)
			{
				int i = 0;
				while (i < n && m_ColorKeys[i].time < time) i++;
				if (i == 0) c = m_ColorKeys[0].color;
				else if (i == n) c = m_ColorKeys[n - 1].color;
				else
				{
					GradientColorKey k0 = m_ColorKeys[i - 1], k1 = m_ColorKeys[i];
					c = Color.Lerp(k0.color, k1.color, Mathf.InverseLerp(k0.time, k1.time, time));
				}
			}
			float alpha = 1f;
			int m = m_AlphaKeys.Length;
			if (m > 0)
			{
				int i = 0;
				while (i < m && m_AlphaKeys[i].time < time) i++;
				if (i == 0) alpha = m_AlphaKeys[0].alpha;
				else if (i == m) alpha = m_AlphaKeys[m - 1].alpha;
				else
				{
					GradientAlphaKey k0 = m_AlphaKeys[i - 1], k1 = m_AlphaKeys[i];
					alpha = Mathf.Lerp(k0.alpha, k1.alpha, Mathf.InverseLerp(k0.time, k1.time, time));
				}
			}
			c.a = alpha;
			return c;
		}
	}
}
