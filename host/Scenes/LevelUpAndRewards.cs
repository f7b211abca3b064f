using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace SiegeCastles.Host
{
    /// <summary>
    /// The GenericReward prefabs that the GenericRewards asset names (the GenericRewardsPopup shows one per tap), and
    /// PopupManager's LevelUpPopup with its reward cards. The popups' buttons and the RedeemCodePopup's input field
    /// come with the popups (see Popups).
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

        /// <summary>Builds the LevelUpPopup with its reward cards into the PopupManager (under it, closed) before it is filled.</summary>
        private static void BuildLevelUpPopup(PopupManager popups)
        {
            GameObject levelUpObject = GameHost.Make("LevelUpPopup", popups.transform, ui: true);
            levelUpObject.SetActive(false);
            LevelUpPopup levelUp = levelUpObject.AddComponent<LevelUpPopup>();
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
            GameHost.Set(popups, "_levelUpPopup", levelUp);
            GameHost.Fill(levelUp);
        }
    }
}
