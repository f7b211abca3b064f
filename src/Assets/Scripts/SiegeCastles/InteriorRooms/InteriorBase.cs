/*
 * Common base for room interiors. Awake records whether the global game state is battle or kingdom
 * and takes the shared prefab list. Initialize binds the interior to its CastleRoom, copies the
 * castle, interior type and tier from the room data, then starts character movement. The
 * subclasses shown call base.Awake and base.Initialize first, because they read Tier, Castle and
 * CastleRoom afterward. Character movement is a coroutine that wanders the character root between
 * inspector-set x positions; MoveCharacter starts it once and stops it on disable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityUtilities;
using Random = UnityEngine.Random;

namespace SiegeCastles
{
    public abstract class InteriorBase : MonoBehaviour
    {
        [Header("Interior Base")]
        public bool InteriorIsActive;

        [HideInInspector]
        public int Tier;

        /// <summary>
        /// Read by Garrison to block sending troops and to skip status updates.
        /// </summary>
        public bool Destroyed;

        [Tooltip("Interiors animator here")]
        public Animator Animator;

        [SerializeField]
        protected Transform _characterRootNode;

        [SerializeField]
        protected Animator _characterAnimator;

        [HideInInspector] 
        public CastleRoom CastleRoom;

        [HideInInspector]
        public RoomInterior InteriorType;

        //This is for placement in other interiors
        [HideInInspector]
        public Castle Castle;

        //since Interior and everything in it are set to active from the start, we need this to check in battle/kingdom states
        protected bool _inBattleState, _inKingdom;

        protected PrefabList _prefabList;

        #region CharacterMovement
        public float CharacterMovementSpeed;
        
        /// <summary>
        /// Local x positions the character can walk to. An empty list disables movement entirely.
        /// </summary>
        public List<float> CharacterRootNodeLocations;

        /// <summary>
        /// The handle lets MoveCharacter stop the coroutine and avoid starting it twice.
        /// </summary>
        private Coroutine _moveOverSpeed;

        /// <summary>
        /// Current and target both start at zero, so the coroutine's first pass picks a target.
        /// </summary>
        private Vector3 _characterCurrentposition;
        private Vector3 _characterTargetposition;

        #endregion

        public bool IsGarrison => (InteriorType is RoomInterior.Footmen) || (InteriorType is RoomInterior.Pikemen) ||
                                  (InteriorType is RoomInterior.Archers);

        public bool IsBlackHole => InteriorType is RoomInterior.BlackHole;

        public bool IsStarCaller => InteriorType is RoomInterior.StarCaller;

        protected virtual void Awake()
        {
            if (GenericManager<StateManager>.Instance.CurrentState.InBattle())
                _inBattleState = true;

            if (GenericManager<StateManager>.Instance.CurrentState.InKingdom())
                _inKingdom = true;
            
            InteriorIsActive = true;

            _prefabList = StateManager.PrefablistRef;
        }

        protected virtual void OnDisable()
        {
            // Clearing the handle lets a later MoveCharacter(true) start a fresh coroutine.
            MoveCharacter(false);
        }

        public virtual void Initialize(CastleRoom room)
        {
            CastleRoom = room;
            Castle = CastleRoom.Castle;

            InteriorType = CastleRoom.RoomData.RoomInterior;
            Tier = CastleRoom.RoomData.InteriorTier;

            MoveCharacter(true);
        }

        public abstract void CheckEffects();

        public virtual void ShowInterior(bool showInterior)
        {
        }

        public virtual void Stun(float amount)
        {
        }

        //Sets interiors into coroutines to optimize
        protected IEnumerator MoveOverSpeed()
        {
            while (gameObject.activeSelf)
            {
                // Movement pauses while the animator's base layer is in a Cast-tagged state.
                if (!_characterAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Cast"))
                {
                    // If our character currentposition is the same, we're finished moving to previous target, set a new x target
                    if (_characterCurrentposition.x == _characterTargetposition.x)
                    {
                        // The int overload excludes the maximum: with 3 locations it returns 0, 1
                        // or 2.
                        var targetValue = Random.Range(0, CharacterRootNodeLocations.Count);
                        _characterCurrentposition = _characterRootNode.transform.localPosition;

                        _characterTargetposition = _characterCurrentposition;
                        _characterTargetposition.x = CharacterRootNodeLocations[targetValue];

                        // if the current position is the same as the target, set to idle and wait for a second
                        if (_characterCurrentposition.x == _characterTargetposition.x)
                        {
                            _characterAnimator.SetBool("Idle", true);
                            _characterAnimator.SetBool("Walk", false);
                            yield return new WaitForSeconds(1f);
                        }
                        else
                        {
                            _characterAnimator.SetBool("Idle", false);
                            _characterAnimator.SetBool("Walk", true);

                            var scale = _characterRootNode.transform.localScale;

                            //Set forwards or backwards
                            if (Mathf.Sign(scale.x) != Mathf.Sign(_characterTargetposition.x) ||
                                _characterTargetposition.x == 0)
                            {
                                scale.x *= -1;
                                _characterRootNode.transform.localScale = scale;
                            }
                        }
                    }
                    else
                    {
                        // CharacterMovementSpeed is in local units per second.
                        var moveSpeed = CharacterMovementSpeed * Time.deltaTime;
                        _characterCurrentposition = Vector3.MoveTowards(_characterRootNode.transform.localPosition,
                            _characterTargetposition, moveSpeed);
                        _characterRootNode.transform.localPosition = _characterCurrentposition;
                    }
                }

                yield return null;
            }
        }

        protected float CalculatePositiveModifierResult(EffectType effectType, float initialValue)
        {
            return Effects.CalculatePositiveModifierResult(CastleRoom.LocalEffects, Castle.GlobalEffects, effectType, initialValue);
        }

        protected float CalculateNegativeModifierResult(EffectType effectType, float initialValue)
        {
            // Example: local 0.1 and global 0.2 give 0.7, so 10 becomes 7. Modifiers summing to 1
            // or more give zero or a negative result.
            var modifier = 1 - 
                           CastleRoom.LocalEffects.GetEffect(effectType).Modifier -
                           Castle.GlobalEffects.GetEffect(effectType).Modifier;

            return initialValue * modifier;
        }

        /// <summary>
        /// Sets CharacterMovement in coroutine, this was broken out of Interiors to simplify code
        /// </summary>
        public void MoveCharacter(bool value)
        {
            // With no root node or no locations, both starting and stopping are skipped.
            if (_characterRootNode == null || CharacterRootNodeLocations.Count == 0)
                return;
            
            if (value)
            {
                // Only one wander coroutine runs at a time.
                if (_moveOverSpeed == null)
                {
                    _moveOverSpeed = StartCoroutine(MoveOverSpeed());
                }
            }
            else
            {
                if (_moveOverSpeed != null)
                {
                    StopCoroutine(_moveOverSpeed);
                    _moveOverSpeed = null;
                }
            }
        }
    }
}
