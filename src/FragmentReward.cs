/*
 * Rewards a number of quest fragments of one type. It adds them through the QuestManager singleton
 * and reads the display name and icon from the quest data store's entry for that fragment type.
 */
using UnityEngine;
namespace SiegeCastles
{
    [CreateAssetMenu(menuName = "Reward/FragmentReward")]
    public class FragmentReward : RewardItemBase
    {
        public QuestFragmentType FragmentType;
        [Tooltip("How many fragments the reward is")]
        public int RewardAmount = 1;

        public override void AddRewardToInventory()
        {
            UnityUtilities.GenericManager<QuestManager>.Instance.UpdateFragments(FragmentType, RewardAmount);
        }

        public override int GetChestHardCurrencyPrice()
        {
            // Only StarCallerUnlock fragments have a chest hard-currency price, which is 15; every
            // other fragment type returns 0.
            if (FragmentType == QuestFragmentType.StarCallerUnlock)
            {
                return 15;
            }

            return 0;
        }

        public override LocalizationKey GetNameKey()
        {
            return QuestDataStore.Reference.GetFragmentDataOrDefault(FragmentType).NameLocalizationKey;
        }

        public override Sprite GetSprite()
        {
            return QuestDataStore.Reference.GetFragmentDataOrDefault(FragmentType).Icon;
        }
    }
}
