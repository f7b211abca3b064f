/*
 * Unlock condition that holds when the kingdom has a building of the configured type at or above
 * the configured tier. It scans KingdomManager's building list and stops at the first match; a
 * required tier of 2 is met by a tier 3 building, and an empty list fails.
 */
using UnityEngine;
using UnityUtilities;
#pragma warning disable 0108, 0109
namespace SiegeCastles
{
    [CreateAssetMenu]
    public class UnlockRequirementsBuilding : UnlockRequirementsBase
    {
        [SerializeField] private BuildingType _buildingTypeToTest;
        [SerializeField] private int _requiredTier;

        public override bool RequirementsMet()
        {
            return TestBuildingRequirements(_buildingTypeToTest, _requiredTier);
        }

        private bool TestBuildingRequirements(BuildingType buildingToTest, int tierToTest)
        {
            foreach (var building in 
                GenericManager<KingdomManager>.Instance.KingdomData.Buildings)
            {
                if (buildingToTest == building.BuildingType && building.Tier >= tierToTest)
                {
                    return true;  
                }
            }

            return false;
        }
    }
}
