/*
 * Unity component that fetches its own BoxCollider2D in Awake and exposes it to other code.
 */
using UnityEngine;

namespace SiegeCastles
{
    public class BuildingArea : MonoBehaviour
    {
        public BoxCollider2D BoxCollider2D;

        private void Awake()
        {
            BoxCollider2D = GetComponent<BoxCollider2D>();
        }
    }
}
