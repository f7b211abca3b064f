using System;
using System.Collections.Generic;
using System.Linq;
using SiegeCastles.Host;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityUtilities;
using Newtonsoft.Json.Linq;
using Xunit;
using static SiegeCastles.Tests.BootTests;

namespace SiegeCastles.Tests
{
    /// <summary>Dialogues, quests, events, the gauntlet popup, the leaderboard and challenges, through the host.</summary>
    public class QuestsEventsTests
    {
        /// <summary>
        /// A returning player (first-time experience ended, player data edited and the title data's event set before the save) in
        /// the Kingdom; with <paramref name="rival"/> another player on the servers, with <paramref name="gauntletHoursAgo"/> the
        /// player's gauntlet timer.
        /// </summary>
        internal static string ReturningPlayerInKingdom(Action<PlayerData> edit = null, string eventJson = null, bool rival = false, double? gauntletHoursAgo = null) =>
            BootReturningPlayerToKingdom(() =>
            {
                edit?.Invoke(GenericManager<PlayerManager>.Instance.PlayerData);
                if (eventJson != null)
                {
                    PlayFab.PlayFabStandInServer.SetTitleData("Event", eventJson);
                }
            }, state =>
            {
                if (rival)
                {
                    AddRival(state);
                }
                if (gauntletHoursAgo.HasValue)
                {
                    SetGauntletTimer(state, DateTime.UtcNow.AddHours(-gauntletHoursAgo.Value));
                }
            });

        /// <summary>Another player on the servers: an account named Rival4321 whose castle (a copy of the player's) is in the leaderboard.</summary>
        private static void AddRival(JObject state)
        {
            const string id = "5EC0ND0000000001";
            state["Accounts"][id] = new JObject { ["PlayFabId"] = id, ["Created"] = "2026-12-01T00:00:00Z", ["CustomId"] = "rival", ["DisplayName"] = "Rival4321" };
            JObject matchmaking = (JObject)state["Matchmaking"];
            JObject rival = (JObject)((JProperty)matchmaking["Players"].First).Value.DeepClone();
            rival["PlayerId"] = matchmaking["NextPlayerId"];
            rival["PlayerIdentifier"] = id;
            rival["DisplayName"] = "Rival4321";
            rival["PowerScore"] = 350;
            rival["WinStreak"] = 4;
            matchmaking["Players"][id] = rival;
            matchmaking["NextPlayerId"] = (int)matchmaking["NextPlayerId"] + 1;
        }

        /// <summary>The player's gauntlet timer (PlayerServerTimers.Gauntlet) on the matchmaking server, as a Play at that time set it.</summary>
        private static void SetGauntletTimer(JObject state, DateTime started)
        {
            string playFabId = ((JProperty)state["Accounts"].First).Name; // the player's own account, the only one
            JObject player = (JObject)state["Matchmaking"]["Players"][playFabId];
            player["Timers"] = new JObject { [((int)PlayerServerTimers.Gauntlet).ToString()] = started };
        }

        /// <summary>The title data "Event" holding the shipped Halloween event with these changes.</summary>
        internal static string Event(string start = "2026-10-24T00:00:00", string end = "2099-12-31T00:00:00", string minimumVersion = "1.7.0") =>
            "{\"Events\":[{\"Id\":\"Halloween2026\",\"EventID\":\"Halloween\",\"MinimumClientVersion\":\"" + minimumVersion + "\",\"EventActive\":true,\"GauntletActive\":true," +
            "\"EventPopupSettings\":{\"ShowPopup\":true,\"PopupFrequencyHours\":24,\"HideIfOwnedAnyItemIDs\":[]},\"StartTimestamp\":\"" + start + "\",\"EndTimestamp\":\"" + end + "\"," +
            "\"StaticProductID\":\"\",\"StoreEventCategoryRules\":[]}]}";

        private static string Text(Component owner, string field) => ((TMP_Text)GameHost.Get(owner, field)).text;

        // ------------------------------------------------------------------ dialogues

