using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace SiegeCastles
{
    public class HumanPlayerAgent : PlayerAgentBase
    {
        public override void AssignCastle(Castle castle, Castle enemyCastle)
        {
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
            if (Castle.WeaponInputState != WeaponInputState.Ready) return;
            
            foreach (var interior in Castle.Interiors)
            {
                if (interior.InteriorIsActive)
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
        
        public void FireWeaponByTouchRelease()
        {
            if (Castle.CurrentWeapon != null)
            {
                switch (Castle.CurrentWeapon.WeaponType)
                {
                    case TowerTopArmStatus.Catapult:
                        break;
                    case TowerTopArmStatus.Ballista:
                        break;
                    case TowerTopArmStatus.Cannon:
                        break;
                    case TowerTopArmStatus.Trebutchet:
                        break;
                }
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
                Castle.WeaponInputState = WeaponInputState.Charging;
                
                foreach (var weapon in Castle.Weapons)
                {
                    if (weapon != null && weapon.Selected && weapon.CoolDown >= weapon.CoolDownTime)
                    {
                        BattleManagerBase.Instance.AimPosOrigin = BattleManagerBase.Instance.FireButtonTransform.position;
                    }
                }
           }
        }
        #endregion
    }

}
