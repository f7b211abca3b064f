/*
 * Abstract base for a weapon on a castle tower top, covering its health, cooldown, elemental bonus
 * and projectile launch. Awake caches the animation event handler, the parent TowerWeaponRoot and
 * the animator's base speed. Start then reads type and tier from the tower top's room data, looks
 * up the weapon data, applies effects, and fills health and cooldown. Update ticks the cooldown
 * and its radial bar, and calls Destroy once health reaches zero. A shot goes through Shoot, which
 * resets the cooldown; the subclass's animation then calls LaunchProjectile, which registers the
 * loaded ammo as flying, applies an impulse and clears the ammo references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityUtilities;

namespace SiegeCastles
{
    public abstract class TowerWeaponBase : MonoBehaviour
    {
        public float LaunchPower;
        public float CoolDownTime;

        public Transform LaunchAngle;
        [HideInInspector] public int Tier;

        /// <summary>
        /// Counts up from 0 after a shot to CoolDownTime; ReadyToFire requires it to have reached
        /// CoolDownTime.
        /// </summary>
        public float CoolDown;

        public GameObject BulletCreationPoint;
        public Transform ProjectileLaunchPoint;
        public PrefabList PrefabList;
        public Animator Animator;

        public WeaponItemData WeaponItemData { get; protected set; }
        public ElementItemData Elemental { get; private set; }

        private TowerWeaponRoot _towerWeaponRoot;
        private TowerTop _towerTop;
        private Effects _localEffects;
        private Effects _globalEffects;
        private RoomData _roomBelow;
        
        private float _y, _x;
        /// <summary>
        /// Current health, set to _healthMax at the end of Start and reduced by DealDamage.
        /// </summary>
        [SerializeField] private float _health;

        private float _healthMax;
        /// <summary>
        /// When above zero, CheckEffects uses it as the maximum health instead of the weapon data's
        /// HP.
        /// </summary>
        [HideInInspector] public float HealthOverride;

        public bool IsAlive => _alive;

        protected bool _alive = true;

        /// <summary>
        /// Ammo resting on the weapon; ClearLoadedAmmo nulls it and both physics references after
        /// each launch.
        /// </summary>
        public GameObject LoadedAmmo;
        public Rigidbody2D LoadedAmmoRB2D;
        public Collider2D LoadedAmmoCollider2D;
        [HideInInspector] public TowerTopArmStatus WeaponType;

        public GameObject SelectedIndicator => _towerWeaponRoot.SelectedIndicator;

        public bool Selected;
        [HideInInspector] public Castle Castle;
        protected WeaponAnimationEventHandlerBase _animationEventHandler;
        public TowerTop TowerTop => _towerTop;
        
        public List<SpriteRenderer> ElementalEffectOutlineSprites;
        private ElementType _activeOutlineElement = ElementType.Physical;
        /// <summary>
        /// Looping outline-thickness tween; null means none is running.
        /// </summary>
        private Sequence _outlineTweenSequence;

        [Header("Target point used by opponent AI")]
        public GameObject CenterTargetPoint;

        /// <summary>
        /// Set by SetOriginalPosition; ReadyToFire measures how far the weapon has moved from it.
        /// </summary>
        private Vector3 _originalPosition;
        /// <summary>
        /// Animator speed captured in Awake; Shoot scales this base value by upgrades.
        /// </summary>
        private float _animationSpeed;
        protected virtual void Awake()
        {
            _animationEventHandler = GetComponentInChildren<WeaponAnimationEventHandlerBase>();
            _towerWeaponRoot = GetComponentInParent<TowerWeaponRoot>();
            _animationSpeed = Animator.speed;
        }

        protected virtual void Start()
        {
            _towerTop = GetComponentInParent<TowerTop>();
            _roomBelow = _towerTop.RoomBelow;
            Castle = _towerTop.Castle;
            WeaponType = _towerTop.RoomData.ArmStatus;
            Tier = _towerTop.RoomData.WeaponTier;
            
            // Type and tier must be read first because they select the weapon data that
            // UpdateElemental, CheckEffects and Update depend on.
            WeaponItemData = ItemDataStore.Reference.WeaponData(WeaponType, Tier);
            
            LoadedAmmo.GetComponent<Projectile>().Castle = Castle;
            
            UpdateElemental();
            // The cooldown bar is shown only on castle A's armed towers, and only once the game is
            // in BeginBattle or Battle.
            if (Castle.ID == CastleID.CastleA && _towerTop.RoomData.ArmStatus != TowerTopArmStatus.None)
                if (GenericManager<StateManager>.Instance.CurrentState == GameState.BeginBattle || GenericManager<StateManager>.Instance.CurrentState == GameState.Battle)
                    _towerWeaponRoot.CoolDownBar.SetActive(true);

            // CheckEffects computes _healthMax and CoolDownTime, so the two assignments below
            // start the weapon ready to fire and at full health.
            CheckEffects();
            CoolDown = CoolDownTime;
            _health = _healthMax;
        }

        protected void OnDisable()
        {
            _towerWeaponRoot.PowerVector.SetActive(false);
            _towerWeaponRoot.CoolDownBar.SetActive(false);
            _towerWeaponRoot.SelectedIndicator.SetActive(false);
        }

        /// <summary>
        /// Runs once: Update calls it only while _alive is true, and it clears that flag.
        /// </summary>
        private void Destroy()
        {
            _towerTop.LoseWeapon();
            _alive = false;
            Castle.RemoveWeaponInBattle(this);
        }

        protected virtual void Update()
        {
            if (GameStateExtensions.InBattle(GenericManager<StateManager>.Instance.CurrentState))
                if (WeaponItemData != null)
                    if (_alive)
                    {
                        // Debug health bar above the weapon: a red 5-unit line with a green part
                        // scaled by health over upgraded max HP, so 30 of 120 HP draws 1.25 units
                        // of green.
                        float healthFraction = Mathf.Clamp01(_health / WeaponItemData.GetHP(TowerTop.RoomData.Upgrades));
                        Vector3 basePosition = transform.position + new Vector3(-2.5f, 2.5f, 0f);
                        Debug.DrawLine(basePosition, basePosition + new Vector3(5f, 0f, 0f), Color.red);
                        Debug.DrawLine(basePosition, basePosition + new Vector3(5f, 0f, 0f) * healthFraction, Color.green);
                    }

            if (_alive && _health <= 0) Destroy();

            if (GenericManager<StateManager>.Instance.CurrentState == GameState.Battle && _health > 0)
            {
                // The bar shows only for castle A while charging and hides once CoolDown reaches
                // CoolDownTime.
                if (Castle.ID == CastleID.CastleA && CoolDown < CoolDownTime)
                {
                    _towerWeaponRoot.CoolDownBar.SetActive(true);
                }
                else
                {
                    _towerWeaponRoot.CoolDownBar.SetActive(false);
                }

                // Clamped so that a long frame never leaves CoolDown above CoolDownTime.
                if (CoolDown < CoolDownTime)
                {
                    CoolDown += Time.deltaTime;
                }
                else
                {
                    CoolDown = CoolDownTime;
                }

                if (_towerWeaponRoot.CoolDownBar.activeSelf)
                {
                    // The arc shrinks as the cooldown fills: CoolDownTime 4 with CoolDown 1 gives
                    // 360 × 0.75 = 270.
                    var value = 360f * (1f - Mathf.Clamp01(CoolDown / CoolDownTime));
                    _towerWeaponRoot.CoolDownRadialFill.material.SetFloat("_Arc2", value);
                }
            }
        }

        /// <summary>
        /// Takes the elemental bonus from the room below when that room is an element room that is
        /// not destroyed, and clears it otherwise. Outside battle, a looping outline pulse shows a
        /// non-physical element; in other cases the default material is restored. Finally the
        /// loaded ammo is refreshed so it carries the new element.
        /// </summary>
        public void UpdateElemental(bool forceUpdate = false)
        {
            if (WeaponItemData == null)
                return;
            
            bool validRoomDataBelow = _roomBelow is not null && _roomBelow.IsElement;

            var notDestroyed = _roomBelow is not null && _roomBelow.Room != null && _roomBelow.Room.Destroyed == false;

            if (validRoomDataBelow && notDestroyed)
            {
                var elementItem = (ElementItemData)ItemDataStore.Reference.InteriorData(_roomBelow.RoomInterior, _roomBelow.InteriorTier);
                Elemental = elementItem;
            }
            else
            {
                Elemental = null;
            }
            
            ElementalModifier mod = Elemental.GetModifier();
            mod.AssignElementalConfig(WeaponItemData.GetElementalConfigOrDefault(mod.Type));
            WeaponElementalConfig weaponElementalConfig = mod.WeaponElementalConfig;
            
            bool isAliveInMenu = GameStateExtensions.InBattle(GenericManager<StateManager>.Instance.CurrentState) == false;
            bool hasElementType = Elemental != null && weaponElementalConfig != null && weaponElementalConfig.ElementType != ElementType.Physical;
            
            // handle sprite elemental gfx
            if (isAliveInMenu && hasElementType)
            {
                // A changed element kills the running tween so that a new one is built below with
                // the new colour.
                if (_activeOutlineElement != weaponElementalConfig.ElementType)
                {
                    _activeOutlineElement = weaponElementalConfig.ElementType;
                    KillOutlineAnimation();
                }
                
                if (_outlineTweenSequence == null)
                {
                    _outlineTweenSequence = DOTween.Sequence();
                    foreach (var spriteRenderer in ElementalEffectOutlineSprites)
                    {
                        spriteRenderer.material = ItemDataStore.Reference.SpriteOutlineInnerMaterial;
                        spriteRenderer.material.SetColor("_OutlineColor", Elemental.ElementalSpriteOutlineColor);
                        spriteRenderer.material.SetFloat("_Thickness", 0f);
                        // Each sprite's outline grows from 0 to the element's thickness over 1 s;
                        // the joined sequence then ping-pongs without end.
                        _outlineTweenSequence.Join(spriteRenderer.material.DOFloat(Elemental.ElementalSpriteOutlineThickness, "_Thickness", 1f));
                    }

                    _outlineTweenSequence.SetLoops(-1, LoopType.Yoyo);
                    _outlineTweenSequence.Play();
                }
            }
            else
            {
                KillOutlineAnimation();
                foreach (var spriteRenderer in ElementalEffectOutlineSprites)
                {
                    spriteRenderer.material = ItemDataStore.Reference.SpriteDefaultMaterial;
                }
            }

            RefreshLoadedAmmo();
        }

        private void KillOutlineAnimation()
        {
            if (_outlineTweenSequence != null)
            {
                // Killed without completing, then nulled so that the next UpdateElemental builds a
                // fresh sequence.
                _outlineTweenSequence.Kill(false);
                _outlineTweenSequence = null;
            }
        }

        /// <summary>
        /// Does nothing when no ammo is loaded; otherwise pushes the castle, weapon data, both
        /// effect sets and the element into the projectile.
        /// </summary>
        public void RefreshLoadedAmmo()
        {
            if (LoadedAmmo != null)
            {
                var ammo = LoadedAmmo.GetComponent<Projectile>();
                ammo.Castle = Castle;
                ammo.RefreshData(WeaponItemData, _localEffects, _globalEffects, Elemental);
            }
        }

        public void DealDamage(float amount)
        {
            _health -= amount;
        }

        public virtual void Shoot(float power)
        {
            Animator.speed = WeaponItemData.GetAnimationSpeed(_animationSpeed, TowerTop.RoomData.Upgrades);
            // Resetting CoolDown to 0 makes ReadyToFire false until Update counts it back up.
            CoolDown = 0f;
        }
        public abstract Projectile LaunchProjectile(float launchForce, Vector2 direction);

        /// <summary>
        /// Pushes the cooldown back by amount, floored at 0: CoolDown 3 stunned by 5 becomes 0, so
        /// one stun delays the next shot by at most a full CoolDownTime.
        /// </summary>
        public void Stun(float amount)
        {
            CoolDown -= amount;

            if (CoolDown < 0f) CoolDown = 0f;
        }

        /// <summary>
        /// Expects LoadedAmmoRB2D to be set already, as the trebuchet animation handler does before
        /// calling. The impulse is direction × launchForce × LaunchPower × the castle's and
        /// weapon's x scales, so a negative x scale on either reverses it. The projectile joins the
        /// given flying list before the ammo references are cleared.
        /// </summary>
        protected virtual Projectile LaunchProjectile(float launchForce, Vector2 direction, List<Projectile> castleFlyingProjectiles)
        {
            Projectile proj = LoadedAmmo.GetComponent<Projectile>();
            proj.ActiveInFlight = true;
            proj.CastleFlyingProjectiles = castleFlyingProjectiles;
            proj.Castle = Castle;
            proj.CastleFlyingProjectiles.Add(proj);
            proj.RefreshData(WeaponItemData, _localEffects, _globalEffects, Elemental);
            
            LoadedAmmoRB2D.AddForce(direction * launchForce * LaunchPower * Castle.transform.localScale.x * transform.localScale.x, ForceMode2D.Impulse);
            proj.TrailBasic.gameObject.SetActive(true);
            proj.StartTimers();

            ClearLoadedAmmo();
            
            return proj;
        }

        public virtual void ClearLoadedAmmo()
        {
            LoadedAmmo = null;
            LoadedAmmoCollider2D = null;
            LoadedAmmoRB2D = null;
            _animationEventHandler.LaunchForce = 0f;
        }

        /// <summary>
        /// For trebuchets and catapults, a room above blocks firing unless it is missing, empty or
        /// NoClip, or the weapon has moved more than 3 units from _originalPosition; every type
        /// also needs a full cooldown.
        /// </summary>
        public bool ReadyToFire()
        {
            if (WeaponType is TowerTopArmStatus.Trebutchet or TowerTopArmStatus.Catapult)
            {
                bool launcher = Vector3.Distance(transform.position, _originalPosition) > 3;
                
                // check if aiming anim is over
                RoomData roomAbove = Castle.GetRoomData(_towerTop.RoomData.Y + 1, _towerTop.RoomData.X);
                return ((roomAbove == null || roomAbove.RoomBlockType == RoomBlockType.Empty || roomAbove.RoomInterior == RoomInterior.NoClip) || launcher) && CoolDown >= CoolDownTime;
            }

            return CoolDown >= CoolDownTime;
        }
        
        public void SetOriginalPosition()
        {
            _originalPosition = transform.position;
        }

        public virtual void CheckEffects()
        {
            _localEffects = _towerTop.LocalEffects;
            _globalEffects = Castle.GlobalEffects;
            
            // Cooldown is cut by the summed local and global modifiers: base 10 with 0.1 and 0.2
            // gives 10 × 0.7 = 7.
            CoolDownTime = CalculateNegativeModifierResult(EffectType.WeaponCooldown, WeaponItemData.GetCoolDownTime(TowerTop.RoomData.Upgrades));

            // override health, used for debug purposes
            if (HealthOverride > 0)
            {
                // The override replaces only the maximum; current health is left as it is here.
                _healthMax = HealthOverride;
                return;
            }

            // Health keeps its fraction when the maximum changes: 50 of 100 becomes 75 under a new
            // maximum of 150.
            float healthFraction = Mathf.Clamp01(_health / _healthMax);
            _healthMax = CalculatePositiveModifierResult(EffectType.WeaponHealth, WeaponItemData.GetHP(TowerTop.RoomData.Upgrades));
            _health = _healthMax * healthFraction;
        }

        protected float CalculatePositiveModifierResult(EffectType effectType, float initialValue)
        {
            return Effects.CalculatePositiveModifierResult(_towerTop.LocalEffects, Castle.GlobalEffects, effectType, initialValue);
        }

        protected float CalculateNegativeModifierResult(EffectType effectType, float initialValue)
        {
            // Subtracts both modifiers from 1 and scales the base value by the rest; modifiers
            // summing to 1 or more give zero or a negative result.
            return initialValue * (1 - _towerTop.LocalEffects.GetEffect(effectType).Modifier - Castle.GlobalEffects.GetEffect(effectType).Modifier);
        }
    }
}
