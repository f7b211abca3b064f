using UnityEngine;

namespace UnityUtilities
{
    /// <summary>
    /// A pooled particle effect: when its object is activated (handed out by a <c>ParticlePool</c>) it plays
    /// its particle systems, and after <c>_lifetime</c> seconds it deactivates itself, which returns it to the
    /// pool. A looping effect (a projectile trail) plays until <see cref="StopLooping"/>, then lets its
    /// particles fade for <c>_lifetime</c> seconds before returning.
    /// </summary>
    public class PoolableParticleSystem : MonoBehaviour
    {
        public ParticleSystem[] PS;

        [SerializeField] private bool _looping;
        [SerializeField] private float _lifetime = 2f;

        private float _remainingTime;
        private bool _counting;

        private void Awake()
        {
            if (PS == null || PS.Length == 0)
            {
                PS = GetComponentsInChildren<ParticleSystem>(true);
            }
        }

        private void OnEnable()
        {
            foreach (ParticleSystem ps in PS)
            {
                if (ps != null)
                {
                    ps.Play();
                }
            }

            _remainingTime = _lifetime;
            _counting = !_looping;
        }

        private void Update()
        {
            if (!_counting)
            {
                return;
            }

            _remainingTime -= Time.deltaTime;
            if (_remainingTime <= 0f)
            {
                _counting = false;
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Stops emitting new particles; the effect returns to its pool once the remaining ones have faded.
        /// </summary>
        public void StopLooping()
        {
            foreach (ParticleSystem ps in PS)
            {
                if (ps != null)
                {
                    ps.Stop();
                }
            }

            _remainingTime = _lifetime;
            _counting = true;
        }
    }
}
