/*
 * Throne room interior with no effects of its own; Garrison spawns new troopers at its SpawnPoint.
 */
using UnityEngine;

namespace SiegeCastles
{
    public class ThroneRoom : InteriorBase
    {
        [Header("Throne Room")]
        public Transform SpawnPoint;

        public override void Initialize(CastleRoom room)
        {
            base.Initialize(room);
            
            CheckEffects();
        }

        public override void CheckEffects()
        {
        }
    }
}
