using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityUtilities;

namespace SiegeCastles.Host
{
    /// <summary>
    /// The Kingdom's quest tracker and quest detail panel, the gauntlet popup, the leaderboard's tab with its rows,
    /// and the event popups, as their prefabs hold them; and the prefabs these instantiate (the tracker's quest row,
    /// the detail panel's stage icon, the leaderboard row). Buttons are named after the method they call.
    /// </summary>
    public static partial class Scenes
    {
        public const string QuestSummaryRowPrefab = "QuestSummaryRow";
        public const string LeaderboardEntryRowPrefab = "LeaderboardEntryRow";

        /// <summary>The event popups the PopupManager holds, one per EventID of the title's events.</summary>
        private static readonly string[] s_eventIds = { "Halloween" };

        /// <summary>
        /// Registers the quest and leaderboard prefabs. QuestDataStore.QuestDetailProgressDisplayIconPrefab names
        /// "QuestDetailProgressDisplayIcon", so this runs before the data is loaded.
        /// </summary>
        public static void RegisterQuestPrefabs()
        {
            GameObject icon = Engine.CreatePrefab("QuestDetailProgressDisplayIcon", typeof(RectTransform));
            GameHost.Fill(icon.AddComponent<QuestDetailProgressDisplayIcon>());
            GameHost.AddPrefab(icon);

            GameObject row = Engine.CreatePrefab(QuestSummaryRowPrefab, typeof(RectTransform));
            QuestSummaryRow questRow = row.AddComponent<QuestSummaryRow>();
            GameHost.MakeButton("OnQuestSummaryRowTapped", row.transform, questRow.OnQuestSummaryRowTapped);
            GameHost.Fill(questRow);
            GameHost.AddPrefab(row);

            GameObject entry = Engine.CreatePrefab(LeaderboardEntryRowPrefab, typeof(RectTransform));
            LeaderboardEntryRowBehaviour entryRow = entry.AddComponent<LeaderboardEntryRowBehaviour>();
            // The row's own Awake wires its challenge button to OnChallengeClicked.
            GameObject challenge = GameHost.Make("OnChallengeClicked", entry.transform, ui: true);
            challenge.AddComponent<Image>();
            GameHost.Set(entryRow, "_challengeButton", challenge.AddComponent<Button>());
            GameHost.Fill(entryRow);
            GameHost.AddPrefab(entry);
        }

        /// <summary>
        /// The DialogueManager's story canvas: a dialogue box on the left, in the middle and on the right, and an avatar
        /// (portrait, name, frame) on each side for its AvatarController.
        /// </summary>
        private static void BuildStoryCanvas(GameObject dialogue)
        {
            GameObject story = GameHost.Make("StoryCanvas", dialogue.transform, ui: true);
            story.AddComponent<Canvas>();
            DialogueManager manager = dialogue.GetComponent<DialogueManager>();
            GameHost.Set(manager, "_storyCanvas", story);
            foreach (Position position in new[] { Position.Left, Position.Middle, Position.Right })
            {
                DialogueBox box = GameHost.Make(position + "DialogueBox", story.transform, ui: true).AddComponent<DialogueBox>();
                GameHost.Set(box, "_text", GameHost.Make("Text", box.transform, ui: true).AddComponent<TextMeshProUGUI>());
                GameHost.Set(manager, "_" + position.ToString().ToLowerInvariant() + "Dialogue", box);
            }
            foreach (Position side in new[] { Position.Left, Position.Right })
            {
                DialogueAvatar avatar = GameHost.Make(side + "Avatar", story.transform, ui: true).AddComponent<DialogueAvatar>();
                GameHost.Set(avatar, "_frame", GameHost.Make("Frame", avatar.transform, ui: true));
                GameHost.Set(avatar, "_portrait", GameHost.Make("Portrait", avatar.transform, ui: true).AddComponent<Image>());
                GameHost.Set(avatar, "_name", GameHost.Make("Name", avatar.transform, ui: true).AddComponent<TextMeshProUGUI>());
                GameHost.Set(avatar, "_darken", 0.5f);
                GameHost.Set(dialogue.GetComponent<AvatarController>(), "_" + side.ToString().ToLowerInvariant() + "Avatar", avatar);
            }
        }

