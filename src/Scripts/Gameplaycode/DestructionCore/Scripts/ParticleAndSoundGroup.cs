/*
 * Forwards each 2D collision and trigger enter reported on this object to every
 * ParticleAndSoundTool in the list, in list order, so one collider can drive several tools'
 * effects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SiegeCastles
{
    public class ParticleAndSoundGroup : MonoBehaviour
    {
        /// <summary>
        /// Entries are called directly, so none may be null.
        /// </summary>
        [SerializeField] private List<ParticleAndSoundTool> _childParticleSoundTools;

        private void Awake()
        {
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            foreach (var particleSoundTool in _childParticleSoundTools)
            {
                particleSoundTool.OnCollisionEnter2D(collision);
            }
        }

        private void OnTriggerEnter2D(Collider2D collider)
        {
            foreach (var particleSoundTool in _childParticleSoundTools)
            {
                particleSoundTool.OnTriggerEnter2D(collider);
            }
        }
    }
}
