/*
 * Keeps an on-screen pointer lined up horizontally with a projectile's position while that
 * projectile exists.
 */
namespace SiegeCastles
{
    using UnityEngine;
    using UnityUtilities;

    public class ProjectilePointer : MonoBehaviour
    {
        [HideInInspector] public GameObject _Projectile;

        public void Initialize(GameObject projectile)
        {
            _Projectile = projectile;
            MoveToViewportPoint();
            gameObject.SetActive(true);
        }

        private void Update()
        {
            if (_Projectile != null)
            {
                MoveToViewportPoint();
            }
        }

        public void MoveToViewportPoint()
        {
            Camera _camera = GenericManager<TransitionManager>.Instance.MainCamera;

            Vector2 _canvasSize = ProjectilePointerManager.Instance._Canvas.sizeDelta;
            Vector3 _screenPos = _camera.WorldToViewportPoint(_Projectile.transform.position);

            // Converts viewport 0..1 into canvas coordinates centred on zero. On a canvas 1000
            // wide, a viewport x of 0.75 becomes 250.
            Vector2 _WorldObject_ScreenPosition = new Vector2(
            ((_screenPos.x) * _canvasSize.x) - (_canvasSize.x * 0.5f),
            ((_screenPos.y) * _canvasSize.y) - (_canvasSize.y * 0.5f));

            Vector3 _tempPos = transform.localPosition;
            // Only x follows the projectile. The pointer's y stays wherever it is placed.
            _tempPos.x = _WorldObject_ScreenPosition.x;
            transform.localPosition = _tempPos;
        }
    }
}
