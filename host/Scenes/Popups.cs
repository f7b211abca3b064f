using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace SiegeCastles.Host
{
    /// <summary>
    /// PopupManager's popups for chests, coupons and level-ups: the RedeemCodePopup with its input field, the
    /// GenericRewardsPopup (one reward prefab per tap, from the GenericRewards asset), the LevelUpPopup with its
    /// reward cards, and the PaymentConfirmationPopup's Confirm/Cancel buttons. Each waits closed until shown.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>Prefix of the GenericReward prefabs the GenericRewards asset names: "GenericReward_Gold", … one per GenericRewardType.</summary>
        public const string GenericRewardPrefix = "GenericReward_";

        /// <summary>Registers the GenericReward prefabs (before the data is loaded, since the GenericRewards asset names them).</summary>
        public static void RegisterGenericRewardPrefabs()
        {
            foreach (GenericRewardType type in Enum.GetValues(typeof(GenericRewardType)).Cast<GenericRewardType>().Where(t => t != GenericRewardType.None))
            {
                GameObject prefab = Engine.CreatePrefab(GenericRewardPrefix + type);
                GenericReward reward = prefab.AddComponent<GenericReward>();
                reward.Type = type;
                GameHost.Set(reward, "_value", GameHost.Make("Value", prefab.transform, ui: true).AddComponent<TextMeshProUGUI>());
                GameHost.Set(reward, "_name", GameHost.Make("Name", prefab.transform, ui: true).AddComponent<TextMeshProUGUI>());
                GameHost.Set(reward, "_icon", GameHost.Make("Icon", prefab.transform, ui: true).AddComponent<Image>());
                GameHost.AddPrefab(prefab);
            }
        }

        /// <summary>Builds the popups into the PopupManager (under it, closed) before it is filled.</summary>
        private static void BuildChestsCouponsPopups(PopupManager popups)
        {
            Transform parent = popups.transform;

            RedeemCodePopup redeem = ClosedPopup<RedeemCodePopup>("RedeemCodePopup", parent);
            GameHost.Set(redeem, "_inputField", GameHost.Make("RedeemCodeInput", redeem.transform, ui: true).AddComponent<TMP_InputField>());
            GameHost.MakeButton("CheckCode", redeem.transform, redeem.CheckCode);
            GameHost.MakeButton("CloseRedeemCodePopup", redeem.transform, () => redeem.ShowPopup(false));
            GameHost.Set(popups, "_redeemCodePopup", redeem);

            GenericRewardsPopup rewards = ClosedPopup<GenericRewardsPopup>("GenericRewardsPopup", parent);
            GameHost.MakeButton("LoadReward", rewards.transform, rewards.LoadReward);
            GameHost.Set(popups, "_genericRewardsPopup", rewards);

            LevelUpPopup levelUp = ClosedPopup<LevelUpPopup>("LevelUpPopup", parent);
            GameHost.Set(levelUp, "_levelUpNumber", Text("LevelUpNumber", levelUp.transform));
            GameHost.Set(levelUp, "_breadRefillText", Text("BreadRefillText", levelUp.transform));
            GameHost.Set(levelUp, "_cards", new[] { LevelUpRewardType.Chest, LevelUpRewardType.Gems, LevelUpRewardType.Gold, LevelUpRewardType.Power }
                .Select(type =>
                {
                    LevelUpCard card = GameHost.Make("LevelUpCard_" + type, levelUp.transform, ui: true).AddComponent<LevelUpCard>();
                    card.Type = type;
                    GameHost.Set(card, "_value", Text("Value", card.transform));
                    GameHost.Set(card, "_prefix", "+");
                    return card;
                }).ToArray());
            GameHost.Set(levelUp, "map", new ResourceAnimator.ResourceAnimatorMap(ResourceType.SpiritPoints,
                Point("BreadRefillStart", levelUp.transform), Point("BreadRefillEnd", levelUp.transform)));
            GameHost.MakeButton("ClosePopup", levelUp.transform, levelUp.ClosePopup);
            GameHost.Set(popups, "_levelUpPopup", levelUp);

            foreach (Component popup in new Component[] { redeem, rewards, levelUp })
            {
                GameHost.Fill(popup);
            }
        }

        private static T ClosedPopup<T>(string name, Transform parent) where T : Component
        {
            GameObject go = GameHost.Make(name, parent, ui: true);
            go.SetActive(false);
            return go.AddComponent<T>();
        }
    }
}
