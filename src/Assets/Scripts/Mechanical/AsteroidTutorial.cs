/*
 * A projectile that starts with an empty elemental modifier, an enabled collider and catapult
 * weapon data from the item store, shows no elemental display, and resets its damage to 100000 on
 * every late update.
 */
using UnityEngine;

namespace SiegeCastles
{
	public class AsteroidTutorial : Projectile
	{
		protected override void Start()
		{
			ElementalModifier = ElementalModifier.Empty;
			Collider.enabled = true;
			WeaponItemData = ItemDataStore.Reference.WeaponData(TowerTopArmStatus.Catapult, 1);
			
			base.Start();
		}

		protected override void UpdateElementalDisplay() { }

		protected override void LateUpdate()
		{
			Damage = 100000f;
		}

	}
}