        /// <summary>The quest panels, the gauntlet popup and the leaderboard tab of the Kingdom, and the event popups.</summary>
        private static void BuildQuestsEventsAndLeaderboard(KingdomCanvasController kingdomCanvas, LeaderboardPanelController leaderboard)
        {
            // The quest tracker: its toggle opens the summary panel that holds a row per tracked quest.
            QuestSummaryPanel summary = (QuestSummaryPanel)GameHost.Get(kingdomCanvas, "_questSummaryPanel");
            GameObject summaryPanel = (GameObject)GameHost.Get(summary, "_summaryPanel");
            ((RectTransform)GameHost.Get(summary, "_questSummaryRowsRoot")).SetParent(summaryPanel.transform, false);
            GameHost.Set(summary, "_questSummaryRowPrefab", GameHost.Prefab(QuestSummaryRowPrefab));
            GameHost.MakeButton("OnToggleQuestSummary", summary.transform, summary.OnToggleQuestSummary);
            GameHost.MakeButton("OnQuestSummaryPanelTapped", summaryPanel.transform, summary.OnQuestSummaryPanelTapped);

            // The quest detail panel with its content for multistage battle quests.
            QuestDetailPanel detail = (QuestDetailPanel)GameHost.Get(kingdomCanvas, "_questDetailPopup");
            QuestDetailPanelMultistageBattle multistage = GameHost.Add<QuestDetailPanelMultistageBattle>("QuestDetailPanelMultistageBattle", detail.transform);
            GameHost.Set(detail, "_questDetailControllers", new List<QuestDetailPanelContentBase> { multistage });
            Transform fragmentsRoot = ((GameObject)GameHost.Get(multistage, "_fragmentsCollectedRoot")).transform;
            ((TextMeshProUGUI)GameHost.Get(multistage, "_fragmentsOwned")).transform.SetParent(fragmentsRoot, false);
            ((TextMeshProUGUI)GameHost.Get(multistage, "_fragmentsRemaining")).transform.SetParent(fragmentsRoot, false);
            ((GameObject)GameHost.Get(multistage, "_stageProgressIconContainer")).transform.SetParent(((GameObject)GameHost.Get(multistage, "_stageProgressDisplay")).transform, false);
            detail.QuestAdvanceButton.name = "OnAdvanceQuestPressed";
            detail.QuestAdvanceButton.onClick.AddListener(detail.OnAdvanceQuestPressed);
            detail.QuestAdvanceButtonText.transform.SetParent(detail.QuestAdvanceButton.transform, false);
            GameHost.MakeButton("ClosePopup", detail.transform, detail.ClosePopup);

            // The gauntlet popup: its start button plays (rewarded) or practices.
            GauntletPopupController gauntlet = (GauntletPopupController)GameHost.Get(kingdomCanvas, "_gauntletPopupController");
            Button start = (Button)GameHost.Get(gauntlet, "_startButton");
            start.name = "StartButtonPressed";
            start.onClick.AddListener(gauntlet.StartButtonPressed);
            ((TextMeshProUGUI)GameHost.Get(gauntlet, "_buttonText")).transform.SetParent(start.transform, false);
            GameHost.MakeButton("ClosePopup", gauntlet.transform, gauntlet.ClosePopup);

            // The leaderboard's best-winstreak tab, in the master panel that ToggleLeaderboardPanel opens.
            GameObject master = (GameObject)GameHost.Get(leaderboard, "_leaderboardMasterPanel");
            GameObject tabsObject = GameHost.Make("LeaderboardTabs", master.transform, ui: true);
            GameObject tabObject = GameHost.Make("BestWinstreakTab", tabsObject.transform, ui: true);
            Canvas tabCanvas = tabObject.AddComponent<Canvas>();
            tabObject.AddComponent<GraphicRaycaster>();
            LeaderboardTabController tab = tabObject.AddComponent<LeaderboardTabController>();
            GameObject content = GameHost.Make("LeaderboardContent", tabObject.transform, ui: true);
            GameHost.Set(tab, "_tabCanvas", tabCanvas);
            GameHost.Set(tab, "_contentPanel", content);
            GameHost.Set(tab, "ScrollViewContent", (RectTransform)GameHost.Make("LeaderboardRows", content.transform, ui: true).transform);
            GameHost.Set(tab, "_titleRowTitle", GameHost.Make("LeaderboardTitleRow", content.transform, ui: true).AddComponent<TextMeshProUGUI>());
            GameHost.Set(tab, "LeaderboardEntryRowPrefab", GameHost.Prefab(LeaderboardEntryRowPrefab));
            GameHost.Fill(tab);
            LeaderboardPanelTabController tabs = tabsObject.AddComponent<LeaderboardPanelTabController>();
            GameHost.Set(tabs, "_allTabsList", new List<LeaderboardTabController> { tab });

            // The event popups of the PopupManager (which lives on from the boot scene): made once.
            PopupManager popups = GenericManager<PopupManager>.Instance;
            if (popups != null && ((EventPopup[])GameHost.Get(popups, "_eventPopups")).Length == 0)
            {
                var eventPopups = new List<EventPopup>();
                foreach (string eventId in s_eventIds)
                {
                    GameObject popupObject = GameHost.Make("EventPopup_" + eventId, ((Canvas)GameHost.Get(popups, "_popupCanvas")).transform, ui: true);
                    popupObject.SetActive(false);
                    EventPopup eventPopup = popupObject.AddComponent<EventPopup>();
                    eventPopup.EventID = eventId;
                    GameObject title = GameHost.Make("EventTitle", popupObject.transform, ui: true);
                    title.AddComponent<TextMeshProUGUI>();
                    GameHost.Set(title.AddComponent<TMProToLocalizedSimple>(), "_localizationKey", Enum.Parse(typeof(LocalizationKey), "EventTitle" + eventId));
                    GameHost.Fill(eventPopup);
                    eventPopups.Add(eventPopup);
                }
                GameHost.Set(popups, "_eventPopups", eventPopups.ToArray());
            }
        }
    }
}
