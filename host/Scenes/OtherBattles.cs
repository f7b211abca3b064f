using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace SiegeCastles.Host
{
    /// <summary>
    /// The other battle scenes on the shared battle parts (<see cref="BuildBattleScene"/>): "PvEBattle" (the Kingdom's quest
    /// battle), "GauntletBattle", "Battle" (the manual battle, castle A played by the HumanPlayerAgent) and "DebugBattleNewAI".
    /// </summary>
    public static partial class Scenes
    {
        public static void RegisterOtherBattles()
        {
            Engine.RegisterScene("PvEBattle", BuildPvEBattle);
            Engine.RegisterScene("GauntletBattle", BuildGauntletBattle);
            Engine.RegisterScene("Battle", BuildManualBattle);
            Engine.RegisterScene("DebugBattleNewAI", BuildDebugBattle);
        }

        /// <summary>The human player agent the battle managers read (BattleManagerBase._humanPlayerAgent).</summary>
        private static HumanPlayerAgent HumanPlayerAgent(BattleManagerBase manager)
        {
            HumanPlayerAgent human = GameHost.Make("HumanPlayerAgent").AddComponent<HumanPlayerAgent>();
            GameHost.Set(manager, "_humanPlayerAgent", human);
            return human;
        }

        /// <summary>
        /// The "PvEBattle" scene (the quest detail panel's GoToPvEBattle): the PvEBattleManager with both AI profiles and its
        /// end canvas text, and the ToNextBattleButton (MoveToNextBattle) with its text.
        /// </summary>
        private static void BuildPvEBattle()
        {
            GameObject root = GameHost.Make("PvEBattleManager");
            root.SetActive(false);
            PvEBattleManager manager = root.AddComponent<PvEBattleManager>();
            BattleSceneParts parts = BuildBattleScene(manager);
            HumanPlayerAgent(manager);
            GameHost.Set(manager, "_playerAIProfile", GameHost.Assets.Get<AiAgentProfile>("AiProfile_Player"));
            GameHost.Set(manager, "_enemyAIProfile", GameHost.Assets.Get<AiAgentProfile>("AiProfile_Tier1"));
            GameHost.Set(manager, "BattleEndText", Text("BattleEndText", parts.EndCanvas.transform));
            GameObject next = GameHost.MakeButton("MoveToNextBattle", parts.EndCanvas.transform, manager.MoveToNextBattle).gameObject;
            GameHost.Set(manager, "ToNextBattleButton", next);
            GameHost.Set(manager, "ToNextBattleButtonText", Text("ToNextBattleButtonText", next.transform));
            root.SetActive(true);
        }

        /// <summary>
        /// The "GauntletBattle" scene (the gauntlet popup's GoToGauntletBattle): the GauntletBattleManager with both AI profiles,
        /// the GauntletConfiguration, the round-won canvas with its castles-defeated text, the castle destruction particles, and
        /// on the battle end canvas the win streak text (the run's summary) and the continue button that plays a rewarded ad
        /// (PlayAdOnGauntletContinue).
        /// </summary>
        private static void BuildGauntletBattle()
        {
            GameObject root = GameHost.Make("GauntletBattleManager");
            root.SetActive(false);
            GauntletBattleManager manager = root.AddComponent<GauntletBattleManager>();
            BattleSceneParts parts = BuildBattleScene(manager);
            HumanPlayerAgent(manager);
            GameHost.Set(manager, "_playerAIProfile", GameHost.Assets.Get<AiAgentProfile>("AiProfile_Player"));
            GameHost.Set(manager, "_enemyAIProfile", GameHost.Assets.Get<AiAgentProfile>("AiProfile_Tier1"));
            GameHost.Set(manager, "_gauntletConfig", GameHost.Assets.Get<GauntletConfiguration>("GauntletConfiguration"));
            GameObject roundWon = UiRoot("RoundWonCanvas").gameObject;
            roundWon.SetActive(false);
            GameHost.Set(manager, "_roundWonCanvas", roundWon);
            GameHost.Set(manager, "_castlesDefeated", Text("CastlesDefeated", roundWon.transform));
            GameHost.Set(manager, "_castleDestructionParticles", GameHost.Make("CastleDestructionParticles").AddComponent<ParticleSystem>());
            // The gauntlet's end writes its summary (rewards earned, rounds won) into the win streak text and never shows the
            // reward content (BeginBattleOver hides it): the text stands on the end canvas itself.
            manager._winStreakText.transform.SetParent(parts.EndCanvas.transform, false);

            GameObject continueObject = GameHost.Make("PlayAdOnGauntletContinue", parts.EndCanvas.transform, ui: true);
            PlayAdOnGauntletContinue playAd = continueObject.AddComponent<PlayAdOnGauntletContinue>();
            GameHost.Set(playAd, "_rewardedAdSource", RewardedAdSource.GauntletContinue);
            GameHost.Set(playAd, "_battleManager", manager);
            GameHost.MakeButton("OnButtonClicked_PlayAdOnGauntletContinue", continueObject.transform, playAd.OnButtonClicked);
            GameHost.Set(manager, "_continueByWatchingAdButton", continueObject);
            root.SetActive(true);
        }

        /// <summary>
        /// The "Battle" scene (the Kingdom's GoToBattle): the manual BattleManager, castle A played by the HumanPlayerAgent. The
        /// control canvas holds the InputSwitchWeapon button and the fire button, whose pointer-down (InputShootButtonPressed)
        /// starts the aim from its position (BattleManagerBase.FireButtonTransform); releasing the pointer fires. AimLow, behind
        /// the fire button and a little below (4°), 60% of the longest drag (InputManager's MaxDragDistance, 0.1875 of the
        /// screen width) away, is a point to drag to. The end canvas holds RestartBattle.
        /// </summary>
        private static void BuildManualBattle()
        {
            GameObject root = GameHost.Make("BattleManager");
            root.SetActive(false);
            BattleManager manager = root.AddComponent<BattleManager>();
            BattleSceneParts parts = BuildBattleScene(manager);
            HumanPlayerAgent human = HumanPlayerAgent(manager);
            Transform controls = parts.ControlCanvas.transform;

            GameHost.MakeButton("InputSwitchWeapon", controls, human.InputSwitchWeapon);
            GameObject fire = GameHost.Make("FireButton", controls, ui: true);
            fire.AddComponent<Image>();
            fire.transform.position = new Vector3(Screen.width * 0.85f, Screen.height * 0.2f, 0f);
            var entry = new EventTrigger.Entry { eventID = EventTriggerType.PointerDown };
            entry.callback.AddListener(_ => human.InputShootButtonPressed());
            fire.AddComponent<EventTrigger>().triggers.Add(entry);
            manager.FireButtonTransform = fire.transform;
            GameObject aim = GameHost.Make("AimLow", controls, ui: true);
            aim.transform.position = fire.transform.position - new Vector3(Screen.width * 0.112f, Screen.width * 0.008f, 0f);

            GameHost.MakeButton("RestartBattle", parts.EndCanvas.transform, manager.RestartBattle);
            root.SetActive(true);
        }

        /// <summary>
        /// The "DebugBattleNewAI" scene (the developer options' StartDebugBattle): the DebugBattleManager set up as a bot battle,
        /// the player's blueprint (AI profile AiProfile_Player) against the first castle asset (AiProfile_Tier1), with both
        /// avatar panels and RestartBattle on the end canvas.
        /// </summary>
        private static void BuildDebugBattle()
        {
            GameObject root = GameHost.Make("DebugBattleManager");
            root.SetActive(false);
            DebugBattleManager manager = root.AddComponent<DebugBattleManager>();
            BattleSceneParts parts = BuildBattleScene(manager);
            HumanPlayerAgent(manager);
            GameHost.Set(manager, "_playerAIProfile", GameHost.Assets.Get<AiAgentProfile>("AiProfile_Player"));
            GameHost.Set(manager, "_enemyAIProfile", GameHost.Assets.Get<AiAgentProfile>("AiProfile_Tier1"));
            GameHost.Set(manager, "_playerAvatar", AvatarPanel("PlayerAvatar", parts.ControlCanvas.transform));
            GameHost.Set(manager, "_opponentAvatar", AvatarPanel("OpponentAvatar", parts.ControlCanvas.transform));
            GameHost.Set(manager, "_botBattle", true);
            GameHost.Set(manager, "_useLocalCastleForPlayer", true);
            GameHost.Set(manager, "_enemyCastleIndex", 0);
            GameHost.MakeButton("RestartBattle", parts.EndCanvas.transform, manager.RestartBattle);
            root.SetActive(true);
        }
    }
}
