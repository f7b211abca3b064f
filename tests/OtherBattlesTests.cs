using System.IO;
using System.Linq;
using SiegeCastles.Host;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityUtilities;
using Xunit;
using static SiegeCastles.Tests.BootTests;

namespace SiegeCastles.Tests
{
    /// <summary>The quest (PvE), gauntlet, manual and debug battles, through the host: from the Kingdom to a result.</summary>
    public class OtherBattlesTests
    {
        private static PlayerData Player => GenericManager<PlayerManager>.Instance.PlayerData;

        private static QuestManager Quests => GenericManager<QuestManager>.Instance;

        /// <summary>
        /// A returning player (first-time experience ended, saved) boots again in the folder and reaches the Kingdom; with
        /// <paramref name="questStarted"/>, the player (level 2, with its three fragments) has started the StarCallerUnlock quest.
        /// </summary>
        private static string ReturningPlayerInTheKingdom(bool questStarted = false, System.Action<CastleData> castle = null) =>
            BootReturningPlayerToKingdom(() =>
            {
                castle?.Invoke(GenericManager<SaveLoadManager>.Instance.CurrentPlayerCastles.PlayerCastlesData[0]);
                if (questStarted)
                {
                    Player.PlayerLevel = 2;
                    Quests.UpdateFragments(QuestFragmentType.StarCallerUnlock, 3);
                    Quests.AdvanceQuest(QuestIdentifier.StarCallerUnlock);
                    Assert.Equal(QuestStatus.Started, Quests.GetQuestStatus(QuestIdentifier.StarCallerUnlock));
                }
            });

        /// <summary>Presses anywhere until the running dialogue has ended.</summary>
        private static void PressThroughDialogue()
        {
            DialogueManager dialogue = GenericManager<DialogueManager>.Instance;
            Assert.True(Engine.RunUntil(() => { GameHost.Press(); return !dialogue.DialogueRunning; }, 600), "dialogue ended");
        }

        /// <summary>The quest tracker's row, then its detail panel's battle button (OnAdvanceQuestPressed); runs to the start dialogue.</summary>
        private static PvEBattleManager GoToQuestBattle()
        {
            Do("OnToggleQuestSummary");
            Do("OnQuestSummaryRowTapped");
            Do("OnAdvanceQuestPressed");
            DialogueManager dialogue = GenericManager<DialogueManager>.Instance;
            Assert.True(Engine.RunUntil(() => InScene("PvEBattle", GameState.Battle) && dialogue.DialogueRunning, 1500), "the start dialogue began");
            return (PvEBattleManager)BattleManagerBase.Instance;
        }

