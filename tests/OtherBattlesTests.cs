using System.IO;
using System.Linq;
using SiegeCastles.Host;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityUtilities;
using Xunit;

namespace SiegeCastles.Tests
{
    /// <summary>The quest (PvE), gauntlet, manual and debug battles, through the host: from the Kingdom to a result.</summary>
    public class OtherBattlesTests
    {
        private static bool InScene(string scene, GameState state) =>
            SceneManager.GetActiveScene().name == scene && GameHost.CurrentState == state;

        private static PlayerData Player => GenericManager<PlayerManager>.Instance.PlayerData;

        private static QuestManager Quests => GenericManager<QuestManager>.Instance;

        /// <summary>
        /// A returning player (first-time experience ended, saved) boots again in the folder and reaches the Kingdom; with
        /// <paramref name="questStarted"/>, the player (level 2, with its three fragments) has started the StarCallerUnlock quest.
        /// </summary>
        private static string ReturningPlayerInTheKingdom(bool questStarted = false)
        {
            string data = BootTests.NewDataFolder();
            BootTests.BootNewPlayerToTutorial(data);
            if (questStarted)
            {
                Player.PlayerLevel = 2;
                Quests.UpdateFragments(QuestFragmentType.StarCallerUnlock, 3);
                Quests.AdvanceQuest(QuestIdentifier.StarCallerUnlock);
                Assert.Equal(QuestStatus.Started, Quests.GetQuestStatus(QuestIdentifier.StarCallerUnlock));
            }
            GenericManager<TutorialManager>.Instance.EndFirstTimeExperience();
            Engine.SetApplicationFocus(false);
            GameHost.Boot(data);
            Assert.True(Engine.RunUntil(() => InScene("Kingdom", GameState.Kingdom), 3000), "reached the Kingdom");
            return data;
        }

        /// <summary>Stops both AIs, so that only the test's blow decides the battle.</summary>
        private static void HoldFire()
        {
            foreach (AIPlayerAgentBeta agent in Object.FindObjectsOfType<AIPlayerAgentBeta>())
            {
                agent.Active = false;
            }
        }

        private static void DestroyThrone(Castle castle) =>
            castle.Rooms.Single(room => room.RoomData.RoomInterior == RoomInterior.KingsRoom).RoomHP = 0f;

        /// <summary>Presses anywhere until the running dialogue has ended.</summary>
        private static void PressThroughDialogue()
        {
            DialogueManager dialogue = GenericManager<DialogueManager>.Instance;
            Assert.True(Engine.RunUntil(() => { GameHost.Press(); return !dialogue.DialogueRunning; }, 600), "dialogue ended");
        }

        /// <summary>The quest detail panel's battle: StartQuestBattle and the Kingdom's GoToPvEBattle; runs to the start dialogue.</summary>
        private static PvEBattleManager GoToQuestBattle()
        {
            GenericManager<PlayerManager>.Instance.StartQuestBattle(QuestIdentifier.StarCallerUnlock);
            KingdomStateManager.Instance.GoToPvEBattle();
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
            Assert.True(GameHost.Tap("LoadReward"));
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
    }
}
