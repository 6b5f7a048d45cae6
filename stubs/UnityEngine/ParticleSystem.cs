// Stand-in for UnityEngine.ParticleSystem (Unity engine): settings held as data (no particles). Its
// modules are structs that read and write their system's settings, as in Unity.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool looping = true;
        private float rate = 10f;

        public bool loop
        {
            get => looping;
            set => looping = value;
        }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool loop
            {
                get => system.looping;
                set => system.looping = value;
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            // Particles per second (Unity's MinMaxCurve reduced to a constant).
            public float rateOverTime
            {
                get => system.rate;
                set => system.rate = value;
            }
        }
    }
}
