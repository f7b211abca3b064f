/*
 * Item data for a tower weapon: base stats, launch deviance, cooldown, drag threshold, merge
 * result, allowed targets and per-element configs. The Get methods pass a base stat and optional
 * upgrade levels to UpgradeFormulas, each stat tied to one ArcheType. Beast covers ammo mass and
 * start speed, Talon covers impact damage, Fervor covers cooldown and animation speed, and
 * Impervius covers HP.
 */
using System.Linq;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    [CreateAssetMenu]
    public class WeaponItemData : BaseItemData
    {
        public TowerTopArmStatus Type;

        public float HP;

        public float AmmoGravity;
        public float AmmoMass;
        public float AmmoImpactDamageMultiplier;
        public float AmmoLinearDrag;
        public float AmmoAngularDrag;

        [Header("Projectile start speed is relevant only for ballista & cannon. Also determines maximum velocity for catapult & trebuchet in new AI")]
        public float ProjectileStartSpeed;

        [Header("Angle deviance for catapult/treb/...")]
        [Tooltip("Degrees")]
        [Range(0f, 15f)]
        public float LaunchAngleDeviance;

        [Header("Power deviance for ballista/cannon/...")]
        [Tooltip("[0f..0.5f]. 0.1f = 10 percent")]
        [Range(0f, 0.5f)]
        public float LaunchPowerDeviance;

        public float CoolDownTime;

        public float MinDragDistance;

        public WeaponInventoryItem MergeProduct;

        public WeaponTarget[] AvailableTargets;

        public WeaponElementalConfig[] ElementalConfigs;

        /// <summary>
        /// Linear scan; a null array allows no target, and duplicate entries change nothing.
        /// </summary>
        public bool AvailableTarget(WeaponTarget weaponTarget)
        {
            if (AvailableTargets != null)
            {
                foreach (WeaponTarget target in AvailableTargets)
                {
                    if (target == weaponTarget)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public WeaponElementalConfig GetElementalConfigOrDefault(ElementType type)
        {
            // Returns null when no config matches the element, so callers must handle that case.
            return ElementalConfigs.FirstOrDefault(item => item.ElementType == type);
        }

        /// <summary>
        /// The upgrades argument is optional and passes unchanged to UpgradeFormulas, as in the
        /// getters below.
        /// </summary>
        public float GetAmmoMass(int[] upgrades = null)
        {
            return UpgradeFormulas.GetResult(ArcheType.Beast, AmmoMass, upgrades);
        }
            
        public float GetProjectileStartSpeed(int[] upgrades = null)
        {
            return UpgradeFormulas.GetResult(ArcheType.Beast, ProjectileStartSpeed, upgrades);
        }
            
        public float GetAmmoImpactDamageMultiplier(int[] upgrades = null)
        {
            return UpgradeFormulas.GetResult(ArcheType.Talon, AmmoImpactDamageMultiplier, upgrades);
        }
            
        public float GetCoolDownTime(int[] upgrades = null)
        {
            return UpgradeFormulas.GetResult(ArcheType.Fervor, CoolDownTime, upgrades);
        }

        public float GetHP(int[] upgrades = null)
        {
            return UpgradeFormulas.GetResult(ArcheType.Impervius, HP, upgrades);
        }

        public int GetPowerScore(int[] upgrades = null)
        {
            // The power score starts from the inherited PowerScoreCost, not from a weapon stat
            // field.
            return UpgradeFormulas.GetPowerScore(PowerScoreCost, upgrades);
        }

        public float GetAnimationSpeed(float speed, int[] upgrades = null)
        {
            // Unlike the other getters, the base speed comes from the caller, and Tier is passed
            // as well.
            return UpgradeFormulas.GetAnimationSpeed(ArcheType.Fervor, speed, Tier, upgrades);
        }
    }
}
