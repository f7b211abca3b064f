/*
 * Moves this object once, at Start, to the assigned target's position, and does not follow the
 * target afterwards.
 */
using UnityEngine;

namespace SiegeCastles {
    public class JumpToTransformPosition : MonoBehaviour {

        [SerializeField]
        private Transform _targetTransform;

        void Start() {
            this.transform.position = _targetTransform.position;
        }
    }
}
