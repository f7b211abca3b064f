// Stands in for UnityEngine.ParticleSystem: no particles; nothing the game reads changes when it plays or stops.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public void Play() { }

        public void Stop() { }
    }
}
