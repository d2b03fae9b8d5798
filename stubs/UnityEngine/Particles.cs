// Stand-in for the engine's particle systems: they record that they played and draw nothing.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct MainModule
        {
            private ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float duration
            {
                get { return system.mainDuration; }
                set { system.mainDuration = value; }
            }
        }

        private float mainDuration = 1f;

        /// <summary>Host side: how many times it played while its object was active.</summary>
        public int PlayCount;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public void Play()
        {
            if (gameObject.activeInHierarchy)
            {
                PlayCount++;
            }
        }
    }
}
