// Stand-in for UnityEngine.ParticleSystem: keeps whether it plays and emits; nothing is drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool emissionEnabled = true;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        // Like Unity's module, a copy still drives the system it came from.
        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get { return system.emissionEnabled; }
                set { system.emissionEnabled = value; }
            }
        }
    }
}