        [Fact]
        public void QuestBattleAgainstTheStageCastleWithItsDialoguesPaysTheStageRewardAndAdvancesTheQuest()
        {
            ReturningPlayerInTheKingdom(questStarted: true);
            PvEBattleManager battle = GoToQuestBattle();
            Assert.Equal(BattleState.Countdown, battle.BattleState);

            // The opponent is the stage's castle; the start dialogue's presses let the fight begin.
            MultistageBattleQuestData quest = QuestDataStore.Reference.GetQuestDataOrDefault<MultistageBattleQuestData>(QuestIdentifier.StarCallerUnlock);
            Assert.Equal(GenericManager<CastleSaveLoader>.Instance.GetPowerScore(quest.BattleQuestStages[0].LocalOpponentCastle), battle.Castles[1].GetPowerScore());
            PressThroughDialogue();
            Assert.True(Engine.RunUntil(() => battle.BattleState == BattleState.OnBattle, 600), "the fight began");

            // The opponent's throne falls: the end dialogue, then the victory, the stage's 100 gold in the rewards popup, the next stage.
            ResourceManager resources = GenericManager<ResourceManager>.Instance;
            resources.GetResource(ResourceType.Gold, out int gold);
            HoldFire();
            DestroyThrone(battle.Castles[1]);
            DialogueManager dialogue = GenericManager<DialogueManager>.Instance;
            Assert.True(Engine.RunUntil(() => dialogue.DialogueRunning, 600), "the end dialogue began");
            Assert.Equal(BattleState.OnBattle, battle.BattleState);
            PressThroughDialogue();
            Assert.True(Engine.RunUntil(() => battle.BattleState == BattleState.BattleOver, 300), "the battle is over");
            Assert.Equal(BattleResultState.Victory, battle.BattleResultState);
            resources.GetResource(ResourceType.Gold, out int goldAfter);
            Assert.Equal(gold + 100, goldAfter);
            Assert.True(GenericManager<PopupManager>.Instance.GenericRewardsPopup.gameObject.activeSelf, "the rewards popup shows");
            Assert.Equal(1, Quests.GetQuestProgressionOrDefault(QuestIdentifier.StarCallerUnlock).CurrentStageIndex);

            // MoveToNextBattle: the second stage's castle and its start dialogue.
            bool loaded = false;
            Assert.True(Engine.RunUntil(() => loaded = loaded || GameHost.Tap("LoadReward"), 10), "LoadReward tapped"); // once the last press is up
            bool tapped = false;
            Assert.True(Engine.RunUntil(() => tapped = tapped || GameHost.Tap("MoveToNextBattle"), 300), "MoveToNextBattle tapped");
            Assert.True(Engine.RunUntil(() => BattleManagerBase.Instance != battle && BattleManagerBase.Instance != null && dialogue.DialogueRunning, 1500), "the next stage began");
            Assert.Equal(GenericManager<CastleSaveLoader>.Instance.GetPowerScore(quest.BattleQuestStages[1].LocalOpponentCastle), BattleManagerBase.Instance.Castles[1].GetPowerScore());
        }

        /// <summary>
        /// A draw counts as a defeat in a quest battle: both thrones fall within the leniency, and the result is a Defeat,
        /// with no end dialogue, no stage reward and the quest still on its first stage.
        /// </summary>
        [Fact]
        public void QuestBattleDrawCountsAsADefeat()
        {
            ReturningPlayerInTheKingdom(questStarted: true);
            PvEBattleManager battle = GoToQuestBattle();
            PressThroughDialogue();
            Assert.True(Engine.RunUntil(() => battle.BattleState == BattleState.OnBattle, 600), "the fight began");
            GenericManager<ResourceManager>.Instance.GetResource(ResourceType.Gold, out int gold);

            HoldFire();
            DestroyThrone(battle.Castles[0]);
            DestroyThrone(battle.Castles[1]);
            Assert.True(Engine.RunUntil(() => battle.BattleState == BattleState.BattleOver, 600), "the battle is over");

            Assert.Equal(BattleResultState.Defeat, battle.BattleResultState);
            Assert.False(GenericManager<DialogueManager>.Instance.DialogueRunning);
            GenericManager<ResourceManager>.Instance.GetResource(ResourceType.Gold, out int goldAfter);
            Assert.Equal(gold, goldAfter);
            Assert.Equal(0, Quests.GetQuestProgressionOrDefault(QuestIdentifier.StarCallerUnlock).CurrentStageIndex);
        }

        private static int Resource(ResourceType type)
        {
            GenericManager<ResourceManager>.Instance.GetResource(type, out int amount);
            return amount;
        }

        /// <summary>
        /// A returning player (level 4, during the gauntlet event) starts the gauntlet from its popup: Play when rewarded, else
        /// Practice (the gauntlet timer 23 h old); runs until the fight is on.
        /// </summary>
        private static GauntletBattleManager GoToGauntletBattle(bool rewarded)
        {
            QuestsEventsTests.ReturningPlayerInKingdom(QuestsEventsTests.LevelFourAndEventPopupSeen, QuestsEventsTests.Event(), gauntletHoursAgo: rewarded ? null : 23);
            Do("GauntletButtonPressed");
            Do("StartButtonPressed");
            Assert.True(Engine.RunUntil(() => InScene("GauntletBattle", GameState.Battle) && BattleManagerBase.Instance.BattleState == BattleState.OnBattle, 1500), "the fight began");
            HoldFire();
            return (GauntletBattleManager)BattleManagerBase.Instance;
        }

