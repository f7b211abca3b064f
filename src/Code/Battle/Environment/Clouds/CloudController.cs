/*
 * Drives the shared wind drift for background clouds. A rigidbody is pushed by the battle's wind
 * power until its horizontal speed reaches the wind's magnitude, and every Cloud reads that
 * velocity. CreateClouds spawns nine clouds around the controller: four on layer 1, three on layer
 * 2 and two on layer 3. Each one is given a reference back to this controller and the sprite list
 * to pick from.
 */
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    public class CloudController : MonoBehaviour
    {
        public Rigidbody2D RB2D;

        [SerializeField] private PrefabList _prefabList;

        private float _screenHeight;
        private float _screenWidth;
        private float _cloudLowestYPos;
        private float _cloudHighestYPos;

        private void Awake()
        {
            // Falls back to the rigidbody on this object when none is assigned in the inspector.
            if (RB2D == null)
            {
                RB2D = GetComponent<Rigidbody2D>();
            }
        }

        public void CreateClouds(SpriteList cloudSprites)
        {
            // Camera extents are read when CreateClouds is called, so the main camera must already
            // exist.
            _screenHeight = TransitionManager.Instance.MainCamera.orthographicSize;
            _screenWidth = _screenHeight * TransitionManager.Instance.MainCamera.aspect;

            _cloudLowestYPos = transform.position.y;
            // An orthographic size of 9 puts the highest offset at 6.
            _cloudHighestYPos = _screenHeight - _screenHeight / 3;

            for (int i = 0; i < 4; i++)
            {
                // The y offset is drawn from the lowest to the highest value, and the lowest is
                // already the controller's y, so that y is counted twice. With a controller y of 2
                // and a size of 9, clouds spawn between y 4 and 8.
                Cloud cloudSmall = Instantiate(
                    _prefabList.GetFromAllPrefabs(AllPrefabs.Cloud),
                    new Vector3(transform.position.x + Random.Range(-_screenWidth, _screenWidth),
                        transform.position.y + Random.Range(_cloudLowestYPos, _cloudHighestYPos), 0f),
                    Quaternion.identity).GetComponent<Cloud>();

                // Assigned before the cloud's Start runs, so Start sees the layer, controller and
                // sprite list.
                cloudSmall.CloudLayer = 1;
                cloudSmall.CloudController = this;
                cloudSmall.CloudSpriteList = cloudSprites;
            }

            for (int i = 0; i < 3; i++)
            {
                Cloud cloudMedium = Instantiate(
                    _prefabList.GetFromAllPrefabs(AllPrefabs.Cloud),
                    new Vector3(transform.position.x + Random.Range(-_screenWidth, _screenWidth),
                        transform.position.y + Random.Range(_cloudLowestYPos, _cloudHighestYPos), 0f),
                    Quaternion.identity).GetComponent<Cloud>();

                cloudMedium.CloudLayer = 2;
                cloudMedium.CloudController = this;
                cloudMedium.CloudSpriteList = cloudSprites;
            }

            for (int i = 0; i < 2; i++)
            {
                Cloud cloudLarge = Instantiate(
                    _prefabList.GetFromAllPrefabs(AllPrefabs.Cloud),
                    new Vector3(transform.position.x + Random.Range(-_screenWidth, _screenWidth),
                        transform.position.y + Random.Range(_cloudLowestYPos, _cloudHighestYPos), 0f),
                    Quaternion.identity).GetComponent<Cloud>();

                cloudLarge.CloudLayer = 3;
                cloudLarge.CloudController = this;
                cloudLarge.CloudSpriteList = cloudSprites;
            }
        }

        private void FixedUpdate()
        {
            // Only magnitudes are compared. A wind of 3 pushes a rigidbody moving at 1 but not one
            // moving at 3.5, and a velocity of -4 against a wind of 3 gets no push.
            if (Mathf.Abs(RB2D.velocity.x) < Mathf.Abs(BattleManagerBase.Instance.WindPower))
            {
                RB2D.AddForce(new Vector2(BattleManagerBase.Instance.WindPower, 0f));
            }
        }
    }
}
