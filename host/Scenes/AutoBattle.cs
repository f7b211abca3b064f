using UnityEngine;
using UnityEngine.UI;

namespace SiegeCastles.Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The "AutoBattle" scene (the Kingdom's GoToAutoBattle): the AutoBattleManager on the shared battle parts, with the
        /// player's AI profile, both avatar panels, the bot indicator, the boosted-battle rewards, and the NextBattle,
        /// RematchBattle and repeat buttons and the boosted-battle ad button on the battle end canvas.
        /// </summary>
        private static void BuildAutoBattle()
        {
            GameObject root = GameHost.Make("AutoBattleManager");
            root.SetActive(false);
            AutoBattleManager manager = root.AddComponent<AutoBattleManager>();
            BattleSceneParts parts = BuildBattleScene(manager);
            Transform end = parts.EndCanvas.transform;

            GameHost.Set(manager, "_playerAIProfile", GameHost.Assets.Get<AiAgentProfile>("AiProfile_Player"));
            GameHost.Set(manager, "_playerAvatar", AvatarPanel("PlayerAvatar", parts.ControlCanvas.transform));
            GameHost.Set(manager, "_opponentAvatar", AvatarPanel("OpponentAvatar", parts.ControlCanvas.transform));
            GameObject botIndicator = GameHost.Make("BotIndicator", parts.ControlCanvas.transform, ui: true);
            botIndicator.SetActive(false);
            GameHost.Set(manager, "_botIndicator", botIndicator);
            GameHost.Set(manager, "_battleDebugDetailsText", Text("BattleDebugDetails", parts.ControlCanvas.transform));

            NextBattleButton(manager, parts, manager.NextBattle);
            GameObject rematch = GameHost.MakeButton("RematchBattle", end, manager.RematchBattle).gameObject;
            rematch.SetActive(false);
            GameHost.Set(manager, "_rematchButton", rematch);
            GameObject repeat = GameHost.MakeButton("RepeatBattle", end, manager.RepeatBattle).gameObject;
            repeat.SetActive(false);
            GameHost.Set(manager, "_rebeatButton", repeat);

            // The boosted-battle ad: its button starts the next battle boosted (PlayAdOnBoostedBattle keeps it hidden as written).
            GameObject boostedAdObject = GameHost.Make("BoostedBattleAd", end, ui: true);
            PlayAdOnBoostedBattle boostedAd = boostedAdObject.AddComponent<PlayAdOnBoostedBattle>();
            Button boostedAdButton = GameHost.MakeButton("PlayAdOnBoostedBattle", boostedAdObject.transform, boostedAd.OnButtonClicked);
            GameHost.Set(boostedAd, "_boostedBattleActivationButton", boostedAdButton.gameObject);
            GameHost.Set(boostedAd, "_autoBattleManager", manager);

            GameObject boosted = GameHost.Make("RewardContentRight", parts.RewardContent.transform, ui: true);
            boosted.SetActive(false);
            GameHost.Set(manager, "_RewardContentRight", boosted);
            GameHost.Set(manager, "_goldRewardText", Text("GoldRewardText", boosted.transform));
            GameHost.Set(manager, "_moonstoneRewardText", Text("MoonstoneRewardText", boosted.transform));
            GameHost.Set(manager, "_scrapRewardText", Text("ScrapRewardText", boosted.transform));
            GameHost.Set(manager, "_debriLayers", (LayerMask)LayerMask.GetMask("Debris"));
            BuildFirstTimeAutoBattle(manager, parts);

            root.SetActive(true);
        }

        private static PlayerBattleAvatarController AvatarPanel(string name, Transform parent)
        {
            PlayerBattleAvatarController avatar = GameHost.Make(name, parent, ui: true).AddComponent<PlayerBattleAvatarController>();
            GameHost.Fill(avatar);
            return avatar;
        }
    
        /// <summary>
        /// What the AFK reward popup's prefab holds beyond placeholders: the gold's animation points, the double-reward ad's
        /// multiplier (2), and its Animator on the popup, whose "Accept" plays the closing animation that ends in ClosePopup.
        /// </summary>
        public static void FillAfkMatchRewardPopup(AFKMatchRewardPopup popup)
        {
            GameHost.Set(popup, "map", new ResourceAnimator.ResourceAnimatorMap(ResourceType.Gold, Point("GoldStart", popup.transform), Point("GoldEnd", popup.transform)));
            GameHost.Set(popup.PlayAdOnDoubleAfkReward, "_rewardMultiplier", 2);
            Animator animator = popup.GetComponent<Animator>() ?? popup.gameObject.AddComponent<Animator>();
            animator.AddState("Shown", 1f, "Shown");
            animator.AddState("Accepted", 0.5f, "Accepted");
            animator.AddTransition("Accept", "Accepted");
            animator.AddTriggerEvent("Accept", 0.5f, "ClosePopup");
            GameHost.Set(popup, "_animator", animator);
        }
    }
}