        /// <summary>The opponent's throne falls: the round is won; returns the round-won text.</summary>
        private static string WinRound(GauntletBattleManager battle)
        {
            DestroyThrone(battle.Castles[1]);
            var roundWon = (GameObject)GameHost.Get(battle, "_roundWonCanvas");
            Assert.True(Engine.RunUntil(() => roundWon.activeSelf, 300), "the round is won");
            return GameObject.Find("CastlesDefeated").GetComponent<TextMeshProUGUI>().text;
        }

        /// <summary>Runs until the castle after the one given fights and the round-won canvas is gone.</summary>
        private static bool NextCastleFights(GauntletBattleManager battle, Castle previous) =>
            Engine.RunUntil(() => battle.Castles[1] != previous && battle.BattleState == BattleState.OnBattle && !((GameObject)GameHost.Get(battle, "_roundWonCanvas")).activeSelf, 300);

        /// <summary>
        /// A rewarded gauntlet: each won round pays its castle's reward (50 gold, 5 gems, 10 scrap) and shows the rounds won;
        /// the next castle comes 3 s later; after the last, the end canvas with the rewards earned.
        /// </summary>
        [Fact]
        public void GauntletRoundsPayTheirRewardsAndTheEndCanvasFollowsTheLastCastle()
        {
            GauntletBattleManager battle = GoToGauntletBattle(rewarded: true);
            int gold = Resource(ResourceType.Gold), gems = Resource(ResourceType.Gems), scrap = Resource(ResourceType.Scrap);
            GauntletConfiguration configuration = GameHost.Assets.Get<GauntletConfiguration>("GauntletConfiguration");

            Assert.EndsWith("1\n+50  <sprite=30>", WinRound(battle));
            Assert.Equal(gold + 50, Resource(ResourceType.Gold));
            Castle first = battle.Castles[1];
            Engine.Run(75); // 2.5 s: still the first castle
            Assert.Same(first, battle.Castles[1]);
            Assert.True(Engine.RunUntil(() => battle.Castles[1] != first, 30), "the next castle came after 3 s");
            Assert.Equal(GenericManager<CastleSaveLoader>.Instance.GetPowerScore(configuration.GetGauntletCastle(1)), battle.Castles[1].GetPowerScore());
            Assert.True(Engine.RunUntil(() => !((GameObject)GameHost.Get(battle, "_roundWonCanvas")).activeSelf, 300));
            HoldFire();

            Assert.EndsWith("2\n+5  <sprite=31>", WinRound(battle));
            Assert.True(Engine.RunUntil(() => Resource(ResourceType.Gems) == gems + 5, 90), "the gems reached the player (through the server)");
            Castle second = battle.Castles[1];
            Assert.True(Engine.RunUntil(() => battle.Castles[1] != second, 300), "the last castle came");
            Assert.True(Engine.RunUntil(() => !((GameObject)GameHost.Get(battle, "_roundWonCanvas")).activeSelf, 300));
            HoldFire();
            WinRound(battle);
            Assert.Equal(scrap + 10, Resource(ResourceType.Scrap));
            Assert.True(Engine.RunUntil(() => GameObject.Find("BattleEndCanvas") != null, 300), "the end canvas after the last castle");
        }

