/*
 * Abstract base for reward assets. Subclasses supply the name key, sprite, inventory grant and
 * chest price. The base turns these into a serializable RewardItemWrapper, a coarse
 * GenericRewardType bucket and a display-ready GenericRewardItem whose name is translated through
 * TranslationService. AcceptItem grants the reward and then logs it.
 */
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    [System.Serializable]
    public abstract class RewardItemBase : ScriptableObject
    {
        public ChestRewardType RewardType;
        public int Tier;

        public abstract LocalizationKey GetNameKey();
        public abstract Sprite GetSprite();
        public abstract void AddRewardToInventory();
        public abstract int GetChestHardCurrencyPrice();

        /// <summary>
        /// Default of one unit; subclasses override it when a reward grants more.
        /// </summary>
        public virtual int GetRewardAmount()
        {
            return 1;
        }

        public void AcceptItem()
        {
            // The grant runs before the log, so a grant that throws skips the log line.
            AddRewardToInventory();
            Debug.Log($"Selected reward item: {GetNameKey()}");
        }

        public RewardItemWrapper AsRewardItemWrapper()
        {
            // The wrapper starts unclaimed and copies type, tier and amount as values, so it holds
            // no reference to this asset.
            return new RewardItemWrapper
            {
                Claimed = false,
                RewardType = RewardType,
                Tier = Tier,
                Amount = GetRewardAmount()
            };
        }

        public GenericRewardType GetGenericRewardType()
        {
            // Starts at None, which is returned for any ChestRewardType not listed below.
            GenericRewardType result = GenericRewardType.None;
            switch (RewardType)
            {
                // The four room materials collapse into RoomBlock; for example, StoneRoom yields
                // RoomBlock.
                case ChestRewardType.WoodRoom:
                case ChestRewardType.StoneRoom:
                case ChestRewardType.CrystalRoom:
                case ChestRewardType.IronRoom:
                    result = GenericRewardType.RoomBlock;
                    break;
                case ChestRewardType.Ballista:
                case ChestRewardType.Cannon:
                case ChestRewardType.Catapult:
                case ChestRewardType.Trebuchet:
                    result = GenericRewardType.Weapon;
                    break;
                case ChestRewardType.ArcaneShield:
                case ChestRewardType.Footmen:
                case ChestRewardType.BlackHole:
                case ChestRewardType.PhantomLantern:
                case ChestRewardType.Pikemen:
                case ChestRewardType.Archers:
                case ChestRewardType.StarCaller:
                case ChestRewardType.ArcaneElement:
                case ChestRewardType.FireElement:
                case ChestRewardType.ElectricElement:
                    result = GenericRewardType.Interior;
                    break;
                case ChestRewardType.ResourceGold:
                    result = GenericRewardType.Gold;
                    break;
                case ChestRewardType.ResourceExperience:
                    result = GenericRewardType.Experience;
                    break;
                case ChestRewardType.ResourceSpiritPoints:
                    result = GenericRewardType.SpiritPoints;
                    break;
                case ChestRewardType.Decoration:
                    result = GenericRewardType.Decoration;
                    break;
                // Chest points map to the Chest bucket, not to a resource bucket like gold or
                // experience.
                case ChestRewardType.ResourceChestPoints:
                    result = GenericRewardType.Chest;
                    break;
            }

            return result;
        }

        public GenericRewardItem AsGenericRewardItem()
        {
            GenericRewardType giType = GetGenericRewardType();

            int amount = GetRewardAmount();
            // Always true here, so every item built by this method is flagged as a rare award.
            bool isRareItemAward = true;

            Sprite sprite = GetSprite();

            // Needs the TranslationService singleton; the key is translated each time this runs.
            string rewardName = GenericManager<TranslationService>.Instance.Get(GetNameKey());

            return new GenericRewardItem(giType, amount, isRareItemAward, sprite, rewardName);
        }

        /// <summary>
        /// Protected, so only subclasses construct; Unity creates ScriptableObject instances by
        /// loading assets or through CreateInstance.
        /// </summary>
        protected RewardItemBase()
        {
        }
    }
}