        [Fact]
        public void ADialogueShowsEachLineWithItsAvatarAndAPressAdvancesToTheEnd()
        {
            ReturningPlayerInKingdom();
            DialogueManager dialogues = GenericManager<DialogueManager>.Instance;
            var lines = new List<DialogueConfiguration.DialogueLine>();
            dialogues.StartDialogue(DialogueType.QuestDialogueStarCaller1, line => lines.Add(line));
            DialogueBox left = (DialogueBox)GameHost.Get(dialogues, "_leftDialogue");
            DialogueAvatar leftAvatar = (DialogueAvatar)GameHost.Get(GenericManager<AvatarController>.Instance, "_leftAvatar");
            Engine.Run(2);

            var shown = new List<string> { left.Text.text };
            Assert.True(leftAvatar.gameObject.activeSelf);
            for (int i = 0; i < 4; i++)
            {
                Do("press");
                shown.Add(left.Text.text);
            }

            Assert.Equal(new[] { "Quest Dialogue Star Caller Battle 1 Line 1", "Quest Dialogue Star Caller Battle 1 Line 2", "Quest Dialogue Star Caller Battle 1 Line 3", "Quest Dialogue Star Caller Battle 1 Line 4", "" }, shown);
            Assert.Equal(5, lines.Count);
            Assert.Null(lines[4]);
            Assert.False(dialogues.DialogueRunning);
            Assert.False(leftAvatar.gameObject.activeSelf);
        }

        [Fact]
        public void EveryDialogueTheCodeStartsIsShippedWithEnglishLinesAndKnownAvatars()
        {
            ReturningPlayerInKingdom();
            DialogueManager dialogues = GenericManager<DialogueManager>.Instance;
            AvatarController avatars = GenericManager<AvatarController>.Instance;
            foreach (DialogueType type in Enum.GetValues(typeof(DialogueType)).Cast<DialogueType>().Where(t => t != DialogueType.Undefined))
            {
                DialogueConfiguration dialogue = Assert.Single(dialogues.Dialogues, d => d.DialogueType == type);
                Assert.NotEmpty(dialogue.DialogueLines);
                foreach (DialogueConfiguration.DialogueLine line in dialogue.DialogueLines)
                {
                    Assert.NotEqual("Missing localization", TranslationService.Instance.Get(line.LineKey));
                    Assert.True(line.CharacterAvatar == Avatar.PlayerAvatar || avatars.GetDialogueAvatarDataOrDefault(line.CharacterAvatar) != null, $"{type}: {line.CharacterAvatar}");
                }
            }
        }

        // ------------------------------------------------------------------ quests

        [Fact]
        public void APlayerStartsTheQuestFromTheTrackerWithItsFragmentsAndGoesToItsFirstBattle()
        {
            ReturningPlayerInKingdom(player =>
            {
                player.PlayerLevel = 2;
                player.QuestFragmentsOwned.Add(new QuestFragmentPossession { FragmentType = QuestFragmentType.StarCallerUnlock, Amount = 3 });
            });
            QuestManager quests = GenericManager<QuestManager>.Instance;

            Do("OnToggleQuestSummary");
            QuestSummaryRow row = UnityEngine.Object.FindObjectOfType<QuestSummaryRow>();
            Assert.Equal("Quest Title Star Caller Unlock", Text(row, "_questTitle"));
            Do("OnQuestSummaryRowTapped");
            QuestDetailPanel detail = UnityEngine.Object.FindObjectOfType<QuestDetailPanel>();
            Assert.Equal("Quest Detail Stage Button Start Quest", detail.QuestAdvanceButtonText.text);

            Do("OnAdvanceQuestPressed");
            Assert.Equal(QuestStatus.Started, quests.GetQuestStatus(QuestIdentifier.StarCallerUnlock));
            Assert.Equal(0, quests.GetFragmentsOwned(QuestFragmentType.StarCallerUnlock));
            Assert.Equal("Quest Detail Stage Button Battle", detail.QuestAdvanceButtonText.text);
            Assert.Equal("1/2", Text(row, "_progressText"));

            Do("OnAdvanceQuestPressed");
            Assert.Equal(QuestIdentifier.StarCallerUnlock, GenericManager<PlayerManager>.Instance.ActiveBattleQuest);
            Assert.True(Engine.RunUntil(() => GameHost.CurrentState == GameState.BeginBattle, 200), "left the Kingdom for the quest battle");
        }

