/*
 * Static workshop formulas for how upgrades scale a stat, a power score and an animation speed per
 * archetype. They also give the scrap price of each upgrade level and convert between scrap and
 * gems. The array overloads pick one archetype's count by using its enum value as the index, and
 * they return the base value when the array is null or too short.
 */
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    public class UpgradeFormulas : MonoBehaviour
    {
        public static float GetResult(ArcheType archeType, float baseStats, float upgradeCount)
        {
            switch(archeType)
            {
                // Each upgrade adds 10% for Beast and Talon, removes 5% for Fervor and adds 100%
                // for Impervius. Base 10 with 3 upgrades gives 13, 13, 8.5 and 40, and any other
                // archetype returns the base.
                case ArcheType.Beast: return baseStats * (1f + upgradeCount * 0.1f);
                case ArcheType.Talon: return baseStats * (1f + upgradeCount * 0.1f);
                case ArcheType.Fervor: return baseStats * (1f - upgradeCount * 0.05f);
                case ArcheType.Impervius: return baseStats * (1f + upgradeCount * 1f);
            }
            
            return baseStats;
        }

        public static float GetResult(ArcheType archeType, float baseStats, int[] upgrades)
        {
            if (upgrades != null)
            {
                int type = (int)archeType;
                if (upgrades.Length > type)
                {
                    return GetResult(archeType, baseStats, upgrades[type]);
                }
            }
            
            return baseStats;
        }

        public static int GetPowerScore(int powerScoreCost, int[] upgrades)
        {
            if (upgrades != null)
            {
                float baseStat = powerScoreCost;
                // Slots 1 to 4 each add 20% of the cost per level, and slot 0 is not counted: cost
                // 100 with [0,1,2] gives 100 + 20 + 40 = 160.
                float bonusStat1 = upgrades.Length > 1 ? upgrades[1] : 0;
                float bonusStat2 = upgrades.Length > 2 ? upgrades[2] : 0;
                float bonusStat3 = upgrades.Length > 3 ? upgrades[3] : 0;
                float bonusStat4 = upgrades.Length > 4 ? upgrades[4] : 0;
                
                return Mathf.RoundToInt(baseStat + bonusStat1 * baseStat * 0.2f + bonusStat2 * baseStat * 0.2f + bonusStat3 * baseStat * 0.2f + bonusStat4 * baseStat * 0.2f);
            }
            
            return powerScoreCost;
        }
        
        public static int GetScrapPrice(int baseUpgradeCost, int upgrade)
        {
            float baseCost = baseUpgradeCost;
            float upgradeValue = upgrade;
            // The price is the squared level times the base, plus 2^level times ((base /
            // 100)^level + 1), where base / 100 is integer division. Base 100 at level 2 gives 400
            // + 4 × 2 = 408.
            return Mathf.RoundToInt(baseCost * Mathf.Pow(upgradeValue, 2) + Mathf.Pow(2, upgradeValue) * (Mathf.Pow(baseUpgradeCost / 100, upgradeValue) + 1));
        }
        
        public static int GetTotalPrice(int baseUpgradeCost, int upgrade)
        {
            int value = 0;
            
            // Sums the price of every level from 1 up to the target, so level 0 costs nothing and
            // level 2 at base 100 costs 104 + 408 = 512.
            for (int u = 1; u <= upgrade; u++)
            {
                value += GetScrapPrice(baseUpgradeCost, u);
            }

            return value;
        }

        public static int GetTotalPrice(int baseUpgradeCost, int[] upgrades)
        {
            int value = 0;

            if (upgrades != null)
            {
                // Every slot, including slot 0, is priced as its own chain of levels.
                foreach(var upgrade in upgrades)
                {
                    value += GetTotalPrice(baseUpgradeCost, upgrade);
                }
            }
            
            return value;
        }

        public static int UpgradesToScrap(int baseUpgradeCost, int[] upgrades)
        {
            // Refunds 80% of the total spent, rounded, so 512 returns 410.
            return Mathf.RoundToInt(GetTotalPrice(baseUpgradeCost, upgrades) * 0.8f);
        }

        public static int ScrapToGems(int scrap)
        {
            // One gem per three scrap, rounded up, with a floor of one gem: 10 scrap gives 4 gems,
            // and 0 scrap still gives 1.
            int gems = Mathf.CeilToInt(scrap / 3f);
            
            if (gems <= 0)
            {
                return 1;
            }
                        
            return gems;
        }

        public static int GemsToScrap(int gems)
        {
            return gems * 3;
        }
        
        public static float GetAnimationSpeed(ArcheType archeType, float baseSpeed, int tier, int[] upgrades)
        {
            if (upgrades != null)
            {
                int type = (int)archeType;
                if (upgrades.Length > type)
                {
                    return GetAnimationSpeed(archeType, baseSpeed, tier, upgrades[type]);
                }
            }
            
            return baseSpeed;
        }
        
        public static float GetAnimationSpeed(ArcheType archeType, float baseSpeed, int tier, int upgrade)
        {
            switch(archeType)
            {
                case ArcheType.Beast: return baseSpeed;
                case ArcheType.Talon: return baseSpeed;
                // Only Fervor speeds up, by 0.25 per upgrade, so base 1 with 2 upgrades gives 1.5.
                case ArcheType.Fervor: return baseSpeed + ((float)upgrade/4); 
                case ArcheType.Impervius: return baseSpeed; 
            }
            
            return baseSpeed;
        }
    }
}
