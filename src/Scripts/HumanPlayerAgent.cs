/*
 * Turns touch and button input into actions for the player's castle. Weapon input follows a state
 * cycle. Update marks it Ready once the current weapon can fire, the shoot button moves Ready to
 * Charging, and releasing the touch fires and sets Launch. A press while Ready can instead trigger
 * the ability of a touched active interior. Input handlers are attached in OnEnable and removed in
 * OnDisable, so a disabled agent ignores input.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace SiegeCastles
{
    public class HumanPlayerAgent : PlayerAgentBase
    {
        public override void AssignCastle(Castle castle, Castle enemyCastle)
        {
            // The enemy castle is not used. Turning AutoCastle off leaves the castle to player
            // input.
            Castle = castle;
            castle.AutoCastle = false;
        }

        #region Player input
        protected void OnEnable()
        {
            InputManager.OnLeftMouseReleased += HandleLeftMouseButtonUp;
            InputManager.OnLeftMousePressed += HandleLeftMouseButtonDown;
        }
        
        protected void OnDisable()
        {
            InputManager.OnLeftMouseReleased -= HandleLeftMouseButtonUp;
            InputManager.OnLeftMousePressed -= HandleLeftMouseButtonDown;
        }
        
        protected void HandleLeftMouseButtonUp()
        {
            if (BattleManagerBase.Instance.BattleState == BattleState.OnBattle && Castle.WeaponInputState == WeaponInputState.Charging)
            {
                FireWeaponByTouchRelease();
            }
        }
        
        protected void HandleLeftMouseButtonDown()
        {
            // Interior taps count only while weapon input is Ready. Every active interior within
            // touch range uses its ability, so overlapping interiors can both trigger from one
            // press.
            if (Castle.WeaponInputState != WeaponInputState.Ready) return;
            
            foreach (var interior in Castle.Interiors)
            {
                if (interior.InteriorIsActive && interior is ActiveInteriorBase)
                {
                    if(((ActiveInteriorBase)interior).InteriorTouched())
                    {
                        UseInteriorAbility((ActiveInteriorBase)interior);
                    }
                }
            }
        }

        public void InputSwitchWeapon()
        {
            SwitchWeapon();
        }
        
        protected void Update()
        {
            if (Castle != null && Castle.WeaponInputState == WeaponInputState.Idle && Castle.CurrentWeapon != null && Castle.CurrentWeapon.ReadyToFire())
            {
                Castle.WeaponInputState = WeaponInputState.Ready;
            }
        }

        public void FireWeaponByTouchRelease()
        {
            if (Castle.CurrentWeapon != null)
            {
                // The drag from the fire button: a catapult's or trebuchet's arm throws at its own angle, as hard as the drag
                // is long, up to the 1.5 × projectile start speed the AI's throws reach (BetaWeaponModule); a ballista or
                // cannon shoots along the drag at its own start speed (LaunchPower).
                Vector2 drag = InputManager.DragDirection();
                // Power is the drag length as a fraction of the maximum drag, clamped to 0–1. A
                // drag of 3 with a maximum of 6 gives 0.5, and with a start speed of 10 a catapult
                // then throws at 0.5 × 10 × 1.5 = 7.5.
                float power = Mathf.Clamp01(drag.magnitude / UnityUtilities.GenericManager<InputManager>.Instance.InputValues.MaxDragDistance);
                switch (Castle.CurrentWeapon.WeaponType)
                {
                    case TowerTopArmStatus.Catapult:
                        power *= Castle.CurrentWeapon.WeaponItemData.GetProjectileStartSpeed(Castle.CurrentWeapon.TowerTop.RoomData.Upgrades) * 1.5f;
                        break;
                    case TowerTopArmStatus.Ballista:
                        Castle.CurrentWeapon.LaunchAngle.right = drag.normalized;
                        power = 1f;
                        break;
                    case TowerTopArmStatus.Cannon:
                        Castle.CurrentWeapon.LaunchAngle.right = drag.normalized;
                        power = 1f;
                        break;
                    case TowerTopArmStatus.Trebutchet:
                        power *= Castle.CurrentWeapon.WeaponItemData.GetProjectileStartSpeed(Castle.CurrentWeapon.TowerTop.RoomData.Upgrades) * 1.5f;
                        break;
                }
                // The state is set to Launch before Shoot runs, and the castle is told it launched
                // afterwards.
                Castle.WeaponInputState = WeaponInputState.Launch;
                Castle.CurrentWeapon.Shoot(power);
                Castle.Launched();
            }
        }


        public void InputShootButtonPressed()
        {
            if (Castle.WeaponInputState != WeaponInputState.Ready)
            {
                return;
            }
        
            if (BattleManagerBase.Instance.BattleState == BattleState.OnBattle && Castle.WeaponInputState == WeaponInputState.Ready)
            {
                // Charging is what lets the next touch release fire the weapon.
                Castle.WeaponInputState = WeaponInputState.Charging;
                
                foreach (var weapon in Castle.Weapons)
                {
                    if (weapon != null && weapon.Selected && weapon.CoolDown >= weapon.CoolDownTime)
                    {
                        // The aim origin moves to the fire button when any selected weapon has
                        // finished cooling down.
                        BattleManagerBase.Instance.AimPosOrigin = BattleManagerBase.Instance.FireButtonTransform.position;
                    }
                }
           }
        }
        #endregion
    }

}