        [Fact]
        public void AQuestStartsWithItsLevelAndFragmentsAndCompletesAfterItsStages()
        {
            ReturningPlayerInKingdom();
            QuestManager quests = GenericManager<QuestManager>.Instance;
            PlayerData player = GenericManager<PlayerManager>.Instance.PlayerData;
            const QuestIdentifier quest = QuestIdentifier.StarCallerUnlock;
            const QuestFragmentType fragment = QuestFragmentType.StarCallerUnlock;

            // Level 1: not listed, cannot start.
            quests.RefreshQuests();
            Assert.Empty(quests.GetTrackedQuests());
            Assert.False(quests.CanStartQuest(quest));

            // Level 2: listed; fragments still wanted, so chests drop them.
            player.PlayerLevel = 2;
            quests.RefreshQuests();
            Assert.Single(quests.GetTrackedQuests());
            Assert.False(quests.CanStartQuest(quest));
            Assert.True(quests.ShouldDropFragmentsFromChest());
            FragmentReward fragmentReward = GameHost.Assets.Get<FragmentReward>("Reward_StarCallerFragment");
            ChestLootTable chest = GameHost.Assets.Get<ChestLootTable>("ChestLootTable_1");
            Assert.Contains(fragmentReward, chest.GetRewards(12)); // every reward of the table, once each
            Assert.False(quests.UpdateFragments(fragment, -1));
            for (int i = 0; i < 3; i++)
            {
                fragmentReward.AddRewardToInventory();
            }
            Assert.False(quests.ShouldDropFragmentsFromChest());
            Assert.DoesNotContain(fragmentReward, chest.GetRewards(12));
            Assert.True(quests.CanStartQuest(quest));

            quests.AdvanceQuest(quest);
            Assert.Equal(0, quests.GetFragmentsOwned(fragment));
            Assert.False(quests.CanStartQuest(quest));
            Assert.False(quests.CanCompleteQuest(quest));

            // Two stages won (as the quest battles advance it), then completed for its rewards.
            quests.AdvanceQuest(quest);
            quests.AdvanceQuest(quest);
            Assert.True(quests.CanCompleteQuest(quest));
            GenericManager<ResourceManager>.Instance.GetResource(ResourceType.Gold, out int gold);
            quests.AdvanceQuest(quest);
            Assert.Equal(QuestStatus.Completed, quests.GetQuestStatus(quest));
            GenericManager<ResourceManager>.Instance.GetResource(ResourceType.Gold, out int goldAfter);
            Assert.Equal(gold + 100, goldAfter);
            Assert.Contains(GenericManager<InventoryManager>.Instance.InventoryData.Interiors, item => item.Interior == RoomInterior.StarCaller);
            Assert.True(GenericManager<PopupManager>.Instance.GenericRewardsPopup.gameObject.activeSelf);
            Assert.False(quests.CanStartQuest(quest)); // not repeatable
        }
    
        // ------------------------------------------------------------------ events

        [Fact]
        public void AnActiveEventShowsItsPopupOnEnteringTheKingdomWhoseStoreButtonOpensTheStoreOncePerFrequency()
        {
            ReturningPlayerInKingdom(eventJson: Event());
            EventPopup popup = ((EventPopup[])GameHost.Get(GenericManager<PopupManager>.Instance, "_eventPopups"))[0];
            Engine.Run(5);
            Assert.True(popup.gameObject.activeSelf);

            Do("press PopupManager/popupCanvas/EventPopup_Halloween/OpenStore"); // the store's bundle offer may show its own OpenStore
            Assert.True(Engine.RunUntil(() => GameHost.CurrentState == GameState.Store, 300), "the store opened");
            Assert.False(popup.gameObject.activeSelf);
            Assert.Equal(TimeManager.GetCurrentTime().Date, GenericManager<PlayerManager>.Instance.PlayerData.LastTimeShowedEventPopup.Date);

            Do("BackToKingdom");
            Assert.True(Engine.RunUntil(() => GameHost.CurrentState == GameState.Kingdom, 300), "back in the Kingdom");
            Engine.Run(5);
            Assert.False(popup.gameObject.activeSelf); // shown less than PopupFrequencyHours ago
        }

