/*
 * Common base for castle grid pieces, covering physics setup, joints to neighbours, hit points and
 * destruction during battle. Awake gathers the Rigidbody2D and bricks and adds a disabled vertical
 * FixedJoint2D. Initialize then links the piece and its RoomData both ways and reads hit points
 * and mass from the material data, after which ConnectToRoomBelow can bind the vertical joint.
 * Update destroys the piece once RoomHP reaches zero, or after a short random delay once it tips
 * over. LateUpdate and collisions turn speed into damage.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    public class CastleRoomBase : MonoBehaviour
    {
        [Header("Castle Room Base - do not set in editor unless testing")]
        public Effects LocalEffects = null;
        [HideInInspector]
        public RoomData RoomData;
        [HideInInspector]
        public Castle Castle;
        [HideInInspector]
        public CastlePhysics CastlePhysics;
        /// <summary>
        /// Block type and material captured in Initialize. HasCriticalChange reports whether
        /// RoomData has since changed either one.
        /// </summary>
        [HideInInspector] public RoomBlockType OriginalRoomBlockType { get; private set; }
        [HideInInspector] public BlockMaterial OriginalBlockMaterial { get; private set; }
        public bool HasCriticalChange => RoomData.RoomBlockType != OriginalRoomBlockType || RoomData.BlockMaterial != OriginalBlockMaterial;
        public bool PhantomApplied = false;
        public float RoomHP;
        [HideInInspector] public float Damage;
        [HideInInspector] public Rigidbody2D RB2D;
        protected FixedJoint2D _verticalJoint;
        protected GameObject _roomBelow;
        /// <summary>
        /// Resolves through RoomData.Room, which Initialize sets to this piece.
        /// </summary>
        public InteriorBase Interior { get { return RoomData.Room != null ? RoomData.Room.GetComponent<CastleRoom>().CurrentInteriorBase : null; } }
        private CastleBrick[] _bricks;
        public bool Destroyed = false;
        private float _speed;
        private RoomBlockItemData _itemData;
        public RoomBlockItemData ItemData => _itemData;
        /// <summary>
        /// Upper bound, in seconds, of the random delay before a tipped-over piece is destroyed.
        /// </summary>
        private float _upsideDownDestroyDelayRange = 1f;
        /// <summary>
        /// Compared with the dot product of world up and the piece's up. An upright piece gives 1,
        /// while one lying on its side gives 0, which falls below this value and counts as upside
        /// down.
        /// </summary>
        private float _upsideDownDestroyThreshold = 0.087f;
        private Coroutine _upsideDownDestroyCoroutine;

        public virtual void Awake()
        {
            CastlePhysics = GenericManager<StateManager>.Instance.ConfigurationPreset.CastlePhysics;
            RB2D = GetComponent<Rigidbody2D>();
            RB2D.gravityScale = CastlePhysics.Gravity;
            _bricks = GetComponentsInChildren<CastleBrick>();
            _verticalJoint = gameObject.AddComponent<FixedJoint2D>();
            _verticalJoint.enabled = false;
        }

        /// <summary>
        /// Must run after Awake because it sets RB2D.mass. It stores this piece in roomData.Room so
        /// neighbours can reach it through the grid.
        /// </summary>
        public void Initialize(RoomData roomData)
        {
            RoomData = roomData;
            OriginalRoomBlockType = RoomData.RoomBlockType;
            OriginalBlockMaterial = RoomData.BlockMaterial;
            roomData.Room = this;
            _itemData = ItemDataStore.Reference.RoomBlockData(RoomData.BlockMaterial);
            RoomHP = _itemData.HitPoints;
            RB2D.mass = _itemData.MaterialMass;
        }

        /// <summary>
        /// Binds at most once while the joint is enabled. Ground-row pieces and pieces without a
        /// room block below stay unjoined. Only room blocks get summed vertical break limits, for
        /// example 400 below plus 100 here gives 500; other pieces keep the joint's default limits.
        /// </summary>
        public virtual void ConnectToRoomBelow()
        {
            if (_verticalJoint == null || _verticalJoint.enabled)
            {
                return;
            }

            if (RoomData.Y == 0)
            {
                return;
            }

            var roomBelow = Castle.GetRoomData(RoomData.Y - 1, RoomData.X);

            if (roomBelow == null || roomBelow.Room == null || roomBelow.RoomBlockType != RoomBlockType.RoomBlock)
            {
                return;
            }

            _roomBelow = roomBelow.Room.gameObject;
            _verticalJoint.enabled = true;
            _verticalJoint.connectedBody = roomBelow.Room.RB2D;            

            if (RoomData.RoomBlockType == RoomBlockType.RoomBlock)
            {
                var RoomBlockItemData = ItemDataStore.Reference.RoomBlockData(roomBelow.BlockMaterial);
                _verticalJoint.breakForce = RoomBlockItemData.VerticalJointBreakForce + ItemData.VerticalJointBreakForce;
                _verticalJoint.breakTorque = RoomBlockItemData.VerticalJointBreakTorque + ItemData.VerticalJointBreakTorque;
            }
        }

        public virtual void Start()
        {
        }

        public virtual void OnRemove()
        { 
        }

        #region Neighbor Finding

        protected virtual bool IsThereCastleRoomAtPosition(int Y, int X)
        {
            return IsThereRoomAtPosition(Y, X) && Castle.Y_XRoomGrid[Y, X].RoomBlockType == RoomBlockType.RoomBlock;
        }
        protected virtual bool IsThereTowerTopAtPosition(int Y, int X)
        {
            return IsThereRoomAtPosition(Y, X) && Castle.Y_XRoomGrid[Y, X].RoomBlockType == RoomBlockType.TowerTop;
        }
        protected virtual bool IsThereWeaponAtPosition(int Y, int X)
        {
            return IsThereTowerTopAtPosition(Y,X) && Castle.Y_XRoomGrid[Y, X].ArmStatus != TowerTopArmStatus.NotArmed;
        }
        /// <summary>
        /// A null or Empty cell counts as no room, and the other position checks build on this one.
        /// </summary>
        protected virtual bool IsThereRoomAtPosition(int Y, int X)
        {
            var roomTested = Castle.GetRoomData(Y, X);
            return roomTested != null && roomTested.RoomBlockType != RoomBlockType.Empty;
        }        

        #endregion       

        protected IEnumerator DelayDestroyRoomInBattle(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            DestroyRoomInBattle();
        }

        /// <summary>
        /// Frees the bricks, then cuts every joint tied to this piece: the left room's joint if it
        /// was joined right, the vertical joint of the piece above, and this piece's own joints. If
        /// this piece is elemental, an armed piece above gets UpdateElemental(false) on its weapon.
        /// Neighbour and interior handling reads RoomData before the grid cell is cleared. The
        /// piece then leaves Castle.Rooms, is deactivated and stops simulating before room effects
        /// are recounted.
        /// </summary>
        protected virtual void DestroyRoomInBattle()
        {
            foreach (var brick in _bricks)
            {
                brick.SetFreeFromParent();
            }

            Castle.UpdatePositionOfClosestRoomToEnemyCastle();

            if (RoomData.X > 0)
            {
                var roomLeft = Castle.GetRoomData(RoomData.Y, RoomData.X - 1);

                if (roomLeft != null && roomLeft.RoomBlockType == RoomBlockType.RoomBlock)
                {
                    var castleRoom = roomLeft.Room.GetComponent<CastleRoom>();
                    
                    if (castleRoom != null && castleRoom.RoomData.JoinedToRight && castleRoom.Joint != null)
                    {
                        castleRoom.Joint.connectedBody = null;
                        castleRoom.Joint.enabled = false;
                        
                    }
                }
            }

            var roomAbove = Castle.GetRoomData(RoomData.Y + 1, RoomData.X);
            if (roomAbove != null && roomAbove.Room != null)
            {
                var roomAboveCastleRoomBase = roomAbove.Room.GetComponent<CastleRoomBase>();
                
                if (roomAboveCastleRoomBase != null && roomAboveCastleRoomBase._verticalJoint != null)
                {
                    roomAboveCastleRoomBase._verticalJoint.connectedBody = null;
                    roomAboveCastleRoomBase._verticalJoint.enabled = false;
                }

                if (roomAbove.ArmStatus != TowerTopArmStatus.NotArmed)
                {
                    if (RoomData.IsElement)
                    {
                        var TT = (TowerTop)roomAboveCastleRoomBase;
                        if (TT.CurrentWeapon != null)
                        {
                            TT.CurrentWeapon.UpdateElemental(false);
                        }
                    }
                }
            }

            if (RoomData.RoomInterior != RoomInterior.Empty && RoomData.RoomBlockType == RoomBlockType.RoomBlock)
            {
                Interior.Destroyed = true;
                Castle.Interiors.Remove(Interior);
            }

            Castle.Y_XRoomGrid[RoomData.Y, RoomData.X].Clear();
            Castle.Rooms.Remove(this);
            gameObject.SetActive(false);

            if (RoomData.RoomBlockType == RoomBlockType.RoomBlock)
            {
                var castleRoom = (CastleRoom)this;
                var currentJoint = castleRoom.Joint;
                if (currentJoint != null)
                {
                    currentJoint.connectedBody = null;
                    currentJoint.enabled = false;
                }
            }

            if (_verticalJoint != null)
            {
                _verticalJoint.connectedBody = null;
                _verticalJoint.enabled = false;
            }

            RB2D.simulated = false;

            Castle.CountRoomEffects();
        }

        public virtual void CheckRoomSurroundings()
        {
        }

        public virtual void ShowInterior(bool showInterior)
        {
        }

        public virtual void ShowDecoration(bool value)
        {
        }

        /// <summary>
        /// In battle, draws a debug health bar: red across the full 5 units, with green scaled by
        /// the HP ratio. For example, 30 of 120 HP draws 1.25 units of green.
        /// </summary>
        protected virtual void Update()
        {
            if (GenericManager<StateManager>.Instance.CurrentState.InBattle() && ItemData != null && !Destroyed)
            {
                var hpCalc = Mathf.Clamp01(RoomHP / ItemData.HitPoints);
               
                Vector3 start = transform.position + new Vector3(-2.5f, -2.5f, 0f);
                Debug.DrawLine(start, start + new Vector3(5f, 0f, 0f), Color.red);
                Debug.DrawLine(start, start + new Vector3(5f, 0f, 0f) * hpCalc, Color.green);
            }            

            // Destroyed stops the destruction from running twice, and any pending upside-down
            // timer is stopped.
            if (RoomHP <= 0f && !Destroyed)
            {
                Destroyed = true;
                DestroyRoomInBattle();
                if (_upsideDownDestroyCoroutine != null)
                {
                    StopCoroutine(_upsideDownDestroyCoroutine);
                }
            }

            var roomIsUpsideDown = Vector3.Dot(Vector3.up, transform.up) < _upsideDownDestroyThreshold;
            
            // The coroutine handle is never reset, so a piece schedules at most one delayed
            // destruction, 0 to 1 seconds away.
            if (!Destroyed && _upsideDownDestroyCoroutine == null && roomIsUpsideDown)
            {
                var randomDelayTime = Random.Range(0f, _upsideDownDestroyDelayRange);
                _upsideDownDestroyCoroutine = StartCoroutine(DelayDestroyRoomInBattle(randomDelayTime));
            }
        }

        /// <summary>
        /// Damage is what this piece deals on impact, and it is only updated above speed 1. For
        /// example, speed 3, multiplier 2 and mass 4 give 3 × 2 × 4 × 10 = 240. _speed keeps this
        /// frame's speed for the next collision check.
        /// </summary>
        void LateUpdate()
        {
            if (RB2D.velocity.magnitude > 1f)
            {
                Damage = RB2D.velocity.magnitude * CastlePhysics.RoomFallDamageMultiplier * _itemData.MaterialMass * 10;
            }
            _speed = RB2D.velocity.magnitude;
        }

        /// <summary>
        /// The stored speed decides whether the hit counts. This piece loses speed × multiplier ×
        /// mass without the factor of 10, and a struck piece loses this piece's Damage: with the
        /// numbers above, 24 and 240.
        /// </summary>
        void OnCollisionEnter2D(Collision2D collision)
        {
            if (_speed > 1f)
            {
                RoomHP -= RB2D.velocity.magnitude * CastlePhysics.RoomFallDamageMultiplier * _itemData.MaterialMass;

                var target = collision.gameObject.GetComponent<CastleRoomBase>();
                if (target)
                {
                    target.RoomHP -= Damage;
                }
            }
        }
    }
}
