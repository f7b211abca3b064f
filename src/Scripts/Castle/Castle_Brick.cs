/*
 * Tracks the hit points of one brick in a room. On Awake it takes its room and physics settings
 * from its parent, and Update hides it once its HP reaches zero. SetFreeFromParent turns a brick
 * into debris. A brick without children gets its own Rigidbody2D, and roof bricks lose their HP at
 * once. A brick with children instead releases their bodies and hides itself. After a brick is
 * freed, any projectile hit zeroes its HP.
 */
using UnityEngine;

namespace SiegeCastles
{
    public class CastleBrick : MonoBehaviour
    {
        public enum BrickType
        {
            Roof,

            WallBrick,

            BareRoof
        }

        public float BlockHP = 100f;

        [Tooltip("Define Bricks type. Roof typed Brick will be destroyed outright when set loose from parent")]
        public BrickType Type = BrickType.WallBrick;

        private Rigidbody2D _rB2D;
        /// <summary>
        /// Starts true and becomes false once the brick is freed; projectile hits only destroy
        /// bricks where it is false.
        /// </summary>
        private bool _setFreeFromParent = true;
        public CastleRoomBase _room;
        CastlePhysics _castlePhysics;
        private bool _destroyed;

        private void Awake()
        {
            // The parent must carry a CastleRoomBase, since its CastlePhysics is read straight
            // away.
            var room = transform.parent.gameObject.GetComponent<CastleRoomBase>();
            _room = room;
            _castlePhysics = room.CastlePhysics;
        }

        void Update()
        {
            // The flag makes this run once: the brick is hidden and any body added when it was
            // freed is removed.
            if (BlockHP <= 0 && !_destroyed)
            {
                _destroyed = true;
                gameObject.SetActive(false);

                if (_rB2D != null)
                {
                    Destroy(_rB2D);
                }
            }
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (_destroyed)
            {
                return;
            }
            
            if (collision.gameObject.GetComponent<Projectile>() != null && !_setFreeFromParent)
            {
                BlockHP = 0;
            }
        }

        public void SetFreeFromParent()
        {
            // Inactive or destroyed bricks are not freed a second time.
            if (!gameObject.activeSelf || _destroyed)
            {
                return;
            }

            gameObject.layer = LayerMask.NameToLayer("Debris");

            // A leaf brick is detached and given a new Rigidbody2D, using the castle's gravity and
            // the room's current velocity.
            if (transform.childCount == 0)
            {
                transform.SetParent(null);

                _rB2D = gameObject.AddComponent<Rigidbody2D>();
                _rB2D.gravityScale = _castlePhysics.Gravity;
                // Mass is the material mass divided by 20, e.g. a material mass of 100 gives 5.
                _rB2D.mass = ItemDataStore.Reference.RoomBlockData(_room.RoomData.BlockMaterial).MaterialMass / 20f;
                _rB2D.velocity = _room.RB2D.velocity;
                _setFreeFromParent = false;

                // Roof types drop to 0 HP, so the next Update hides them as soon as they come
                // loose.
                switch (Type)
                {
                    case BrickType.Roof:
                        BlockHP = 0;
                        break;
                    case BrickType.BareRoof:
                        BlockHP = 0;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // For Remainer Room. Free Brick attached to the Remainer Room.
                foreach (Transform child in GetComponentsInChildren<Transform>())
                {
                    // GetComponentsInChildren includes this brick's own transform, which is
                    // skipped here.
                    if (child != transform)
                    {
  
                        child.gameObject.layer = LayerMask.NameToLayer("Debris");
                       
                        BoxCollider2D collider = child.gameObject.GetComponent<BoxCollider2D>();

                        if (collider != null)
                        {
                            // A child with a collider is expected to already have a Rigidbody2D,
                            // which is only switched on here.
                            Rigidbody2D rb = child.gameObject.GetComponent<Rigidbody2D>();

                            collider.enabled = true;
                            rb.simulated = true;
                            rb.gravityScale = _castlePhysics.Gravity;
                            // Children use a divisor of 100, against 20 for a leaf brick, so a
                            // material mass of 100 gives them a mass of 1.
                            rb.mass = ItemDataStore.Reference.RoomBlockData(_room.RoomData.BlockMaterial).MaterialMass / 100f;
                            rb.velocity = _room.RB2D.velocity;
                        }
                    }
                    
                }

                // The children are detached before this brick is hidden, so they stay active as
                // debris.
                transform.DetachChildren();
                _destroyed = true;
                gameObject.SetActive(false);
            }
        }
    }

}