        [Fact]
        public void AnEventIsActiveInsideItsWindowForClientsOfItsVersionAndItsPopupWaitsForItsFrequency()
        {
            ReturningPlayerInKingdom();
            EventManager events = GenericManager<EventManager>.Instance;
            EventPopup popup = ((EventPopup[])GameHost.Get(GenericManager<PopupManager>.Instance, "_eventPopups"))[0];
            Assert.Null(events.GetActiveEvent()); // the shipped Halloween event has ended
            Assert.False(popup.gameObject.activeSelf);

            GameEvent Parse(string json) => Newtonsoft.Json.JsonConvert.DeserializeObject<EventWrapper>(json).Events[0];
            Assert.True(events.IsEventActive(Parse(Event())));
            Assert.False(events.IsEventActive(Parse(Event(start: "2099-01-01T00:00:00"))));
            Assert.False(events.IsEventActive(Parse(Event(end: "2026-11-07T00:00:00"))));
            Assert.True(events.IsEventActive(Parse(Event(minimumVersion: "1.6.9"))));
            Assert.False(events.IsEventActive(Parse(Event(minimumVersion: "1.8.0"))));
            Assert.False(events.IsEventActive(Parse(Event(minimumVersion: ""))));
            Assert.False(events.IsEventActive(Parse(Event(minimumVersion: "one"))));
            GameEvent debug = Parse(Event(end: "2026-11-07T00:00:00"));
            debug.DebugActive = true;
            Assert.True(events.IsEventActive(debug));

            PlayFab.PlayFabStandInServer.SetTitleData("Event", Event());
            GenericManager<PlayFabManager>.Instance.GetTitleData(null); // as the next login's title data would
            Engine.Run(10);
            events.Initialize();
            PlayerData player = GenericManager<PlayerManager>.Instance.PlayerData;
            player.LastTimeShowedEventPopup = TimeManager.GetCurrentTime().AddHours(-23);
            events.ShowEventPopup();
            Assert.False(popup.gameObject.activeSelf);
            player.LastTimeShowedEventPopup = TimeManager.GetCurrentTime().AddHours(-25);
            events.ShowEventPopup();
            Assert.True(popup.gameObject.activeSelf);
            Do("press PopupManager/popupCanvas/EventPopup_Halloween/ClosePopup"); // EventPopup.Active is static
        }
    
        // ------------------------------------------------------------------ leaderboard and challenges

        [Fact]
        public void TheLeaderboardListsThePlayersAndARowOffersTheChallengeThatStartsTheBattle()
        {
            ReturningPlayerInKingdom(rival: true);

            Do("GoToLeaderboard");
            Do("ToggleLeaderboardPanel");
            Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectsOfType<LeaderboardEntryRowBehaviour>().Length == 2, 100), "two rows");
            LeaderboardEntryRowBehaviour[] rows = UnityEngine.Object.FindObjectsOfType<LeaderboardEntryRowBehaviour>().OrderBy(row => row.Rank).ToArray();
            Assert.Equal("Rival4321", Text(rows[0], "_nameText"));
            Assert.Equal(GenericManager<PlayFabManager>.Instance.PlayFabId, rows[1].Entry.ThirdPartyID);
            Assert.Equal(new[] { "4", "0" }, rows.Select(row => Text(row, "_winStreakText")));
            Assert.StartsWith("Week ", ((TMP_Text)GameHost.Get(UnityEngine.Object.FindObjectOfType<LeaderboardTabController>(), "_titleRowTitle")).text);

            Do("OnChallengeClicked"); // the player's own row cannot be challenged
            ChallengePopup challenge = GenericManager<PopupManager>.Instance.ChallengePopup;
            Assert.True(Engine.RunUntil(() => challenge.gameObject.activeSelf, 100), "the challenge popup opened");
            Assert.Equal("Rival4321", challenge.InputField.text);
            Assert.Equal("5EC0ND0000000001", GenericManager<MatchmakingManager>.Instance.CachedOpponent.PlayerPlayFabId);

            Do("LoadBattle");
            Assert.Equal(NextGameState.ToChallenge, GenericManager<StateManager>.Instance.NextState);
            Assert.True(Engine.RunUntil(() => GameHost.CurrentState == GameState.Battle, 300), "the challenge battle started");

