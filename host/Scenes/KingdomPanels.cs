using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace SiegeCastles.Host
{
    /// <summary>
    /// The kingdom's building and task panels, as the Kingdom scene and its card prefabs hold them: the building list
    /// with BuildingSlotCardController cards (toggled by the KingdomButton's PanelControlButton), the task list with
    /// TaskSlotCardController cards (Normal and Weighted groups; a built building pressed on the island opens it), the confirmation and completed panels of
    /// BuildingPanelMasterController (BuildingPanelController, ManagePanelController with its WorkersSlotPanel), the
    /// cards' gem time skip (HardCurrencyTimeSkip with its HardCurrencySpendingComponent), and the credits' way back.
    /// Buttons are named after the method they call.
    /// </summary>
    public static partial class Scenes
    {
        private static void BuildKingdomPanels(BuildingPanelMasterController panelMaster, KingdomBuildingsListController buildingsList,
            KingdomTaskListController taskList, GameObject kingdomButton, CreditsManager credits, GameObject creditsCanvas)
        {
            // The building list, toggled by the KingdomButton.
            ClearPlaceholders(buildingsList);
            buildingsList.ScrollPanel1 = Scroll("BuildingsScrollView", buildingsList.transform);
            buildingsList.CardPrefab = BuildingSlotCardPrefab();
            GameHost.MakeButton("ClosePanel", buildingsList.transform, buildingsList.ClosePanel);
            GameHost.Fill(buildingsList);

            PanelControlButton kingdomPanelButton = kingdomButton.AddComponent<PanelControlButton>();
            kingdomPanelButton.ElementsToControl.Add(buildingsList.gameObject);
            GameHost.Set(kingdomPanelButton, "ActionToElements", UIAction.Toggle);
            kingdomButton.GetComponent<Button>().onClick.AddListener(kingdomPanelButton.Clicked);

            // The task list of a built building: Normal jobs in the first scroll view, Weighted (Tavern) offers in the second
            // with the re-draw timer and its button.
            ClearPlaceholders(taskList);
            taskList.ScrollPanel1 = Scroll("TasksScrollView", taskList.transform);
            taskList.ScrollPanel2 = Scroll("WeightedTasksScrollView", taskList.transform);
            taskList.RerollPanel = GameHost.Make("RerollPanel", taskList.transform, ui: true).transform;
            Button reroll = GameHost.MakeButton("RerollCards", taskList.RerollPanel, taskList.RerollCards);
            GameHost.Set(taskList, "_timeSkipButton", reroll);
            GameHost.Set(taskList, "_timeSkipDisplay", TimeDisplay("RerollTimer", taskList.RerollPanel, null));
            taskList.CardPrefab = TaskSlotCardPrefab();
            GameHost.Set(taskList, "_targetBuildingName", Text("BuildingName", taskList.transform));
            GameHost.Set(taskList, "_leftCycleButton", GameHost.MakeButton("CycleBuildingsBack", taskList.transform, () => taskList.CycleBuildings(false)).gameObject);
            GameHost.Set(taskList, "_rightCycleButton", GameHost.MakeButton("CycleBuildingsForward", taskList.transform, () => taskList.CycleBuildings(true)).gameObject);
            GameHost.Set(taskList, "_extraJob", GameHost.Assets.Get<JobSettings>("Job_FarmJobSlow1"));
            GameHost.MakeButton("ClosePanel", taskList.transform, taskList.ClosePanel);
            GameHost.Fill(taskList);

            // The panels BuildingPanelMasterController opens.
            foreach (string field in new[] { "_buildingConfirmationPanel", "_buildingCompletedPanel" })
            {
                BuildingPanel((BuildingPanelController)GameHost.Get(panelMaster, field), panelMaster);
            }
            ManagePanel((ManagePanelController)GameHost.Get(panelMaster, "_taskConfirmationPanel"), panelMaster, withWorkers: true);
            ManagePanel((ManagePanelController)GameHost.Get(panelMaster, "_taskCompletedPanel"), panelMaster, withWorkers: false);

            // The credits' way back to the kingdom.
            GameHost.MakeButton("BackToKingdom", creditsCanvas.transform, credits.BackToKingdom);
        }

        /// <summary>The confirmation or completed panel of a building: name, description, reward, price, time, stars, icon.</summary>
        private static void BuildingPanel(BuildingPanelController panel, BuildingPanelMasterController panelMaster)
        {
            ClearPlaceholders(panel);
            Transform root = panel.transform;
            AcceptButton(panel, panelMaster);
            GameHost.MakeButton("SubpanelExitClicked", root, panelMaster.SubpanelExitClicked);
            GameHost.Set(panel, "_targetBuildingName", Text("BuildingName", root));
            GameHost.Set(panel, "_targetBuildingDescription", Text("BuildingDescription", root));
            GameHost.Set(panel, "_targetBuildingRewardText", Text("BuildingReward", root));
            GameHost.Set(panel, "_targetBuildingUpgradePriceText", Text("UpgradePrice", root));
            GameHost.Set(panel, "_targetBuildingUpgradeTimeText", Text("UpgradeTime", root));
            GameHost.Set(panel, "_starBar", StarBar(root));
            GameHost.Set(panel, "_targetBuildingIcon", GameHost.Make("BuildingIcon", root, ui: true).AddComponent<Image>());
            GameHost.Fill(panel);
        }

        /// <summary>The confirmation panel of a task (with the worker slots and the time or odds they give) or its result panel.</summary>
        private static void ManagePanel(ManagePanelController panel, BuildingPanelMasterController panelMaster, bool withWorkers)
        {
            ClearPlaceholders(panel);
            Transform root = panel.transform;
            AcceptButton(panel, panelMaster);
            GameHost.MakeButton("SubpanelExitClicked", root, panelMaster.SubpanelExitClicked);
            GameHost.Set(panel, "_targetTaskName", Text("TaskName", root));
            GameHost.Set(panel, "_targetTaskDescription", Text("TaskDescription", root));
            GameHost.Set(panel, "_targetTaskResultDescription", Text("TaskResultDescription", root));
            GameHost.Set(panel, "_starBar", StarBar(root));
            GameHost.Set(panel, "_rewardIcon", GameHost.Make("RewardIcon", root, ui: true).AddComponent<Image>());
            GameHost.Set(panel, "_rewardText", Text("RewardText", root));
            GameHost.Set(panel, "_returnedWorkers", Text("ReturnedWorkers", root));
            GameHost.Set(panel, "_workersSlotPanelText", Text("WorkersSlotPanelText", root));
            GameHost.Set(panel, "_workersInfoPanelNormal", WorkersInfo("WorkersInfoNormal", root));
            GameHost.Set(panel, "_workersInfoPanelTavern", WorkersInfo("WorkersInfoTavern", root));
            GameHost.Set(panel, "_content", GameHost.Make("Content", root, ui: true).AddComponent<ContentSizeFitter>());
            if (withWorkers)
            {
                GameObject slots = GameHost.Make("WorkersSlotPanel", root, ui: true);
                WorkersSlotPanel workers = slots.AddComponent<WorkersSlotPanel>();
                GameHost.Set(workers, "_workersValue", Text("WorkersValue", slots.transform));
                GameHost.Set(workers, "_workersIcons", Enumerable.Range(1, 5).Select(i => GameHost.Make("Worker" + i, slots.transform, ui: true).AddComponent<Image>()).ToArray());
                Button toggle = GameHost.MakeButton("ToggleWorker", slots.transform, workers.ToggleWorker);
                GameHost.Set(workers, "_toggleButton", toggle);
                GameHost.Set(workers, "_toggleIcon", GameHost.Make("Icon", toggle.transform, ui: true).AddComponent<Image>());
                Button remove = GameHost.MakeButton("RemoveWorker", slots.transform, workers.RemoveWorker);
                GameHost.Set(workers, "_removeButton", remove);
                GameHost.Set(workers, "_removeIcon", GameHost.Make("Icon", remove.transform, ui: true).AddComponent<Image>());
                GameHost.Set(panel, "_workersSlotPanel", workers);
            }
            GameHost.Fill(panel);
        }

        private static void AcceptButton(PanelControllerBase panel, BuildingPanelMasterController panelMaster)
        {
            Button accept = GameHost.MakeButton("SubpanelAcceptClicked", panel.transform, panelMaster.SubpanelAcceptClicked);
            GameHost.Set(panel, "_acceptButton", accept);
            GameHost.Set(panel, "_acceptButtonImage", accept.GetComponent<Image>());
            GameHost.Set(panel, "_buttonIsActiveColor", Color.white);
            GameHost.Set(panel, "_buttonIsDeActiveColor", Color.grey);
        }

        // ------------------------------------------------------------------ card prefabs

        /// <summary>The building card: its top is the button (OnClick); its bottom holds the timer and the gem time skip.</summary>
        private static GameObject BuildingSlotCardPrefab()
        {
            GameObject prefab = Engine.CreatePrefab("BuildingSlotCard", typeof(RectTransform));
            BuildingSlotCardController card = prefab.AddComponent<BuildingSlotCardController>();
            CardParts(card, prefab.transform);
            GameObject notification = GameHost.Make("TierUpgradeNotification", prefab.transform, ui: true);
            GameHost.Set(card, "_tierUpgradeNotification", notification);
            GameHost.Set(card, "_tierUpgradeNotificationText", Text("Text", notification.transform));
            GameHost.Set(card.HardCurrencyTimeSkip, "_buildingSlot", card);
            return prefab;
        }

        private static GameObject TaskSlotCardPrefab()
        {
            GameObject prefab = Engine.CreatePrefab("TaskSlotCard", typeof(RectTransform));
            TaskSlotCardController card = prefab.AddComponent<TaskSlotCardController>();
            CardParts(card, prefab.transform);
            GameHost.Set(card.HardCurrencyTimeSkip, "_taskSlot", card);
            return prefab;
        }

        private static void CardParts(SlotCardControllerBase card, Transform root)
        {
            Button top = GameHost.MakeButton("OnClick", root, card.OnClick);
            card.CardTop = (RectTransform)top.transform;
            GameHost.Set(card, "_cardName", Text("CardName", top.transform));
            GameHost.Set(card, "_description", Text("Description", top.transform));
            GameHost.Set(card, "_cardIcon", GameHost.Make("CardIcon", top.transform, ui: true).AddComponent<Image>());
            GameHost.Set(card, "_starBar", StarBar(top.transform));
            GameObject stateBase = GameHost.Make("StateBase", top.transform, ui: true);
            GameHost.Set(card, "_stateBase", stateBase.transform);
            GameHost.Set(card, "_stateIcon", GameHost.Make("StateIcon", stateBase.transform, ui: true).AddComponent<Image>());
            GameHost.Set(card, "_stateAnimator", stateBase.AddComponent<Animator>());
            GameHost.Set(card, "_restrictedIcon", GameHost.Make("RestrictedIcon", top.transform, ui: true).AddComponent<Image>());
            GameHost.Set(card, "_greenFill", GameHost.Make("GreenFill", top.transform, ui: true).AddComponent<Image>());

            GameObject bottom = GameHost.Make("CardBottom", root, ui: true);
            card.CardBottom = (RectTransform)bottom.transform;
            // The gem time skip: HardCurrencySpendingComponent's purchase button (its listener is Pressed, named as the store names its own), shown by the timer while time remains.
            GameObject timeSkipObject = GameHost.Make("Pressed_TimeSkip", bottom.transform, ui: true);
            Image timeSkipImage = timeSkipObject.AddComponent<Image>();
            Button timeSkipButton = timeSkipObject.AddComponent<Button>();
            timeSkipButton.targetGraphic = timeSkipImage;
            HardCurrencySpendingComponent spending = timeSkipObject.AddComponent<HardCurrencySpendingComponent>();
            GameHost.Set(spending, "_purchaseButton", timeSkipButton);
            GameHost.Set(spending, "_buttonText", Text("Price", timeSkipObject.transform));
            GameHost.Set(spending, "_enoughHardCurrencyColor", Color.white);
            GameHost.Set(spending, "_notEnoughHardCurrencyColor", Color.red);
            HardCurrencyTimeSkip timeSkip = timeSkipObject.AddComponent<HardCurrencyTimeSkip>();
            GameHost.Set(timeSkip, "_hardCurrencySpending", spending);
            card.HardCurrencyTimeSkip = timeSkip;
            timeSkipObject.SetActive(false);
            GameHost.Set(card, "_timeDisplay", TimeDisplay("TimeDisplay", bottom.transform, timeSkipButton));
        }

        // ------------------------------------------------------------------ widgets

        // Text(name, parent), a TextMeshProUGUI on a new object, is the one all the scene builders share (Scenes.Text).

        private static ScrollRect Scroll(string name, Transform parent)
        {
            ScrollRect scroll = GameHost.Make(name, parent, ui: true).AddComponent<ScrollRect>();
            scroll.content = (RectTransform)GameHost.Make("Content", scroll.transform, ui: true).transform;
            return scroll;
        }

        private static TimeDisplayController TimeDisplay(string name, Transform parent, Button timeSkipButton)
        {
            TimeDisplayController display = GameHost.Make(name, parent, ui: true).AddComponent<TimeDisplayController>();
            GameHost.Set(display, "_timeDisplayText", Text("Time", display.transform));
            GameHost.Set(display, "_noMoreTimeRemainingMessage", "");
            GameHost.Set(display, "_timeSkipButton", timeSkipButton);
            return display;
        }

        /// <summary>Five stars and the sprites by StarType (Empty, Tier1..Tier5).</summary>
        private static StarBarController StarBar(Transform parent)
        {
            StarBarController bar = GameHost.Make("StarBar", parent, ui: true).AddComponent<StarBarController>();
            GameHost.Set(bar, "_stars", Enumerable.Range(1, 5).Select(i => GameHost.Make("Star" + i, bar.transform, ui: true).AddComponent<Image>()).ToList());
            GameHost.Set(bar, "_sprites", new[] { "Empty", "Tier1", "Tier2", "Tier3", "Tier4", "Tier5" }
                .Select(star => GameHost.Assets.Get<Sprite>("Star_" + star)).ToList());
            return bar;
        }

        private static WorkersInfoPanel WorkersInfo(string name, Transform parent)
        {
            WorkersInfoPanel info = GameHost.Make(name, parent, ui: true).AddComponent<WorkersInfoPanel>();
            GameHost.Set(info, "_icon", GameHost.Make("Icon", info.transform, ui: true).AddComponent<Image>());
            GameHost.Set(info, "_count", Text("Count", info.transform));
            GameHost.Set(info, "_fill", GameHost.Make("Fill", info.transform, ui: true).AddComponent<Image>());
            GameHost.Set(info, "_text", Text("Text", info.transform));
            GameHost.Set(info, "_time", Text("Time", info.transform));
            return info;
        }

        /// <summary>
        /// Takes back the blank placeholders that filled a panel made before its parts were built: its references to objects
        /// under it are emptied and those objects destroyed, so that the panel holds only the parts built here.
        /// </summary>
        private static void ClearPlaceholders(Component panel)
        {
            for (System.Type t = panel.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(panel);
                    GameObject placeholder = value is Component component && component != null ? component.gameObject : value as GameObject;
                    if (placeholder != null && placeholder != panel.gameObject && placeholder.transform.IsChildOf(panel.transform))
                    {
                        field.SetValue(panel, null);
                        Object.Destroy(placeholder);
                    }
                }
            }
        }
    }
}
