// Stand-in for UnityEngine.ParticleSystem with its MainModule, EmissionModule, Particle and MinMaxGradient: holds
// the settings and the particles it is given; emits and simulates nothing.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private MinMaxGradient startColor;
        private float rateOverTime = 10f;
        private float rateOverTimeMultiplier = 1f;
        private Particle[] particles = new Particle[0];

        public MainModule main => new MainModule(this);

        public EmissionModule emission => new EmissionModule(this);

        public int particleCount => particles.Length;

        /// <summary>
        /// Does nothing here; Unity's Play starts emission and simulation.
        /// </summary>
        public void Play()
        {
        }

        public void Stop()
        {
        }

        public void Clear()
        {
            particles = new Particle[0];
        }

        public int GetParticles(Particle[] particles, int size)
        {
            int count = Mathf.Min(size, Mathf.Min(particles.Length, this.particles.Length));
            System.Array.Copy(this.particles, particles, count);
            return count;
        }

        public void SetParticles(Particle[] particles)
        {
            this.particles = (Particle[])particles.Clone();
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxGradient startColor
            {
                get
                {
                    return system.startColor;
                }
                set
                {
                    system.startColor = value;
                }
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float rateOverTime
            {
                get
                {
                    return system.rateOverTime;
                }
                set
                {
                    system.rateOverTime = value;
                }
            }

            public float rateOverTimeMultiplier
            {
                get
                {
                    return system.rateOverTimeMultiplier;
                }
                set
                {
                    system.rateOverTimeMultiplier = value;
                }
            }
        }

        public struct Particle
        {
            public Color color { get; set; }

            /// <summary>
            /// Returns the stored colour and ignores the system; Unity also applies the system's
            /// colour-over-lifetime settings.
            /// </summary>
            public Color GetCurrentColor(ParticleSystem system)
            {
                return color;
            }
        }

        public struct MinMaxGradient
        {
            /// <summary>
            /// Drops both colours, as does the Color conversion below; Unity's MinMaxGradient keeps
            /// them, so startColor read back here holds no colour.
            /// </summary>
            public MinMaxGradient(Color min, Color max)
            {
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient();
            }
        }
    }
}
