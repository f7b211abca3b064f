/*
 * Plays pooled particle effects and sounds in response to configured events: 2D collisions and
 * triggers, indexed animation calls, and this object being enabled, disabled or destroyed. Each
 * event holds a list of actions. An action places a pooled particle at its origin transform and
 * fetches a pooled audio object, keeping its clip holder so Unload can release clips on destroy.
 * Awake gives every action that has no origin this object's transform. Collision events count
 * their firings and stop at a limit until Reset, which OnDisable calls, zeroes the counts and
 * rearms the enable event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityUtilities;
using Object = UnityEngine.Object;

namespace SiegeCastles
{
    public class ParticleAndSoundTool : MonoBehaviour
    {
        /// <summary>
        /// Shared by every instance. When false, collision, trigger, animation and lifecycle events
        /// are ignored, but Reset and Unload still run.
        /// </summary>
        public static bool IsActive = true;

        /// <summary>
        /// _gameIsShutting holds the result of the last focus or pause callback and suppresses the
        /// disable and destroy events while set. _onEnableTriggered stops the enable event from
        /// firing again until Reset clears it.
        /// </summary>
        private bool _gameIsShutting = false, _onEnableTriggered = false;

        /// <summary>
        /// Awake, Reset and Unload walk these arrays and the three single events without null
        /// checks, so each of them must be non-null.
        /// </summary>
        [SerializeField] private CollisionEvent[] _onCollisionEnter = null;
        [SerializeField] private AnimationEvent[] _animationEvent = null;
        [SerializeField] private OnDisableEvent _onDisable = null;
        [SerializeField] private OnEnableEvent _onEnable = null;
        [SerializeField] private OnDestroyEvent _onDestroy = null;

        /// <summary>
        /// Found on this object or a parent. When there is none, the minimum-velocity check is
        /// skipped.
        /// </summary>
        private Rigidbody2D _rB2D = null;

        private enum References
        {
            MonoBehaviour,
            Projectile,
            CastleRoomBase,
            TowerWeaponBase
        }

        #region Classes
        /// <summary>
        /// Base for all event kinds. TriggerActions runs each action in array order.
        /// </summary>
        private abstract class Event
        {
            [Tooltip("List actions to happen triggered by this event")]
            public Action[] Actions;

            /// <summary>
            /// Runtime counter. Only collision events increment it, and Reset zeroes it for them.
            /// </summary>
            [HideInInspector]
            public int TimesRepeated;

            public void TriggerActions()
            {
                foreach (var action in Actions)
                {
                    action.ExecuteActions();
                }
            }
        }

        /// <summary>
        /// Events tied to the lifecycle callbacks. The flags choose the game states in which they
        /// fire, and EnabledAlways overrides the rest.
        /// </summary>
        private abstract class FireOnceEvent : Event
        {
            public bool EnabledInKingdom;
            public bool EnabledInBattle;
            public bool EnabledInBuilding;
            public bool EnabledAlways;
        }

        /// <summary>
        /// Fires when its TriggerCollision flag matches the contact kind, it is below
        /// MaxRepeatTimes, and its tag matches or, with no tag set, its material matches. With
        /// neither a tag nor a material set, it never fires.
        /// </summary>
        [Serializable]
        private class CollisionEvent : Event
        {
            [Tooltip("Give tag here, if you want to trigger collison by tag. This method handles specific collider")]
            public string CollisionTag;

            [Tooltip("Give minimum velocity to trigger this event. Works only with classes with rigidbody 2D")]
            [Range(0, 100)]
            public float MinVelocity;

            [Tooltip("Set event to trigger on trigger collisions instead of collisions.")]
            public bool TriggerCollision;

            [Tooltip("Choose material, if you want to trigger collison by material")]
            public BlockMaterial CollisionMaterial = BlockMaterial.None;

            /// <summary>
            /// The default of 1 gives a single firing per enable cycle, and 0 or less means the
            /// event never fires, because the check is TimesRepeated &gt;= MaxRepeatTimes.
            /// </summary>
            [Tooltip("Set limit for times this event will trigger")]
            public int MaxRepeatTimes = 1;

        }

        /// <summary>
        /// Chosen by its position in _animationEvent through AnimationEventTrigger. It has no
        /// repeat limit.
        /// </summary>
        [Serializable]
        private class AnimationEvent : Event
        {
        }

        [Serializable]
        private class OnEnableEvent : FireOnceEvent
        {
        }

        [Serializable]
        private class OnDisableEvent : FireOnceEvent
        {
        }

        [Serializable]
        private class OnDestroyEvent : FireOnceEvent
        {
        }

        /// <summary>
        /// One effect step: an optional pooled particle and an optional pooled sound, both started
        /// by ExecuteActions.
        /// </summary>
        [Serializable]
        private class Action
        {
            [Tooltip("Transform in wich particles will occur. If left empty, by default will be gameobjects transform")]
            public Transform ParticleOriginTransform;

            public bool PlayParticleEffect;
            public ParticleType ParticleEffect;

            public bool PlaySound;
            public AudioType Sound;

            /// <summary>
            /// Set to the component of the last audio pool object fetched, so Unload can release
            /// its clips.
            /// </summary>
            [HideInInspector]
            public UnityUtilities.RandomAudioClip RandomAudio;

            public void ExecuteActions()
            {
                // With particles on, a missing origin logs a warning and returns, which also skips
                // the sound part of this action.
                if (PlayParticleEffect)
                {
                    if (ParticleOriginTransform == null || ParticleOriginTransform.gameObject == null)
                    {
                        Debug.LogWarning($"ParticleSoundTool Action - ParticleOriginTransform or gameObject is null");
                        return;
                    }

                    // The pool may return null, and then nothing is placed. Otherwise the particle
                    // copies both the position and the rotation of the origin.
                    var particle = GenericManager<ParticleManager>.Instance.GetParticlePoolObject(ParticleEffect);

                    if (particle != null)
                    {
                        particle.gameObject.transform.position = ParticleOriginTransform.gameObject.transform.position;
                        particle.gameObject.transform.rotation = ParticleOriginTransform.gameObject.transform.rotation;
                    }
                }

                if (PlaySound)
                {
                    // An undefined enum value only logs a warning, and the pool request below
                    // still runs with it.
                    if(!Enum.IsDefined(typeof(AudioType), Sound))
                    {
                        Debug.LogWarning($"ParticleSoundTool Action - Sound {(int)Sound} not found in AudioType enum! GO: {ParticleOriginTransform.gameObject}");
                    }

                    var clip = GenericManager<AudioManager>.Instance.GetAudioPoolObject(Sound);

                    if(clip != null)
                    {
                        this.RandomAudio = clip.component;
                    }
                }
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Fills every empty origin in all five event groups with this transform. As a result, the
        /// null check in ExecuteActions catches origins destroyed later rather than ones left
        /// unset.
        /// </summary>
        private void Awake()
        {
            _rB2D = GetComponentInParent<Rigidbody2D>();

            foreach (var collisionEvent in _onCollisionEnter)
            {
                foreach (var action in collisionEvent.Actions)
                {
                    if (action.ParticleOriginTransform == null)
                    {
                        action.ParticleOriginTransform = transform;
                    }
                }
            }

            foreach (var action in _onDisable.Actions)
            {
                if (action.ParticleOriginTransform == null)
                {
                    action.ParticleOriginTransform = transform;
                }
            }

            foreach (var action in _onEnable.Actions)
            {
                if (action.ParticleOriginTransform == null)
                {
                    action.ParticleOriginTransform = transform;
                }
            }

            foreach (var action in _onDestroy.Actions)
            {
                if (action.ParticleOriginTransform == null)
                {
                    action.ParticleOriginTransform = transform;
                }
            }

            foreach (var animationEvent in _animationEvent)
            {
                foreach (var action in animationEvent.Actions)
                {
                    if (action.ParticleOriginTransform == null)
                    {
                        action.ParticleOriginTransform = transform;
                    }
                }
            }
        }

        /// <summary>
        /// Indices outside 0..Length-1 are ignored. For example, with two animation events, index 2
        /// does nothing.
        /// </summary>
        public void AnimationEventTrigger(int eventIndex)
        {
            if (!IsActive)
            {
                return;
            }

            if(eventIndex >= 0 && eventIndex < _animationEvent.Length)
            {
                _animationEvent[eventIndex].TriggerActions();
            }
        }

        /// <summary>
        /// Also called by ParticleAndSoundGroup. For a contact, the tag is read from
        /// collision.collider's object and CastleRoomBase from collision.gameObject. For a trigger,
        /// both come from the other collider's object.
        /// </summary>
        public void OnCollisionEnter2D(Collision2D collision)
        {
            DetectCollision(false, collision.gameObject, collision.collider.gameObject);
        }

        public void OnTriggerEnter2D(Collider2D collision)
        {
            DetectCollision(true, collision.gameObject, collision.gameObject);
        }

        private void DetectCollision(bool isTrigger, GameObject targetGameObject, GameObject colliderGameObject)
        {
            if (!IsActive)
            {
                return;
            }

            // Looked up at most once per call, the first time a material event is reached, then
            // reused for the rest of the loop.
            CastleRoomBase castleComponent = null;
            bool castleRoomSet = false;

            foreach (var collisionEvent in _onCollisionEnter)
            {
                // Only physical contacts are speed-filtered, and only when a rigidbody was found.
                // For example, MinVelocity 5 at speed 3 skips this event.
                if (!isTrigger)
                {
                    if (_rB2D)
                    {
                        if (_rB2D.velocity.magnitude < collisionEvent.MinVelocity)
                            continue;
                    }
                }

                // Skips events already at their repeat limit and events whose contact kind differs
                // from this call's.
                if (collisionEvent.TimesRepeated >= collisionEvent.MaxRepeatTimes || collisionEvent.TriggerCollision != isTrigger)
                    continue;

                // A non-empty tag takes priority, and the material is then ignored even if it is
                // set.
                if (!string.IsNullOrEmpty(collisionEvent.CollisionTag))
                {
                    if (colliderGameObject.CompareTag(collisionEvent.CollisionTag))
                    {
                        collisionEvent.TriggerActions();
                        collisionEvent.TimesRepeated++;
                    }
                }
                else if (collisionEvent.CollisionMaterial != BlockMaterial.None)
                {
                    if (!castleRoomSet)
                    {
                        castleRoomSet = true;
                        castleComponent = targetGameObject.GetComponent<CastleRoomBase>();
                    }

                    // Fires only when the target has a CastleRoomBase whose room block material
                    // equals the event's.
                    if (castleComponent && castleComponent.RoomData.BlockMaterial == collisionEvent.CollisionMaterial &&
                        collisionEvent.CollisionMaterial != BlockMaterial.None)
                    {
                        collisionEvent.TriggerActions();
                        collisionEvent.TimesRepeated++;
                    }
                }
            }
        }

        /// <summary>
        /// Checks EnabledAlways first, then the current game state against its matching flag. The
        /// actions run at most once per call, and a state with no matching flag runs nothing.
        /// </summary>
        private void CheckSelectedScenesAndExecuteActions(FireOnceEvent theEvent)
        {
            if (!IsActive)
            {
                return;
            }

            if (theEvent.EnabledAlways)
            {
                theEvent.TriggerActions();
                return;
            }

            if (GenericManager<StateManager>.Instance.CurrentState == GameState.Battle && theEvent.EnabledInBattle)
            {
                theEvent.TriggerActions();
                return;
            }

            if (GenericManager<StateManager>.Instance.CurrentState == GameState.Kingdom && theEvent.EnabledInKingdom)
            {
                theEvent.TriggerActions();
                return;
            }

            if (GenericManager<StateManager>.Instance.CurrentState == GameState.Building && theEvent.EnabledInBuilding)
            {
                theEvent.TriggerActions();
                return;
            }
        }

        /// <summary>
        /// While focus is lost or the app is paused, OnDisable and OnDestroy skip their events.
        /// Each callback overwrites the flag, so the latest one wins.
        /// </summary>
        private void OnApplicationFocus(bool focus)
        {
            _gameIsShutting = !focus;
        }

        private void OnApplicationPause(bool pause)
        {
            _gameIsShutting = pause;
        }

        /// <summary>
        /// The guard is set before the state check, even when IsActive is false, so a suppressed
        /// enable is not retried until Reset clears it.
        /// </summary>
        private void OnEnable()
        {
            if (_onEnable != null && !_onEnableTriggered)
            {
                _onEnableTriggered = true;
                CheckSelectedScenesAndExecuteActions(_onEnable);
            }
        }

        /// <summary>
        /// Reset runs even when the disable event is suppressed, so collision counts and the enable
        /// guard restart after every disable.
        /// </summary>
        private void OnDisable()
        {
            if (!_gameIsShutting && _onDisable != null)
            {
                CheckSelectedScenesAndExecuteActions(_onDisable);
            }

            Reset();
        }

        /// <summary>
        /// Unload runs whatever the shutting flag says.
        /// </summary>
        private void OnDestroy()
        {
            if (!_gameIsShutting && _onDestroy != null)
            {
                CheckSelectedScenesAndExecuteActions(_onDestroy);
            }

            Unload();
        }

        /// <summary>
        /// Public, so callers can rearm collision events and the enable event without disabling the
        /// object.
        /// </summary>
        public void Reset()
        {
            _onEnableTriggered = false;
            foreach (var collisionEvent in _onCollisionEnter)
            {
                collisionEvent.TimesRepeated = 0;
            }
        }

        /// <summary>
        /// Releases the clips held by each action's last fetched audio object across all event
        /// groups. Actions whose RandomAudio is null are skipped.
        /// </summary>
        private void Unload()
        {
            foreach (var collisionEvent in _onCollisionEnter)
            {
                foreach (var action in collisionEvent.Actions)
                {
                    if (action.RandomAudio != null)
                    {
                        action.RandomAudio.UnloadClips();
                    }
                }
            }

            foreach (var action in _onDisable.Actions)
            {
                if (action.RandomAudio != null)
                {
                    action.RandomAudio.UnloadClips();
                }
            }

            foreach (var action in _onEnable.Actions)
            {
                if (action.RandomAudio != null)
                {
                    action.RandomAudio.UnloadClips();
                }
            }

            foreach (var action in _onDestroy.Actions)
            {
                if (action.RandomAudio != null)
                {
                    action.RandomAudio.UnloadClips();
                }
            }

            foreach (var animationEvent in _animationEvent)
            {
                foreach (var action in animationEvent.Actions)
                {
                    if (action.RandomAudio != null)
                    {
                        action.RandomAudio.UnloadClips();
                    }
                }
            }
        }
        #endregion
    }
}
