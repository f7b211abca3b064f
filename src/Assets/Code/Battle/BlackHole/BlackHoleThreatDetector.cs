/*
 * When a collider carrying a Rigidbody2D enters this trigger, a random spawn point is chosen and
 * the black hole is activated there. Points are sampled in a box whose x range is scaled by the
 * castle's horizontal scale, which Update caches once. A point is rejected while it lies within a
 * fixed distance of any room of the opposing castle. After 15 rejected tries, the point falls back
 * to the box's near x edge.
 */
using UnityEngine;
using Random = UnityEngine.Random;

namespace SiegeCastles
{
    public class BlackHoleThreatDetector : MonoBehaviour
    {
        [SerializeField] private BlackHole blackhole;
        /// <summary>
        /// Horizontal scale of the black hole's castle, with 0 meaning not yet read. A negative
        /// value makes every sampled x negative.
        /// </summary>
        private float _castleScale;

        private void Update()
        {
            // Only 0 counts as unread, so a castle whose x scale really is 0 would be read again
            // every frame.
            if (_castleScale != 0) return;
            _castleScale = blackhole.Castle.transform.localScale.x;
        }

        private void OnTriggerEnter2D(Collider2D projectile)
        {
            // Only bodies with a Rigidbody2D count. The weapon animation handlers add that
            // component to loaded ammo only at launch, so ammo still sitting in a tower does not
            // trigger this.
            if (projectile.GetComponent<Rigidbody2D>() != null)
            {
                Vector2 spawnPosition = SampleSuitableRandomSpawnPosition();
                blackhole.ActivateBlackHole(spawnPosition);
            }
        }

        private Vector2 SampleSuitableRandomSpawnPosition()
        {
            const float minSpawnX = 5;
            const float maxSpawnX = 50;
            const float minSpawnY = 5;
            const float maxSpawnY = 50;
            const float distance = 15;
            
            // The rooms tested for distance belong to the opposing castle, not to the black hole's
            // own castle.
            CastleID opponentCastle = blackhole.Castle.ID == CastleID.CastleA ? CastleID.CastleB : CastleID.CastleA;
            Castle castle = BattleManagerBase.Instance.Castles[(int)opponentCastle];

            Vector2 safeSpawnLocation;

            int maxSampleAttempts = 15;

            do
            {
                // Only x is scaled. With a scale of -1 and a random value of 20, x is -20, while y
                // stays between 5 and 50.
                safeSpawnLocation = new Vector2(_castleScale * Random.Range(minSpawnX, maxSpawnX),
                    Random.Range(minSpawnY, maxSpawnY));

                bool suitablePosition =
                    true;

                foreach (CastleRoomBase room in castle.Rooms)
                {
                    if (Vector2.Distance(room.transform.position, safeSpawnLocation) < distance)
                    {
                        suitablePosition = false;
                        break;
                    }
                }

                if (suitablePosition)
                {
                    break;
                }
                
                // The counter drops only after a rejected point, because success breaks out first.
                // Fifteen rejections in a row leave it at exactly 0.
                maxSampleAttempts--;
            } while (maxSampleAttempts > 0);


            if (maxSampleAttempts <= 0)
            {
                // The fallback ignores room distances and uses minSpawnX scaled by the castle
                // scale, with a new random y.
                safeSpawnLocation = new Vector2(_castleScale * minSpawnX,
                    Random.Range(minSpawnY, maxSpawnY));
            }

            return safeSpawnLocation;
        }
    }
}
