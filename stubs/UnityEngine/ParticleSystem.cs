// Stand-in for Unity's UnityEngine.ParticleSystem: holds its settings and a play state; no particles are simulated.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool playing;
		bool paused;
		float playStarted;
		internal int maxParticlesValue = 1000;
		internal bool loopValue = true;
		internal float durationValue = 5f;
		internal MinMaxCurve startLifetimeValue = new MinMaxCurve(5f);
		internal MinMaxCurve startSizeValue = new MinMaxCurve(1f);
		internal MinMaxCurve startDelayValue = new MinMaxCurve(0f);
		internal ParticleSystemSimulationSpace simulationSpaceValue;
		internal bool emissionEnabled = true;
		internal MinMaxCurve rateOverTimeValue = new MinMaxCurve(10f);

		public MainModule main
		{
			get { return new MainModule(this); }
		}

		public EmissionModule emission
		{
			get { return new EmissionModule(this); }
		}

		public bool isPlaying
		{
			get { return playing && !paused && (loopValue || Time.time - playStarted < durationValue + startLifetimeValue.constantMax); }
		}

		public bool isEmitting
		{
			get { return isPlaying && emissionEnabled; }
		}

		public int particleCount
		{
			// Always 0, since no particles exist here. Unity returns the number of live particles.
			get { return 0; }
		}

		/// <summary>
		/// Only stored here. Unity advances time while the system plays; this stub never does.
		/// </summary>
		public float time { get; set; }

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			playing = true;
			paused = false;
			playStarted = Time.time;
			ForChildren(withChildren, p => p.Play(false));
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			playing = false;
			paused = false;
			ForChildren(withChildren, p => p.Stop(false));
		}

		public void Clear()
		{
			Clear(true);
		}

		/// <summary>
		/// Empty here. Unity removes the live particles.
		/// </summary>
		public void Clear(bool withChildren)
		{
		}

		public int GetParticles(Particle[] particles)
		{
			// Returns 0 and fills nothing. Unity copies the live particles into the array and
			// returns their count.
			return 0;
		}

		public void SetParticles(Particle[] particles, int size)
		{
		}

		void ForChildren(bool withChildren, System.Action<ParticleSystem> action)
		{
			if (!withChildren || gameObject == null)
				return;
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
			{
				if (p != this)
					action(p);
			}
		}

		public struct MainModule
		{
			readonly ParticleSystem system;

			internal MainModule(ParticleSystem system)
			{
				this.system = system;
			}

			public int maxParticles
			{
				get { return system.maxParticlesValue; }
				set { system.maxParticlesValue = value; }
			}

			public bool loop
			{
				get { return system.loopValue; }
				set { system.loopValue = value; }
			}

			public float duration
			{
				get { return system.durationValue; }
				set { system.durationValue = value; }
			}

			public MinMaxCurve startLifetime
			{
				get { return system.startLifetimeValue; }
				set { system.startLifetimeValue = value; }
			}

			public MinMaxCurve startSize
			{
				get { return system.startSizeValue; }
				set { system.startSizeValue = value; }
			}

			public MinMaxCurve startDelay
			{
				get { return system.startDelayValue; }
				set { system.startDelayValue = value; }
			}

			public ParticleSystemSimulationSpace simulationSpace
			{
				get { return system.simulationSpaceValue; }
				set { system.simulationSpaceValue = value; }
			}
		}

		public struct EmissionModule
		{
			readonly ParticleSystem system;

			internal EmissionModule(ParticleSystem system)
			{
				this.system = system;
			}

			public bool enabled
			{
				get { return system.emissionEnabled; }
				set { system.emissionEnabled = value; }
			}

			public MinMaxCurve rateOverTime
			{
				get { return system.rateOverTimeValue; }
				set { system.rateOverTimeValue = value; }
			}
		}

		public struct MinMaxCurve
		{
			public MinMaxCurve(float constant)
			{
				this.constant = constant;
				constantMin = constant;
				constantMax = constant;
			}

			/// <summary>
			/// Separate from constantMax here, so setting one leaves the other unchanged. In Unity,
			/// constant reads and writes the same value as constantMax.
			/// </summary>
			public float constant { get; set; }

			public float constantMin { get; set; }

			public float constantMax { get; set; }

			public static implicit operator MinMaxCurve(float constant)
			{
				return new MinMaxCurve(constant);
			}
		}

		public struct Particle
		{
			public Vector3 position { get; set; }

			public Vector3 velocity { get; set; }

			public float remainingLifetime { get; set; }

			public float startLifetime { get; set; }

			public float startSize { get; set; }
		}

		/// <summary>
		/// Empty. Unlike Unity, it neither advances particles nor changes time.
		/// </summary>
		public void Simulate(float t, bool withChildren, bool restart)
		{
		}
	}
}
