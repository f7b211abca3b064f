/*
 * Sits on a child of a projectile and watches its viewport position each frame. When the parent
 * leaves the camera's vertical range, it asks the manager for a pointer, and when the parent
 * returns, it removes the pointer. Destroying it also removes the pointer.
 */
namespace SiegeCastles
{
    using UnityEngine;
    using UnityUtilities;

    public class ProjectilePointerTrigger : MonoBehaviour
    {
        private bool _isInvisible = false;

        private void BecameInvisible()
        {
            if (ProjectilePointerManager.Instance != null)
            {
                ProjectilePointerManager.Instance.InsertPointer(transform.parent.gameObject);
            }
        }

        private void BecameVisible()
        {
            if (ProjectilePointerManager.Instance != null)
            {
                ProjectilePointerManager.Instance.RemovePointer(transform.parent.gameObject);
            }
        }

        private void Update()
        {
            Camera _camera = GenericManager<TransitionManager>.Instance.MainCamera;
            Vector3 _screenPos = _camera.WorldToViewportPoint(transform.position);

            // Only the vertical viewport range is checked, so leaving through the sides does not
            // count as invisible.
            if (_screenPos.y > 0.0f && _screenPos.y < 1.0f)
            {
                // The flag makes each transition fire once rather than on every frame.
                if (_isInvisible == true)
                {
                    BecameVisible();
                    _isInvisible = false;
                }
            }
            else if (_isInvisible == false)
            {
                BecameInvisible();
                _isInvisible = true;
            }
        }

        private void OnDestroy()
        {
            if (ProjectilePointerManager.Instance != null)
            {
                // Stops a pointer from staying attached to a projectile that is being destroyed.
                ProjectilePointerManager.Instance.RemovePointer(transform.parent.gameObject);
            }
        }
    }
}