        /// <summary>
        /// A practice gauntlet (not rewarded) pays nothing for a won round; a lost round ends the run with the end canvas; the
        /// continue button's rewarded ad (RewardedAdContinue) rebuilds the player's castle and replays the castle that won, as
        /// often as the feature's continue count allows (1).
        /// </summary>
        [Fact]
        public void GauntletLostRoundEndsTheRunAndTheAdContinueReplaysTheCurrentCastle()
        {
            GauntletBattleManager battle = GoToGauntletBattle(rewarded: false);
            int gold = Resource(ResourceType.Gold);
            Assert.EndsWith("Rounds Won 1", WinRound(battle));
            Assert.Equal(gold, Resource(ResourceType.Gold));
            Castle first = battle.Castles[1];
            Assert.True(NextCastleFights(battle, first), "the second castle");
            HoldFire();

            Castle player = battle.Castles[0], second = battle.Castles[1];
            DestroyThrone(player);
            Assert.True(Engine.RunUntil(() => battle.BattleState == BattleState.BattleOverExit, 300), "the round is lost");
            Assert.Equal(BattleResultState.Defeat, battle.BattleResultState);
            Assert.True(GameObject.Find("BattleEndCanvas") != null, "the end canvas");
            Assert.EndsWith("Rounds Won 1", battle._winStreakText.text);
            Assert.True(battle._winStreakText.gameObject.activeInHierarchy, "the end canvas shows the rounds won");

            bool tapped = false;
            Assert.True(Engine.RunUntil(() => tapped = tapped || GameHost.Tap("OnButtonClicked_PlayAdOnGauntletContinue"), 30), "continue tapped");
            Assert.True(Engine.RunUntil(() => battle.Castles[0] != player && battle.BattleState == BattleState.OnBattle, 600), "the round is replayed");
            Assert.True(GameObject.Find("BattleEndCanvas") == null, "the end canvas is gone");
            Assert.NotSame(second, battle.Castles[1]);
            Assert.Equal(second.GetPowerScore(), battle.Castles[1].GetPowerScore());
            HoldFire();
            Assert.EndsWith("Rounds Won 2", WinRound(battle));

            // The feature's one continue is used: the third castle's lost round ends the run, whatever the ad.
            Castle replayed = battle.Castles[1];
            Assert.True(NextCastleFights(battle, replayed), "the third castle");
            HoldFire();
            player = battle.Castles[0];
            DestroyThrone(player);
            Assert.True(Engine.RunUntil(() => battle.BattleState == BattleState.BattleOverExit, 300), "the round is lost");
            tapped = false;
            Assert.True(Engine.RunUntil(() => tapped = tapped || GameHost.Tap("OnButtonClicked_PlayAdOnGauntletContinue"), 30), "continue tapped again");
            Engine.Run(300);
            Assert.Same(player, battle.Castles[0]);
            Assert.True(GameObject.Find("BattleEndCanvas") != null, "the run stays ended");
        }

