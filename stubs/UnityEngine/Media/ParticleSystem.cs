// Stand-in for UnityEngine.ParticleSystem (Unity engine, not available here): counts and holds emitted particles (at the emitter's position, no motion, gone after startLifetime's upper value); modules write back to the system.
using System.Collections.Generic;

namespace UnityEngine {
	public class ParticleSystem : Component {
		readonly List<Particle> particles = new List<Particle>();

		int _maxParticles = 1000;
		MinMaxCurve _startLifetime = 5, _startSize = 1, _startSpeed = 5;
		bool emissionEnabled = true;
		MinMaxCurve _rateOverTime = 10;
		Burst[] bursts = new Burst[0];
		bool shapeEnabled = true;
		Vector3 shapeScale = Vector3.one;

		public bool isPlaying { get; private set; }
		/// <summary>Every particle ever emitted (also those dropped at the maximum).</summary>
		public int emittedCount { get; private set; }

		public MainModule main { get { return new MainModule(this); } }
		public EmissionModule emission { get { return new EmissionModule(this); } }
		public ShapeModule shape { get { return new ShapeModule(this); } }

		/// <summary>
		/// This only sets the flag: unlike Unity, where a playing system emits at rateOverTime and
		/// by its bursts, nothing here emits over time, and particles come only from Emit.
		/// </summary>
		public void Play() { isPlaying = true; }

		public void Stop() { isPlaying = false; }

		public void Emit(int count) {
			Expire();
			for (int i = 0; i < count; i++) {
				emittedCount++;
				if (particles.Count >= _maxParticles) continue;
				particles.Add(new Particle { position = transform.position, born = Time.time, life = _startLifetime.constantMax });
			}
		}

		void Expire() {
			float now = Time.time;
			particles.RemoveAll(p => now - p.born > p.life);
		}

		public int GetParticles(Particle[] dest) {
			Expire();
			int n = System.Math.Min(dest.Length, particles.Count);
			for (int i = 0; i < n; i++) dest[i] = particles[i];
			return n;
		}

		public void SetParticles(Particle[] source, int size) {
			particles.Clear();
			for (int i = 0; i < size && i < source.Length && i < _maxParticles; i++) particles.Add(source[i]);
		}

		public struct Particle {
			public Vector3 position;
			internal float born, life;
		}

		public struct Burst {
		}

		public struct MinMaxCurve {
			public float constantMin, constantMax;

			public MinMaxCurve(float constant) { constantMin = constantMax = constant; }
			public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }

			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }

			/// <summary>The value at time t: the constant, or the upper of two constants.</summary>
			public float Evaluate(float time) { return constantMax; }
		}

		public struct MainModule {
			readonly ParticleSystem ps;
			internal MainModule(ParticleSystem ps) { this.ps = ps; }

			/// <summary>
			/// This is read-only here, so the limit stays at 1000, whereas Unity's MainModule lets
			/// maxParticles be set; rateOverTime and shape scale below are likewise read-only,
			/// unlike Unity.
			/// </summary>
			public int maxParticles { get { return ps._maxParticles; } }
			public MinMaxCurve startLifetime { get { return ps._startLifetime; } set { ps._startLifetime = value; } }
			public MinMaxCurve startSize { get { return ps._startSize; } set { ps._startSize = value; } }
			public MinMaxCurve startSpeed { get { return ps._startSpeed; } set { ps._startSpeed = value; } }
		}

		public struct EmissionModule {
			readonly ParticleSystem ps;
			internal EmissionModule(ParticleSystem ps) { this.ps = ps; }

			public bool enabled { get { return ps.emissionEnabled; } set { ps.emissionEnabled = value; } }
			public MinMaxCurve rateOverTime { get { return ps._rateOverTime; } }

			public void SetBursts(Burst[] bursts) { ps.bursts = (Burst[])bursts.Clone(); }
		}

		public struct ShapeModule {
			readonly ParticleSystem ps;
			internal ShapeModule(ParticleSystem ps) { this.ps = ps; }

			public bool enabled { get { return ps.shapeEnabled; } set { ps.shapeEnabled = value; } }
			public Vector3 scale { get { return ps.shapeScale; } }
		}
	}
}