            // The auto battle against that castle ends, and the player goes back to the Kingdom.
            Do("BackToKingdom", 5000);
            Assert.True(Engine.RunUntil(() => InScene("Kingdom", GameState.Kingdom), 500), "back in the Kingdom");
        }

        [Fact]
        public void AChallengeByNameFindsThatPlayerAndANameNobodyHasGivesTheGamesError()
        {
            ReturningPlayerInKingdom(rival: true);
            ChallengePopup challenge = GenericManager<PopupManager>.Instance.ChallengePopup;
            challenge.ShowPopup(); // as the castle building screen's challenge button opens it

            Do("type ChallengeNameInput Nobody1234");
            Do("LoadBattle");
            ErrorMessagePopup error = GenericManager<PopupManager>.Instance.ErrorMessagePopup;
            Assert.True(Engine.RunUntil(() => error.gameObject.activeSelf, 100), "the error popup opened");
            Assert.Equal("Challenge Player Not Found", Text(error, "_displayMessage"));
            Assert.Null(GenericManager<MatchmakingManager>.Instance.CachedOpponent);

            Do("type ChallengeNameInput Rival4321");
            Do("LoadBattle");
            Assert.True(Engine.RunUntil(() => GenericManager<StateManager>.Instance.NextState == NextGameState.ToChallenge, 100), "the challenge starts");
            Assert.Equal("Rival4321", GenericManager<MatchmakingManager>.Instance.CachedOpponent.ThirdPartyName);
        }
    
        // ------------------------------------------------------------------ gauntlet

        internal static void LevelFourAndEventPopupSeen(PlayerData player)
        {
            player.PlayerLevel = 4;
            player.LastTimeShowedEventPopup = DateTime.UtcNow;
        }

        [Fact]
        public void DuringAGauntletEventTheGauntletPopupPlaysARewardedRunAndSetsTheServerTimer()
        {
            ReturningPlayerInKingdom(LevelFourAndEventPopupSeen, Event());
            KingdomCanvasController canvas = KingdomCanvasController.Instance;
            Assert.True(canvas.HalloweenGauntletButton.activeSelf);
            Assert.True(canvas.HalloweenGauntletNotificationIcon.activeSelf);

            Do("GauntletButtonPressed");
            GauntletPopupController popup = UnityEngine.Object.FindObjectOfType<GauntletPopupController>();
            Assert.Equal("Game Mode Play", Text(popup, "_buttonText"));
            Do("StartButtonPressed");

            Assert.True(Engine.RunUntil(() => GameHost.CurrentState == GameState.BeginBattle, 200), "left the Kingdom for the gauntlet");
            Assert.True(GenericManager<PlayerManager>.Instance.GauntletModeRewarded);
            Assert.Equal(0, (int)GenericManager<PlayerManager>.Instance.GetServerTimerTimeSpan(PlayerServerTimers.Gauntlet).Value.TotalMinutes);
            Assert.False(GenericManager<PlayerManager>.Instance.CanStartGauntletChallenge());
        }

        [Fact]
        public void TheGauntletWaitsForItsLevelAndEventAndOffersPracticeUntilItsTimerIs24HoursOld()
        {
            ReturningPlayerInKingdom(player => player.PlayerLevel = 4); // the shipped event has ended
            Assert.False(KingdomCanvasController.Instance.HalloweenGauntletButton.activeSelf);

            ReturningPlayerInKingdom(LevelFourAndEventPopupSeen, Event(), gauntletHoursAgo: 25);
            Assert.True(GenericManager<PlayerManager>.Instance.CanStartGauntletChallenge());

            ReturningPlayerInKingdom(player => { LevelFourAndEventPopupSeen(player); player.PlayerLevel = 3; }, Event());
            Assert.False(KingdomCanvasController.Instance.HalloweenGauntletButton.activeSelf);

            ReturningPlayerInKingdom(LevelFourAndEventPopupSeen, Event(), gauntletHoursAgo: 23);
            Assert.False(KingdomCanvasController.Instance.HalloweenGauntletNotificationIcon.activeSelf);
            Do("GauntletButtonPressed");
            GauntletPopupController popup = UnityEngine.Object.FindObjectOfType<GauntletPopupController>();
            Assert.Equal("Game Mode Practice", Text(popup, "_buttonText"));
            Assert.StartsWith("Gauntlet Mode Try Again In 59m", Text(popup, "_timer"));
            Do("StartButtonPressed");
            Assert.True(Engine.RunUntil(() => GameHost.CurrentState == GameState.BeginBattle, 200), "left the Kingdom for practice");
            Assert.False(GenericManager<PlayerManager>.Instance.GauntletModeRewarded);
        }
    
        // ------------------------------------------------------------------ first-time experience

        [Fact]
        public void ANewPlayerIsLedThroughTheFirstTimeExperienceToItsEndAndThenReturnsToTheKingdom()
        {
            string data = NewDataFolder();
            BootNewPlayerToTutorial(data);
            TutorialManager tutorial = GenericManager<TutorialManager>.Instance;

            Do("ContinueToKingdom", 300);
            Assert.True(Engine.RunUntil(() => GenericManager<DialogueManager>.Instance.DialogueRunning, 300), "KingdomTutorialDialogue1");
            for (int i = 0; i < 3; i++)
            {
                Do("press");
            }
            Assert.Equal(TutorialState.IndicateBuilding, tutorial.TutorialState);

            // The builder: the castle's blocks and weapon are in place, the weapons tab, KingdomTutorialDialogue2, back.
            Do("GoToBuilding", 300);
            Do("TabPressed(2)", 300);
            Do("press");
            Do("press");
            Assert.Equal(TutorialState.TapToBattle, tutorial.TutorialState);
            Do("GoToKingdom", 300);

            // The first auto battle; the finger points at BackToKingdom once it is over.
            Do("GoToAutoBattle", 300);
            Do("press TutorialFinger", 5000);
            Assert.Equal(TutorialState.ReturnToKingdomFromBattle, tutorial.TutorialState);
            Do("BackToKingdom", 300);
            Do("press", 600); // KingdomTutorialDialogue3

            // The first chest: the middle reward is free, the others bought with gems, then accepted.
            Do("GoToChest", 300);
            Do("OpenChest", 300);
            Do("SlotClick1", 300);
            Do("HardCurrencySpendingComponent0", 300);
            Do("Confirm", 300);
            Engine.Run(30);
            Do("HardCurrencySpendingComponent2", 300);
            Do("Confirm", 300);
            Do("AcceptRewards", 300);
            Do("ChestReturnToKingdom", 300);
            Do("ClosePopup", 600); // level 2
            Do("press", 300); // KingdomTutorialDialogue4

            // The farm built (5 s), KingdomTutorialDialogue5 and 6.
            Engine.Run(30);
            Do("KingdomButton", 300);
            Do("OnClick");
            Do("SubpanelAcceptClicked");
            Do("press", 300);
            BuildingController farm = KingdomStateManager.Instance.KingdomController.GetBuilding(BuildingType.Farm);
            Assert.True(Engine.RunUntil(() => tutorial.TutorialState == TutorialState.WaitingForFarm, 300), "farm built");
            Engine.Run(30);
            Do("press Farm");
            Do("SubpanelAcceptClicked");
            Assert.Equal(1, farm.BuildingData.Tier);
            Do("press", 300);
            Do("press");

            // The farm task, its gem time skip, its result and KingdomTutorialDialogue7.
            Do("press Farm");
            Do("OnClick");
            Do("SubpanelAcceptClicked");
            Assert.Equal(TutorialState.WaitingForHardCurrencyTimeSkip, tutorial.TutorialState); // the finger on the task's gem time skip
            Do("Pressed_TimeSkip");
            Do("Confirm");
            Assert.True(Engine.RunUntil(() => tutorial.TutorialState == TutorialState.WaitingForTaskResult && farm.ActiveJobReady(), 300), "task skipped");
            Engine.Run(20);
            Do("OnClick");
            Do("SubpanelAcceptClicked");
            for (int i = 0; i < 7; i++)
            {
                Do("press", 300);
            }
            Assert.Equal(TutorialState.EndOfTutorial, tutorial.TutorialState);
            Assert.Equal(0, GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial);

            // The next start is a returning player's.
            Engine.SetApplicationFocus(false);
            BootToKingdom(data);
            Assert.Equal(0, GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial);
        }
    
        [Fact]
        public void SkipStoryShowsWhenTheSkipStoryFeatureIsOnAndLeadsToTheKingdomTutorial()
        {
            BootNewPlayerToTutorial(NewDataFolder());
            Do("SkipStory");
            Assert.True(Engine.RunUntil(() => InScene("Kingdom", GameState.Kingdom), 600), "the Kingdom");
            Assert.Equal(1, GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial);
            Assert.True(Engine.RunUntil(() => GenericManager<DialogueManager>.Instance.DialogueRunning, 100), "KingdomTutorialDialogue1");

            Boot(NewDataFolder());
            PlayFab.PlayFabStandInServer.SetTitleData("Skip.Story", "{\"Status\":\"Enabled\",\"Data\":{\"DataSource\":\"Global\",\"SkipStory\":false}}");
            bool accepted = false;
            Assert.True(Engine.RunUntil(() => accepted = accepted || GameHost.Tap("AcceptPrivacyPolicy"), 1000), "privacy policy shown");
            Assert.True(Engine.RunUntil(() => InScene("Tutorial", GameState.Tutorial), 3000), "reached the Tutorial");
            Assert.False(GameHost.Tap("SkipStory"));
        }
    }
}
