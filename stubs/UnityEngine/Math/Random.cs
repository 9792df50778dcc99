// Stand-in for UnityEngine.Random (Unity engine, not available here): a deterministic xorshift128 generator
// whose state can be read and restored.
using System;

namespace UnityEngine
{
	public static class Random
	{
		[Serializable]
		public struct State
		{
			internal uint s0, s1, s2, s3;
		}

		/// <summary>
		/// The state is seeded with 0 when the class loads, so every run gives the same sequence
		/// until InitState is called, whereas Unity seeds its generator differently at startup.
		/// </summary>
		static State s = Seeded(0);

		static State Seeded(int seed)
		{
			State st = new State();
			st.s0 = (uint)seed;
			st.s1 = st.s0 * 1812433253u + 1u;
			st.s2 = st.s1 * 1812433253u + 1u;
			st.s3 = st.s2 * 1812433253u + 1u;
			return st;
		}

		public static void InitState(int seed) { s = Seeded(seed); }

		public static State state { get => s; set => s = value; }

		static uint Next()
		{
			uint t = s.s0 ^ (s.s0 << 11);
			s.s0 = s.s1;
			s.s1 = s.s2;
			s.s2 = s.s3;
			s.s3 = s.s3 ^ (s.s3 >> 19) ^ t ^ (t >> 8);
			return s.s3;
		}

		// 0..1 inclusive.
		public static float value => (Next() & 0x7FFFFFu) / 8388607f;

		// min..max inclusive.
		public static float Range(float min, float max) => min + (max - min) * value;

		// min..max-1 (min when max <= min).
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			return (int)(min + (long)(Next() % (ulong)((long)max - min)));
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f);
				float angle = Range(0f, 2f * Mathf.PI);
				float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
				return new Vector3(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle), z);
			}
		}

		// Uniformly distributed rotation (Shoemake's method).
		public static Quaternion rotationUniform
		{
			get
			{
				double u1 = value, u2 = value * 2.0 * Math.PI, u3 = value * 2.0 * Math.PI;
				double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
				return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
			}
		}
	}
}
