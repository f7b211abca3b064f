/*
 * Moves one background cloud sideways each physics step, driven by the cloud controller's
 * rigidbody velocity. The cloud wraps around a horizontal band of three screen widths, centred on
 * the controller's starting x. Its layer sets its size, sort order and speed: layer 3 moves at
 * full speed, layer 2 at half and layer 1 at a quarter.
 */
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    public class Cloud : MonoBehaviour
    {
        public CloudController CloudController;

        /// <summary>
        /// CloudController sets this right after Instantiate, before Start runs, so Start scales
        /// and sorts by the assigned layer.
        /// </summary>
        public int CloudLayer = 1;
        private float _screenHeight;
        private float _screenWidth;
        private float _originalX;
        private float _originalY;
        public SpriteList CloudSpriteList;

        private Rigidbody2D _cloudControllerRB2D;

        [Tooltip("Scales cloud speed to wind")] public float SpeedModifier;

        private void Start()
        {
            _cloudControllerRB2D = CloudController.GetComponent<Rigidbody2D>();
            _originalX = CloudController.transform.position.x;
            _originalY = CloudController.transform.position.y;

            // Size grows with the layer, so a layer 3 cloud is three times the prefab's scale.
            transform.localScale = new Vector3(transform.localScale.x * CloudLayer,
                transform.localScale.y * CloudLayer, 1f);
            SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
            // Layer 1 sorts at -39 and layer 3 at -37, so larger clouds draw in front of smaller
            // ones.
            spriteRenderer.sortingOrder = CloudLayer - 40;

            spriteRenderer.sprite = CloudSpriteList.GetRandom();

            // Half the view height of the orthographic camera; the half width follows from the
            // aspect ratio. A size of 10 with an aspect of 1.6 gives a half width of 16.
            _screenHeight = TransitionManager.Instance.MainCamera.orthographicSize;
            _screenWidth = _screenHeight * TransitionManager.Instance.MainCamera.aspect;
        }

        private void FixedUpdate()
        {
            // Layers other than 1 to 3 do not move, though they still wrap.
            switch (CloudLayer)
            {
                case 3:
                    // Velocity is applied per fixed step without deltaTime, along the cloud's
                    // local x axis.
                    transform.Translate(new Vector3(_cloudControllerRB2D.velocity.x * SpeedModifier, 0f, 0f));
                    break;
                case 2:
                    transform.Translate(new Vector3(_cloudControllerRB2D.velocity.x * SpeedModifier / 2, 0f, 0f));
                    break;
                case 1:
                    transform.Translate(new Vector3(_cloudControllerRB2D.velocity.x * SpeedModifier / 4, 0f, 0f));
                    break;
            }

            // With an original x of 0 and a half width of 16, the bounds are ±24; a cloud passing
            // one bound jumps to the other.
            if (transform.position.x < _originalX - _screenWidth * 1.5f)
            {
                transform.position = new Vector3(_originalX + _screenWidth * 1.5f, transform.position.y, 0f);
            }

            if (transform.position.x > _originalX + _screenWidth * 1.5f)
            {
                transform.position = new Vector3(_originalX - _screenWidth * 1.5f, transform.position.y, 0f);
            }
        }
    }
}
