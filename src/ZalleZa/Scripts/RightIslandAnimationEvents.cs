/*
 * Activates the assigned splash-effect object when IslandCollision is called.
 */
using UnityEngine;

namespace SiegeCastles
{
    public class RightIslandAnimationEvents : MonoBehaviour
    {
        [SerializeField] private GameObject _islandCollisionSplashEffect;
        
        public void IslandCollision()
        {
            _islandCollisionSplashEffect.SetActive(true);
        }
    }
}
