/*
 * Destroys its GameObject when any object carrying a Projectile component collides with it.
 */
using UnityEngine;

namespace SiegeCastles
{
    public class WallBrick : MonoBehaviour
    {
        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (collision.gameObject.GetComponent<Projectile>() != null)
            {
                Destroy(gameObject);
            }
        }
    }
}
