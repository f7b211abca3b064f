/*
 * Grants an amount of one resource type as a reward. It also prices that reward in hard currency
 * when it is offered from a chest, and shows it with the item store's name key and sprite for the
 * type.
 */
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    [CreateAssetMenu(menuName = "Reward/ResourceReward")]
    public class ResourceReward : RewardItemBase
    {
        public const string Source = nameof(ResourceReward);

        public ResourceType ResourceType;
        public int Amount;

        /// <summary>
        /// Only experience is converted, through ResourceManager.ExperienceGainedFromTavern;
        /// AddRewardToInventory grants Amount exactly as stored.
        /// </summary>
        public override int GetRewardAmount()
        {
            if (ResourceType == ResourceType.Experience)
            {
                return GenericManager<ResourceManager>.Instance.ExperienceGainedFromTavern(Amount);
            }

            return Amount;
        }

        public override void AddRewardToInventory()
        {
            // The class name is passed as both source arguments.
            GenericManager<ResourceManager>.Instance.GiveResource(ResourceType, Amount, Source, Source, false);
        }

        public override int GetChestHardCurrencyPrice()
        {
            // Gold costs 10, gems log an error and return 99999, and every other resource type
            // costs 20.
            switch (ResourceType)
            {
                case ResourceType.Gold:
                    return 10;

                case ResourceType.Gems:
                    Debug.LogError("GetChestHardCurrencyPrice for hard currency, baka nano?");
                    return 99999;

                default:
                    return 20;
            }
        }

        public override LocalizationKey GetNameKey()
        {
            return ItemDataStore.Reference.GetResourceNameKeyOrDefault(ResourceType);
        }

        public override Sprite GetSprite()
        {
            return ItemDataStore.Reference.GetResourceSpriteOrDefault(ResourceType);
        }
    }
}