        /// <summary>
        /// The manual battle from the Kingdom's GoToBattle: the opponent is the castle asset closest to the player's power; the
        /// player drags from the fire button and the catapult's throw hits castle B; the battle ends with a result, its rewards
        /// and RestartBattle.
        /// </summary>
        [Fact]
        public void ManualBattleDragFromTheFireButtonHitsCastleBAndEndsWithAResult()
        {
            // The player's castle has a pikemen garrison beside the throne.
            ReturningPlayerInTheKingdom(castle: blueprint =>
            {
                RoomData room = blueprint.SavedCastleRooms.Single(r => r != null && r.Y == 0 && r.X == 1);
                room.RoomInterior = RoomInterior.Pikemen;
                room.InteriorTier = 1;
            });
            int chestPoints = Resource(ResourceType.ChestPoints);
            bool tapped = false;
            Assert.True(Engine.RunUntil(() => tapped = tapped || GameHost.Tap("GoToBattle"), 300), "GoToBattle tapped");
            Assert.True(Engine.RunUntil(() => InScene("Battle", GameState.Battle) && BattleManagerBase.Instance.BattleState == BattleState.OnBattle, 1500), "the fight began");
            BattleManager battle = (BattleManager)BattleManagerBase.Instance;
            Castle player = battle.Castles[0], opponent = battle.Castles[1];
            TextAsset expected = GenericManager<CastleSaveLoader>.Instance.GetClosestCastle(player.GetPowerScore());
            Assert.Equal(GenericManager<CastleSaveLoader>.Instance.GetPowerScore(expected), opponent.GetPowerScore());

            // Press the fire button, drag back, release: the catapult throws as hard as the drag is long, onto castle B (whose
            // AI holds its fire, so that no shot of its own meets the throw).
            HoldFire();
            Assert.True(Engine.RunUntil(() => player.WeaponInputState == WeaponInputState.Ready, 300), "the catapult is ready");
            float opponentHP = opponent.Rooms.Sum(room => room.RoomHP);
            Assert.True(GameHost.Drag("FireButton", "AimLow"));
            Assert.True(Engine.RunUntil(() => player.FlyingCatapultProjectiles.Count > 0, 60), "the catapult threw");
            Assert.Equal(WeaponInputState.Idle, player.WeaponInputState);
            Assert.True(Engine.RunUntil(() => opponent.Rooms.Sum(room => room.RoomHP) < opponentHP, 150), "castle B took the throw");

            // Ready again, a press on the garrison sends its pikemen.
            Assert.True(Engine.RunUntil(() => player.WeaponInputState == WeaponInputState.Ready, 300), "the catapult is ready again");
            Assert.True(GameHost.Press("Garrison_Pikemen_T1(Clone)"));
            Assert.True(Engine.RunUntil(() => player.AttackingTrooper.Count > 0, 10), "the pikemen march");

            // The opponent's throne falls: a victory after the 5 s leniency, with its rewards.
            DestroyThrone(opponent);
            Assert.True(Engine.RunUntil(() => battle.BattleState == BattleState.BattleOverExit, 400), "the battle is over");
            Assert.Equal(BattleResultState.Victory, battle.BattleResultState);
            Assert.True(Resource(ResourceType.ChestPoints) > chestPoints);
            Assert.Equal(1, Player.WinStreak);
            Assert.True(RewardsFly(), "the rewards fly to their counters");

            tapped = false;
            Assert.True(Engine.RunUntil(() => tapped = tapped || GameHost.Tap("RestartBattle"), 30), "RestartBattle tapped");
            Assert.True(Engine.RunUntil(() => BattleManagerBase.Instance != battle && BattleManagerBase.Instance != null && BattleManagerBase.Instance.BattleState == BattleState.OnBattle, 1500), "a new battle began");
        }

        /// <summary>
        /// The debug battle from the developer options' tools (a player with the PlayFab tag Developer: StartDebugBattle): the
        /// player's blueprint against the first castle asset, AI against AI, to a result.
        /// </summary>
        [Fact]
        public void DebugBattleFightsTheBlueprintAgainstTheFirstCastleAssetToAResult()
        {
            BootToKingdom(OptionsTests.NewReturningPlayer(developer: true));
            OptionsTests.OpenOptions(3);
            OptionsTests.Tap("ToggleDevButtons");
            OptionsTests.Tap("StartDebugBattle");
            Assert.True(Engine.RunUntil(() => InScene("DebugBattleNewAI", GameState.Battle) && BattleManagerBase.Instance.BattleState == BattleState.OnBattle, 1500), "the fight began");
            BattleManagerBase battle = BattleManagerBase.Instance;
            TextAsset first = GameHost.Assets.Get<CastleTextAssets>("CastleTextAssets").CastleAssets[0];
            Assert.Equal(GenericManager<CastleSaveLoader>.Instance.GetPowerScore(first), battle.Castles[1].GetPowerScore());

            Assert.True(Engine.RunUntil(() => battle.BattleState == BattleState.BattleOverExit, 9000), "the battle ended");
            Assert.Contains(battle.BattleResultState, new[] { BattleResultState.Victory, BattleResultState.Defeat, BattleResultState.Draw });
            Assert.True(battle.Castles[0].IsDestroyed || battle.Castles[1].IsDestroyed);
        }
    }
}
