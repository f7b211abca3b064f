/*
 * Shared base for agents that act for a castle. Subclasses bind their own and the enemy castle
 * through AssignCastle. The base switches weapons only during battle and forwards interior
 * abilities.
 */
namespace SiegeCastles
{
    using UnityEngine;

    public abstract class PlayerAgentBase : MonoBehaviour
    {
        [HideInInspector] public Castle Castle;
        /// <summary>
        /// Evaluates to (-1, -1).
        /// </summary>
        protected Vector2 _emptyDirection = new Vector2(0, 0) - new Vector2(1, 1);

        public abstract void AssignCastle(Castle castle, Castle enemyCastle);

        protected void SwitchWeapon()
        {
            // Outside the OnBattle state the call does nothing. Inside it, charged power and input
            // state are cleared before the next weapon is selected.
            if (BattleManagerBase.Instance.BattleState == BattleState.OnBattle)
            {
                Castle.WeaponPower = 0;
                Castle.WeaponInputState = WeaponInputState.Idle;
                Castle.SwitchNextWeapon();
            }
        }

        public void UseInteriorAbility(ActiveInteriorBase selectedInterior)
        {
            // With no interior selected, the call is ignored.
            if (selectedInterior == null) { return; }
            selectedInterior.UseAbility();
        }
    }
}
