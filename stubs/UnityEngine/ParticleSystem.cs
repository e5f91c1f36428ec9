// Stand-in for UnityEngine.ParticleSystem: keeps whether it plays and emits, and its start colour; nothing is drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool emissionEnabled = true;

        private MinMaxGradient startColor;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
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

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxGradient startColor
            {
                get { return system.startColor; }
                set { system.startColor = value; }
            }
        }

        /// <summary>
        /// Unity's MinMaxGradient exposes color, mode and gradients; this one keeps a single colour
        /// and offers no way to read it back.
        /// </summary>
        public struct MinMaxGradient
        {
            private readonly Color color;

            public MinMaxGradient(Color color)
            {
                this.color = color;
            }
        }
    }
}
