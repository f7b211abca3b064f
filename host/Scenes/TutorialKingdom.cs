using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace SiegeCastles.Host
{
    /// <summary>
    /// The "Tutorial" and "Kingdom" scenes, and the prefabs the kingdom instantiates (the themed island
    /// with its BuildingControllers, and the building views by tier).
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>IslandThemeData.ThemedKingdomPrefab names: "KingdomIsland_Grass", "KingdomIsland_Winter", "KingdomIsland_Autumn".</summary>
        public const string KingdomIslandPrefix = "KingdomIsland_";

        /// <summary>Names for KingdomDataStore.*ThemeBuildingPrefabs (RawPrefabList.GameObjects): "KingdomBuilding_Farm", … one per BuildingType, used for every tier.</summary>
        public const string KingdomBuildingPrefix = "KingdomBuilding_";

        private static readonly BuildingType[] s_buildingTypes =
            Enum.GetValues(typeof(BuildingType)).Cast<BuildingType>().Where(t => t != BuildingType.None && t != BuildingType.Castle).ToArray();

        /// <summary>
        /// Registers the kingdom prefabs. The shipped data names them (IslandThemeData.ThemedKingdomPrefab,
        /// RawPrefabList.GameObjects), so this runs before the data is loaded.
        /// </summary>
        public static void RegisterKingdomPrefabs()
        {
            foreach (BuildingType type in s_buildingTypes)
            {
                GameObject view = Engine.CreatePrefab(KingdomBuildingPrefix + type, typeof(SpriteRenderer));
                GameHost.AddPrefab(view);
            }

            foreach (IslandTheme theme in new[] { IslandTheme.Grass, IslandTheme.Winter, IslandTheme.Autumn })
            {
                GameObject island = Engine.CreatePrefab(KingdomIslandPrefix + theme, typeof(SpriteRenderer));
                for (int i = 0; i < s_buildingTypes.Length; i++)
                {
                    BuildingType type = s_buildingTypes[i];
                    GameObject slot = GameHost.Make(type.ToString(), island.transform);
                    // A row of building plots, 6 units apart, under the castle (which stands at the origin).
                    slot.transform.localPosition = new Vector3(-27f + 6f * i, -10f, 0f);
                    BoxCollider2D touch = slot.AddComponent<BoxCollider2D>();
                    touch.size = new Vector2(4f, 4f);
                    touch.isTrigger = true;
                    BuildingController controller = slot.AddComponent<BuildingController>();
                    controller.BuildingType = type;
                    SpriteRenderer flag = GameHost.Make("JobReadyFlag", slot.transform).AddComponent<SpriteRenderer>();
                    flag.enabled = false;
                    GameHost.Set(controller, "_jobReadyFlag", flag);
                }
                GameHost.AddPrefab(island);
            }
        }

        // ------------------------------------------------------------------ Tutorial

        /// <summary>
        /// The first-time "Tutorial" scene. Only Scripts/Tutorial/Manager acts in GameState.BeginTutorial/Tutorial/ExitTutorial:
        /// it moves BeginTutorial → Tutorial once the fade has ended, and its ContinueToKingdom button leads to ExitTutorial and
        /// the "Kingdom" scene, where TutorialKingdomManagerFirstTime runs the first-time experience.
        /// The scene also holds the intro battle's TutorialBattleManagerFirstTime, whose Update acts only in the Begin/Battle/
        /// ExitBattle states (never entered here); its SkipStory/SkipTutorial buttons end the scene the same way
        /// (BackToKingdom → NextState ToKingdom, which Manager handles).
        /// </summary>
        private static void BuildTutorial()
        {
            Manager manager = GameHost.Add<Manager>("Manager");

            Canvas canvas = UiRoot("TutorialCanvas");
            GameHost.MakeButton("ContinueToKingdom", canvas.transform, manager.ContinueToKingdom);

            // The tutorial canvas animation (TutorialCanvasManager cancels it on a click unless it idles).
            GameObject tutorialCanvasObject = GameHost.Make("TutorialCanvasManager", canvas.transform, ui: true);
            Animator tutorialAnimator = tutorialCanvasObject.AddComponent<Animator>();
            tutorialAnimator.AddState("TutorialIdle", 1f, "TutorialIdle");
            tutorialAnimator.AddState("Tutorial", 3f, "Tutorial", "TutorialIdle");
            tutorialAnimator.AddTransition("CancelTutorial", "TutorialIdle");
            TutorialCanvasManager tutorialCanvas = tutorialCanvasObject.AddComponent<TutorialCanvasManager>();
            tutorialCanvas.TutorialCanvas = tutorialCanvasObject;
            GameHost.Set(tutorialCanvas, "_tutorialAnim", tutorialAnimator);
            GameHost.Fill(tutorialCanvas);

            // The intro battle manager, inert in the Tutorial states; only the fields its Awake and skip buttons reach.
            GameObject battleObject = GameHost.Make("TutorialBattleManagerFirstTime");
            TutorialBattleManagerFirstTime battle = battleObject.AddComponent<TutorialBattleManagerFirstTime>();
            GameObject skipTutorialCanvas = GameHost.Make("SkipTutorialCanvas", canvas.transform, ui: true);
            GameHost.MakeButton("SkipTutorial", skipTutorialCanvas.transform, battle.SkipTutorial);
            GameObject skipStoryCanvas = GameHost.Make("SkipStoryCanvas", canvas.transform, ui: true);
            GameHost.MakeButton("SkipStory", skipStoryCanvas.transform, battle.SkipStory);
            GameHost.Set(battle, "_skipTutorialCanvas", skipTutorialCanvas);
            GameHost.Set(battle, "_skipStoryCanvas", skipStoryCanvas);
            GameHost.Set(battle, "_castleTextAssets", GameHost.Assets.FirstOfType(typeof(CastleTextAssets)));
            GameHost.Set(battle, "_prefabList", GameHost.Assets.FirstOfType(typeof(PrefabList)));
        }

        // ------------------------------------------------------------------ Kingdom

        /// <summary>
        /// The "Kingdom" scene: KingdomStateManager (BeginKingdom → Kingdom → ExitKingdom), the island with its buildings
        /// (KingdomController), the player's castle, the kingdom canvas with its buttons and panels, the resource HUD,
        /// the options, leaderboard, credits, store and chest views, and the first-time tutorial manager.
        /// Objects are created in the order Unity would wake them (UIMasterController and the panel masters first).
        /// </summary>
        private static void BuildKingdom()
        {

            // Masters that others reach in Awake/OnEnable.
            UIMasterController uiMaster = GameHost.Add<UIMasterController>("UIMasterController");

            BuildingPanelMasterController panelMaster = GameHost.Make("BuildingPanelMaster").AddComponent<BuildingPanelMasterController>();
            GameHost.Set(panelMaster, "_buildingConfirmationPanel", InactivePanel<BuildingPanelController>("BuildingConfirmationPanel", panelMaster.transform));
            GameHost.Set(panelMaster, "_buildingCompletedPanel", InactivePanel<BuildingPanelController>("BuildingCompletedPanel", panelMaster.transform));
            GameHost.Set(panelMaster, "_taskConfirmationPanel", InactivePanel<ManagePanelController>("TaskConfirmationPanel", panelMaster.transform));
            GameHost.Set(panelMaster, "_taskCompletedPanel", InactivePanel<ManagePanelController>("TaskCompletedPanel", panelMaster.transform));

            // The player's castle, loaded by KingdomStateManager.Awake from the saved blueprint.
            GameObject castleObject = GameHost.Make("PlayerCastle");
            castleObject.transform.position = new Vector3(0f, -8f, 0f);
            Castle castle = castleObject.AddComponent<Castle>();
            castle.PrefabList = (PrefabList)GameHost.Assets.FirstOfType(typeof(PrefabList));
            castle.CastleFileSavingSlots = (CastleFileSavingSlots)GameHost.Assets.FirstOfType(typeof(CastleFileSavingSlots));
            castle.GlobalEffects = new Effects();
            castle.CastleDirection = CastleDirection.LeftToRight;
            castle.ClearRoomData();
            Transform tapHereToBuildPoint = GameHost.Make("TapHereToBuild", castleObject.transform).transform;

            // The kingdom canvas: the master group with the kingdom buttons, the list panels, notification dots.
            Canvas kingdomCanvasRoot = UiRoot("KingdomCanvas");
            KingdomCanvasController kingdomCanvas = kingdomCanvasRoot.gameObject.AddComponent<KingdomCanvasController>();

            GameObject masterGroup = GameHost.Make("MasterGroup", kingdomCanvasRoot.transform, ui: true);
            Animator masterAnimator = masterGroup.AddComponent<Animator>();
            masterAnimator.AddState("Shown", 1f, "Shown");
            masterAnimator.AddState("Hidden", 1f, "Hidden");
            masterAnimator.AddTransition("Hide", "Hidden");
            masterAnimator.AddTransition("Show", "Shown");
            GameHost.Set(kingdomCanvas, "_masterGroupAnimator", masterAnimator);

            KingdomBuildingsListController buildingsList = InactivePanel<KingdomBuildingsListController>("KingdomBuildingsList", kingdomCanvasRoot.transform);
            KingdomTaskListController taskList = InactivePanel<KingdomTaskListController>("KingdomTaskList", kingdomCanvasRoot.transform);
            kingdomCanvas.KingdomBuildingsListController = buildingsList;
            kingdomCanvas.KingdomTaskListController = taskList;

            Workshop workshop = GameHost.Make("Workshop", kingdomCanvasRoot.transform, ui: true).AddComponent<Workshop>();
            workshop.gameObject.SetActive(false);
            GameHost.Set(kingdomCanvas, "_workshop", workshop);
            GameHost.Set(kingdomCanvas, "_gauntletPopupController", InactivePanel<GauntletPopupController>("GauntletPopup", kingdomCanvasRoot.transform));
            GameHost.Set(kingdomCanvas, "_questDetailPopup", InactivePanel<QuestDetailPanel>("QuestDetailPopup", kingdomCanvasRoot.transform));
            GameHost.Set(kingdomCanvas, "_questSummaryPanel", InactivePanel<QuestSummaryPanel>("QuestSummaryPanel", masterGroup.transform));

            // The kingdom state manager and the island.
            GameObject kingdomRoot = GameHost.Make("KingdomStateManager");
            KingdomStateManager kingdom = kingdomRoot.AddComponent<KingdomStateManager>();
            KingdomController kingdomController = GameHost.Make("Kingdom", kingdomRoot.transform).AddComponent<KingdomController>();
            kingdomController.KingdomCanvasController = kingdomCanvas;
            kingdom.KingdomController = kingdomController;
            kingdom.Castle = castle;
            GameHost.Set(kingdom, "_kingdomCanvas", kingdomCanvas);
            GameHost.Set(kingdom, "_workshop", workshop);

            // Kingdom buttons, each named after the method it calls.
            Transform group = masterGroup.transform;
            Button toBuilding = GameHost.MakeButton("GoToBuilding", kingdomCanvasRoot.transform, () => kingdom.GoToBuilding());
            Button toStore = GameHost.MakeButton("GoToStore", group, () => kingdom.GoToStore());
            Button toAutoBattle = GameHost.MakeButton("GoToAutoBattle", group, () => kingdom.GoToAutoBattle());
            Button toChest = GameHost.MakeButton("GoToChest", group, () => kingdom.GoToChest());
            Button toLeaderboard = GameHost.MakeButton("GoToLeaderboard", group, () => kingdom.GoToLeaderboard());
            GameHost.MakeButton("GoToCredits", group, () => kingdom.GoToCredits());
            GameHost.MakeButton("GoToBattle", group, () => kingdom.GoToBattle());
            Button toOptions = GameHost.MakeButton("GoToOptions", group, () => kingdom.GoToOptions());
            Button toCastle = GameHost.MakeButton("CastleButtonPressed", group, kingdomCanvas.CastleButtonPressed);
            GameHost.MakeButton("BattleButtonPressed", group, kingdomCanvas.BattleButtonPressed);
            Button gauntlet = GameHost.MakeButton("GauntletButtonPressed", group, kingdomCanvas.GauntletButtonPressed);
            Button discord = GameHost.MakeButton("DiscordButtonPressed", group, kingdomCanvas.DiscordButtonPressed);
            Button workshopButton = GameHost.MakeButton("WorkshopButtonPressed", group, kingdomCanvas.WorkshopButtonPressed);
            workshopButton.gameObject.SetActive(false); // BuildingController.UpdateBuildingView shows it once the Workshop is built
            GameObject toSocial = WithEventTrigger("SocialButton", group);
            GameObject toKingdomList = WithEventTrigger("KingdomButton", group);

            kingdomCanvas.ChestButtonNotificationIcon = Dot("Notification", toChest.transform);
            kingdomCanvas.StoreButtonNotificationIcon = Dot("Notification", toStore.transform);
            kingdomCanvas.SocialButtonNotificationIcon = Dot("Notification", toSocial.transform);
            kingdomCanvas.DiscordButtonNotificationIcon = Dot("Notification", discord.transform);
            kingdomCanvas.HalloweenGauntletButton = gauntlet.gameObject;
            kingdomCanvas.HalloweenGauntletNotificationIcon = Dot("Notification", gauntlet.transform);
            GameHost.Set(kingdomCanvas, "GauntletUIButton", gauntlet.gameObject);
            GameHost.Set(kingdomCanvas, "LeaderboardUIButton", toLeaderboard.gameObject);
            GameHost.Set(kingdomCanvas, "_workshopButton", workshopButton.gameObject);
            GameHost.Set(kingdomCanvas, "_resourceAnimatorMaps", ResourceMaps(kingdomCanvasRoot.transform));

            // Resource HUD: one display per resource, refreshed every frame.
            Canvas resourcesCanvas = UiRoot("ResourcesCanvas");
            foreach (ResourceType type in new[] { ResourceType.Gold, ResourceType.Gems, ResourceType.ChestPoints, ResourceType.SpiritPoints, ResourceType.Experience, ResourceType.Scrap, ResourceType.Workers })
            {
                GameObject display = GameHost.Make("Resource_" + type, resourcesCanvas.transform, ui: true);
                GenericResourceDisplay resource = display.AddComponent<GenericResourceDisplay>();
                GameHost.Set(resource, "_resourceType", type);
                GameHost.Set(resource, "_text", GameHost.Make("Text", display.transform, ui: true).AddComponent<TextMeshProUGUI>());
                GameHost.Set(resource, "_icon", GameHost.Make("Icon", display.transform, ui: true).AddComponent<Image>());
                GameHost.Set(resource, "_prefix", "");
                GameHost.Set(resource, "_divider", "/");
                GameHost.Set(resource, "_numbersAndIconOnly", true);
                GameHost.Set(resource, "_refreshOnUpdate", true);
            }
            Button storeHC = GameHost.MakeButton("StoreHCButton", resourcesCanvas.transform, () => kingdom.GoToStore());
            GameHost.Set(kingdom, "_resourcesCanvas", resourcesCanvas.gameObject);

            OptionsPanelController options = BuildOptions(kingdom);
            GameHost.Set(kingdom, "_optionsPanel", options);

            // Leaderboard (GoToLeaderboard activates it).
            Canvas leaderboardCanvas = UiRoot("LeaderboardCanvas");
            GameObject leaderboardObject = GameHost.Make("LeaderboardPanel", leaderboardCanvas.transform, ui: true);
            leaderboardObject.SetActive(false);
            LeaderboardPanelController leaderboard = leaderboardObject.AddComponent<LeaderboardPanelController>();
            GameObject leaderboardMaster = GameHost.Make("LeaderboardMasterPanel", leaderboardObject.transform, ui: true);
            leaderboardMaster.SetActive(false);
            GameObject leaderboardBlocker = GameHost.Make("LeaderboardBGBlocker", leaderboardObject.transform, ui: true);
            leaderboardBlocker.SetActive(false);
            GameHost.Set(leaderboard, "_leaderboardMasterPanel", leaderboardMaster);
            GameHost.Set(leaderboard, "_leaderboardBGBlocker", leaderboardBlocker);
            GameHost.Set(leaderboard, "_gameObjectToHideWhileVisible", new[] { masterGroup });
            GameHost.MakeButton("ToggleLeaderboardPanel", leaderboardObject.transform, leaderboard.ToggleLeaderboardPanel);
            GameHost.Set(kingdom, "_leaderboard", leaderboard);

            // Credits: its manager object is switched on by KingdomStateManager.ExitState (ToCredits).
            GameObject creditsObject = GameHost.Make("CreditsManager");
            creditsObject.SetActive(false);
            CreditsManager credits = creditsObject.AddComponent<CreditsManager>();
            Canvas creditsCanvas = UiRoot("CreditsCanvas");
            creditsCanvas.gameObject.SetActive(false);
            GameHost.Set(credits, "_creditsCanvas", creditsCanvas.gameObject);
            GameHost.Set(credits, "_kingdomManager", kingdomRoot);
            GameHost.Set(credits, "_gameVersionText", GameHost.Make("GameVersion", creditsCanvas.transform, ui: true).AddComponent<TextMeshProUGUI>());
            GameHost.Set(kingdom, "_creditsManager", creditsObject);

            // Chest view (GameState.BeginChest/Chest/ExitChest).
            Canvas chestCanvas = UiRoot("ChestCanvas");
            GameObject chestView = GameHost.Make("ChestView", chestCanvas.transform, ui: true);
            chestView.SetActive(false);
            Chest chest = chestView.AddComponent<Chest>();
            ChestViewManager chestManager = GameHost.Make("ChestViewManager").AddComponent<ChestViewManager>();
            chestManager.Chest = chest;
            GameHost.Set(chestManager, "_chestView", chestView);
            Button chestReturn = GameHost.MakeButton("ChestReturnToKingdom", chestView.transform, chest.CheckForUnclaimedRewards);
            BuildChestsAndCoupons(chest, toChest.transform);

            // Store (GameState.BeginStore/Store/ExitStore).
            Canvas storeCanvas = UiRoot("StoreCanvas");
            StoreManager store = GameHost.Make("StoreManager").AddComponent<StoreManager>();
            store.StoreUiController = BuildStore(storeCanvas.transform, store);
            GameHost.Set(store, "_kingdomManager", kingdomRoot);

            // The building mode's return button and the tutorial finger canvas, used by the first-time tutorial.
            var (buildingInventoryCanvas, buildingReturn, buildingPanelBlocker, inventoryScroll) = BuildBuilding(castle, workshop);

            Camera rewardChestCamera = GameHost.Make("RewardChestCamera").AddComponent<Camera>();
            rewardChestCamera.enabled = false;

            Canvas fingerCanvas = UiRoot("TutorialFingerCanvas");
            ((RectTransform)fingerCanvas.transform).sizeDelta = new Vector2(1920f, 1080f);
            fingerCanvas.sortingOrder = 50; // over the scene's canvases
            fingerCanvas.gameObject.AddComponent<GraphicRaycaster>();
            RectTransform finger = (RectTransform)GameHost.Make("TutorialFinger", fingerCanvas.transform, ui: true).transform;
            finger.gameObject.SetActive(false);
            Animator fingerAnimator = fingerCanvas.gameObject.AddComponent<Animator>();
            fingerAnimator.AddState("Idle", 1f, "TutorialIdle");
            fingerAnimator.AddState("Tap", 1f, "Tap");
            fingerAnimator.AddState("Drag", 1f, "Drag");
            fingerAnimator.AddTransition(AnimationParameters.ActivateTap.ToString(), "Tap", true);
            fingerAnimator.AddTransition(AnimationParameters.ActivateDrag.ToString(), "Drag", true);
            // The raycast blocker: a raycast-target image over the whole canvas, which catches presses while the tutorial guides them.
            GameObject raycastBlocker = GameHost.Make("TutorialRaycastBlocker", fingerCanvas.transform, ui: true);
            Stretch(raycastBlocker.AddComponent<Image>().rectTransform);
            raycastBlocker.SetActive(false);

            TutorialKingdomManagerFirstTime tutorial = GameHost.Make("TutorialKingdomManagerFirstTime").AddComponent<TutorialKingdomManagerFirstTime>();
            GameHost.Set(tutorial, "_castle", castle);
            GameHost.Set(tutorial, "_chest", chest);
            GameHost.Set(tutorial, "_firstExperienceAnimator", fingerAnimator);
            GameHost.Set(tutorial, "_kingdomUIMotherPanel", masterGroup);
            GameHost.Set(tutorial, "_screenSpaceUI", kingdomCanvasRoot.gameObject);
            GameHost.Set(tutorial, "_optionsPanel", GameHost.Get(options, "_optionsButtonPanel"));
            GameHost.Set(tutorial, "_returnToKingdomButton", buildingReturn);
            GameHost.Set(tutorial, "_buildingPanelBlocker", buildingPanelBlocker);
            GameHost.Set(tutorial, "_tutorialFinger", finger);
            GameHost.Set(tutorial, "_tutorialFingerCanvas", fingerCanvas);
            GameHost.Set(tutorial, "_tutorialRaycastBlocker", raycastBlocker);
            GameHost.Set(tutorial, "_inventoryScrollView", inventoryScroll);
            GameHost.Set(tutorial, "_rewardChestCamera", rewardChestCamera);
            GameHost.Set(tutorial, "_tapHereToBuildPoint", tapHereToBuildPoint);
            GameHost.Set(tutorial, "_dragFromHerePoint", Point("DragFromHere", inventoryScroll.content));
            GameHost.Set(tutorial, "_tapHereToChangeInventoryTab", Point("TapHereToChangeInventoryTab", buildingInventoryCanvas.transform));
            GameHost.Set(tutorial, "_tapHereToReturnKingdomFromBuilding", (RectTransform)buildingReturn.transform);
            GameHost.Set(tutorial, "_tapHereToBeginBattle", (RectTransform)toAutoBattle.transform);
            GameHost.Set(tutorial, "_tapHereToBeginChest", (RectTransform)toChest.transform);
            GameHost.Set(tutorial, "_tapHereToOpenChest", Point("TapHereToOpenChest", chestView.transform));
            GameHost.Set(tutorial, "_tapHereToOpenKingdom", (RectTransform)toKingdomList.transform);
            GameHost.Set(tutorial, "_tapHereToOpenBuilding", Point("TapHereToOpenBuilding", group));
            GameHost.Set(tutorial, "_tapHereToConfirmFarmConstruction", GameHost.Make("TapHereToConfirmFarmConstruction", kingdomController.transform).transform);
            GameHost.Set(tutorial, "_toChestButton", toChest.gameObject);
            GameHost.Set(tutorial, "_toStoreButton", toStore.gameObject);
            GameHost.Set(tutorial, "_toSocialButton", toSocial);
            GameHost.Set(tutorial, "_toCastleButton", toCastle.gameObject);
            GameHost.Set(tutorial, "_toKingdomButton", toKingdomList);
            GameHost.Set(tutorial, "_toBuildingButton", toBuilding.gameObject);
            GameHost.Set(tutorial, "_toBattleButton", toAutoBattle.gameObject);
            GameHost.Set(tutorial, "_toLeaderboardButton", toLeaderboard.gameObject);
            GameHost.Set(tutorial, "_storeHCButton", storeHC.gameObject);
            GameHost.Set(tutorial, "_profilePanel", toOptions.gameObject);
            GameHost.Set(tutorial, "_chestReturnToKingdomButton", chestReturn.gameObject);
            // Tutorial 2 points at the inventory's walls tab and merge button and at the merge popup's Merge and Close buttons.
            // Its finger's clicks find them through the build canvas's raycaster (EventSystem.RaycastAll).
            InventoryController inventoryController = buildingInventoryCanvas.GetComponentInChildren<InventoryController>(true);
            buildingInventoryCanvas.gameObject.AddComponent<GraphicRaycaster>();
            GameHost.Set(tutorial, "_TapHereToSelectWalls", GameHost.Get(inventoryController, "_exteriorButton"));
            GameHost.Set(tutorial, "_TapHereToSelectMerge", ((Button)GameHost.Get(inventoryController, "_mergeButton")).transform);
            GameHost.Set(tutorial, "_TapHereToStartMerge", inventoryController.MergePopup.transform.Find("Merge"));
            GameHost.Set(tutorial, "_TapHereToCloseMerge", inventoryController.MergePopup.transform.Find("Close").GetComponent<Button>());

            BuildKingdomPanels(panelMaster, buildingsList, taskList, toKingdomList, credits, creditsCanvas.gameObject);
            BuildQuestsEventsAndLeaderboard(kingdomCanvas, leaderboard);

            // The rest of each component's references: live scene objects of the type, shipped assets, placeholders.
            foreach (Component component in new Component[]
                     {
                         uiMaster, panelMaster, kingdomCanvas, buildingsList, taskList, kingdom, kingdomController, options, leaderboard,
                         credits, chestManager, store, tutorial,
                     })
            {
                GameHost.Fill(component);
            }
            foreach (GenericResourceDisplay display in resourcesCanvas.GetComponentsInChildren<GenericResourceDisplay>(true))
            {
                GameHost.Fill(display);
            }
            GameHost.Fill(chest);
        }

        // ------------------------------------------------------------------ helpers

        private static Canvas UiRoot(string name)
        {
            GameObject go = GameHost.Make(name, null, ui: true);
            return go.AddComponent<Canvas>();
        }

        /// <summary>A closed panel (inactive, so it wakes when first opened), its references filled.</summary>
        private static T InactivePanel<T>(string name, Transform parent) where T : Component
        {
            GameObject go = GameHost.Make(name, parent, ui: true);
            go.SetActive(false);
            T panel = go.AddComponent<T>();
            GameHost.Fill(panel);
            return panel;
        }

        private static GameObject Dot(string name, Transform parent)
        {
            GameObject dot = GameHost.Make(name, parent, ui: true);
            dot.AddComponent<Image>();
            dot.SetActive(false);
            return dot;
        }

        /// <summary>Stretches the rectangle over its parent's.</summary>
        private static void Stretch(RectTransform rect)
        {
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
        }

        private static RectTransform Point(string name, Transform parent) => (RectTransform)GameHost.Make(name, parent, ui: true).transform;

        private static GameObject WithEventTrigger(string name, Transform parent)
        {
            GameObject go = GameHost.Make(name, parent, ui: true);
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            GameHost.Make("Trigger", go.transform, ui: true).AddComponent<EventTrigger>();
            return go;
        }

        private static ResourceAnimator.ResourceAnimatorMap[] ResourceMaps(Transform parent)
        {
            var maps = new List<ResourceAnimator.ResourceAnimatorMap>();
            foreach (ResourceType type in new[] { ResourceType.ChestPoints, ResourceType.Experience, ResourceType.Gold, ResourceType.Gems, ResourceType.SpiritPoints, ResourceType.Scrap })
            {
                maps.Add(new ResourceAnimator.ResourceAnimatorMap(type, Point("ResourceStart_" + type, parent), Point("ResourceEnd_" + type, parent)));
            }
            return maps.ToArray();
        }
    }
}
