/*
 * Holds the shared setup for a battle unit. Awake caches the physics components and the battle
 * manager. Initialize then fills in the side, target throne room, attack direction, tier, data and
 * effect-modified stats, and tunes the Rigidbody2D from that data. Update only refreshes the
 * grounded flag with a short downward raycast. Initialize needs Awake to have run first, because
 * it writes to the cached Rigidbody2D and needs the manager to find a target.
 */
using UnityEngine;

namespace SiegeCastles
{
    [RequireComponent(typeof(Rigidbody2D))]
    [RequireComponent(typeof(CapsuleCollider2D))]
    public class BaseTrooper : MonoBehaviour
    {
        [HideInInspector]
        public float MovementSpeed;
        public float UnitHP;
        [HideInInspector]
        public int Tier;

        protected BattleManagerBase _manager;
        protected ThroneRoom _targetThroneRoom;

        [HideInInspector]
        public CastleID UnitSide;
        [HideInInspector]
        public Castle Castle;
        [HideInInspector]
        public AttackDirection AttackDir;

        [Tooltip("Fill this in editor, units animator reference here")]
        [SerializeField]
        protected Animator _animator;

        protected Rigidbody2D _rB2D;
        protected CapsuleCollider2D _collider;
        protected bool _grounded;

        [Tooltip("Give here grounds layer")]
        public LayerMask GroundLayer;

        [HideInInspector]
        public BaseTroopData TrooperData;
        public Garrison SpawnerGarrison;
        [HideInInspector]
        public RoomInterior InteriorType;

        public UnitState UnitState;

        protected bool _isSwapping;

        /// <summary>
        /// True only when a target exists and this unit is less than 4 world units from its center.
        /// Subclasses use it to stop marching.
        /// </summary>
        public bool IsFrontOfThroneRoom
        { get { return _targetThroneRoom != null && Vector2.Distance(transform.position, _targetThroneRoom.transform.position) < 4; } }
        public bool IsArcher { get { return InteriorType == RoomInterior.Archers; } }
        /// <summary>
        /// Turns the collider offset into a world point, so aiming uses the body center rather than
        /// the pivot.
        /// </summary>
        public Vector3 Offset { get { return transform.TransformPoint(_collider.offset); } }

        protected virtual void Awake()
        {
            _grounded = true;
            _manager = BattleManagerBase.Instance;
            _collider = GetComponent<CapsuleCollider2D>();
            _rB2D = GetComponent<Rigidbody2D>();
        }

        public virtual void Initialize(CastleID owner, Garrison spawnerGarrison, Castle castle, int tier, Effects localEffects, Effects globalEffects)
        {
            Castle = castle;
            // Must run before DecideAttackDirection, which leaves the direction unchanged while no
            // target throne room is set.
            SetOwnerAndTargetThroneroom(owner);
            DecideAttackDirection();
            Tier = tier;
            SpawnerGarrison = spawnerGarrison;
            InteriorType = SpawnerGarrison.InteriorType;
            TrooperData = ItemDataStore.Reference.TrooperData(InteriorType, Tier);
            
            // Speed and HP start from the tier data and are raised by the local and global
            // effects. Any inspector values for these fields are overwritten here.
            MovementSpeed = Effects.CalculatePositiveModifierResult(localEffects, globalEffects, EffectType.TroopMovementSpeed, TrooperData.MovementSpeed);
            UnitHP = Effects.CalculatePositiveModifierResult(localEffects, globalEffects, EffectType.TroopHealth, TrooperData.UnitHP);
            _rB2D.mass = TrooperData.UnitMass;
            _rB2D.gravityScale = TrooperData.UnitGravityScale;
            _rB2D.drag = TrooperData.UnitDrag;
            _rB2D.angularDrag = TrooperData.UnitAngularDrag;
        }

        protected virtual void Update()
        {
            IsGrounded();
        }
        /// <summary>
        /// Each side targets the other castle: CastleA aims at Castles[1] and CastleB at
        /// Castles[0]. Without a manager nothing is set, not even UnitSide, and any other CastleID
        /// keeps the previous target.
        /// </summary>
        public void SetOwnerAndTargetThroneroom(CastleID owner)
        {
            if (_manager != null)
            {
                UnitSide = owner;
                if (UnitSide == CastleID.CastleA)
                {
                    _targetThroneRoom = _manager.Castles[1].ThroneRoom;
                }
                else if (UnitSide == CastleID.CastleB)
                {
                    _targetThroneRoom = _manager.Castles[0].ThroneRoom;
                }
            }
        }
        /// <summary>
        /// Compares x positions only. When the unit stands exactly level with the throne room,
        /// AttackDir keeps its last value.
        /// </summary>
        protected void DecideAttackDirection()
        {
            if (_manager != null && _targetThroneRoom != null)
            {
                if (_targetThroneRoom.transform.position.x > transform.position.x)
                {
                    AttackDir = AttackDirection.LeftToRight;
                }
                else if (_targetThroneRoom.transform.position.x < transform.position.x)
                {
                    AttackDir = AttackDirection.RightToLeft;
                }
            }
        }

        void IsGrounded()
        {
            // Casts 0.5 units along the unit's own down axis, so a tilted body checks along its
            // tilt. Only hits on GroundLayer count.
            if (Physics2D.Raycast(transform.position, -transform.up, 0.5f, GroundLayer))
            {
                _grounded = true;
            }
            else
            {
                _grounded = false;
            }
        }
    }
}
