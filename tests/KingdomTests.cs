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
    /// <summary>The kingdom, through the host: buildings, worker tasks, the gem time skip, the HUD and the kingdom's screens.</summary>
    public class KingdomTests
    {
        private static KingdomManager Kingdom => GenericManager<KingdomManager>.Instance;
        private static ResourceManager Resources => GenericManager<ResourceManager>.Instance;
        private static BuildingController Farm => KingdomStateManager.Instance.KingdomController.GetBuilding(BuildingType.Farm);

        private static bool InKingdom() => InScene("Kingdom", GameState.Kingdom);

        /// <summary>A player who ended the first-time experience comes back and reaches the Kingdom.</summary>
        private static void ReturningPlayerInTheKingdom()
        {
            BootReturningPlayerToKingdom();
            Engine.Run(30);
            if (GenericManager<PopupManager>.Instance.BundleOfferPopup.gameObject.activeSelf)
            {
                Tap("Show(false)"); // the timed bundle's offer, shown on entering the Kingdom
            }
        }

        /// <summary>Presses the scene object of that name (the pointer goes down over it, then up), then runs a few frames.</summary>
        private static void Press(string name)
        {
            bool pressed = false;
            Assert.True(Engine.RunUntil(() => pressed = pressed || GameHost.Press(name), 300), "pressed " + name);
            Engine.Run(3);
        }

        /// <summary>Taps the button of that name once it is shown, then runs a few frames.</summary>
        private static void Tap(string button)
        {
            bool tapped = false;
            Assert.True(Engine.RunUntil(() => tapped = tapped || GameHost.Tap(button), 300), "tapped " + button);
            Engine.Run(3);
        }

        private static string Text(string name) => Object.FindObjectsOfType<TextMeshProUGUI>().First(t => t.name == name && t.isActiveAndEnabled).text;

        /// <summary>The HUD's worker count: available/maximum.</summary>
        private static string Workers => GameObject.Find("Resource_Workers").GetComponentInChildren<TextMeshProUGUI>().text;

        private static int Gold => Resources.GetResource(ResourceType.Gold, out int gold) ? gold : -1;

        private static int Gems => GenericManager<PlayerManager>.Instance.PlayerResourceData.Gems;

        /// <summary>The farm's build order through the building list: the farm's card, then the confirmation panel's accept.</summary>
        private static void OrderTheFarm()
        {
            Tap("KingdomButton");
            Tap("OnClick"); // the first card shown: the Farm's
            Assert.True(GameObject.Find("BuildingConfirmationPanel").activeSelf);
            Tap("SubpanelAcceptClicked");
        }

        private static void BuildTheFarm()
        {
            OrderTheFarm();
            Tap("ClosePanel");
            Assert.True(Engine.RunUntil(Farm.ActiveJobReady, 300), "farm built");
            Press("Farm");
            Tap("SubpanelAcceptClicked");
            Assert.Equal(1, Farm.BuildingData.Tier);
        }

        [Fact]
        public void APlayerBuildsTheFarmThroughTheBuildingListAndTheConfirmationPanel()
        {
            ReturningPlayerInTheKingdom();
            int gold = Gold;
            int cost = Farm.GetTierUpgradeJobGoldCost();

            Tap("KingdomButton");
            Tap("OnClick");

            Assert.Equal("Farm (Tier 1)", Text("BuildingName"));
            Assert.Equal($"Cost {cost}", Text("UpgradePrice"));
            Tap("SubpanelAcceptClicked");
            Assert.Equal(gold - cost, Gold);
            Assert.Equal(JobType.BuildingTierUpgrade, Farm.ActiveJob.JobType);
            Assert.Equal(5, Farm.ActiveJob.GetJobLength());

            Tap("ClosePanel");
            Assert.True(Engine.RunUntil(() => Farm.GetComponentsInChildren<SpriteRenderer>().Any(r => r.name == "JobReadyFlag" && r.enabled), 300), "ready flag shown");
            Press("Farm");
            Assert.True(GameObject.Find("BuildingCompletedPanel").activeSelf);
            Tap("SubpanelAcceptClicked");

            BuildingData farm = Kingdom.KingdomData.Buildings[(int)BuildingType.Farm];
            Assert.Equal((1, 1, ""), (farm.Tier, farm.UpgradeLevel, farm.ActiveJobGUID));
            Assert.Empty(Kingdom.KingdomData.ActiveJobs);
            Assert.Contains(Farm.GetComponentsInChildren<Transform>(), t => t.name.StartsWith(Scenes.KingdomBuildingPrefix + "Farm"));
        }

        [Fact]
        public void BuildingRules_UpgradeKindByLevelAndRefusalForWantOfGold()
        {
            ReturningPlayerInTheKingdom();
            BuildingData farm = Farm.BuildingData;

            // Tier 0 builds; below the tier's level requirement (3) the level rises; at it, the tier; the last tier stops.
            Assert.Equal(UpradeOperationType.TierUpgrade, Farm.ValidateUpgradeOperationType());
            (farm.Tier, farm.UpgradeLevel) = (1, 2);
            Assert.Equal(UpradeOperationType.SubTierUpgrade, Farm.ValidateUpgradeOperationType());
            farm.UpgradeLevel = 3;
            Assert.Equal(UpradeOperationType.TierUpgrade, Farm.ValidateUpgradeOperationType());
            (farm.Tier, farm.UpgradeLevel) = (3, 3);
            Assert.Equal(UpradeOperationType.None, Farm.ValidateUpgradeOperationType());

            // Without the gold the accept button refuses, and nothing changes.
            (farm.Tier, farm.UpgradeLevel) = (0, 1);
            Resources.TakeResource(ResourceType.Gold, Gold - 50, "Test", "Test");
            Tap("KingdomButton");
            Tap("OnClick");
            Engine.Run(30);
            Assert.False(GameHost.Tap("SubpanelAcceptClicked"));
            Assert.Equal(50, Gold);
            Assert.Null(Farm.ActiveJob);
            Assert.Empty(GenericManager<JobManager>.Instance.GetActiveJobs());
        }

        [Fact]
        public void APlayerSendsAWorkerOnAFarmTaskAndClaimsItsReward()
        {
            ReturningPlayerInTheKingdom();
            BuildTheFarm();
            Assert.Equal("1/1", Workers);

            Press("Farm");
            // the third is the extra farm job that the title data's FarmJob.Extra feature adds
            Assert.Equal(new[] { JobIdentifier.FarmJobFast1, JobIdentifier.FarmJobMedium1, JobIdentifier.FarmJobSlow1 }, KingdomCanvasController.Instance.KingdomTaskListController.Cards.Select(c => c.JobSettings.JobIdentifier));
            Tap("OnClick");
            Assert.Equal("1/1", Text("WorkersValue"));
            Tap("SubpanelAcceptClicked");
            Assert.Equal((1, 0), (Farm.ActiveJob.AssignedWorkers, Kingdom.GetAvailableWorkers()));
            Tap("ClosePanel");

            Resources.TakeResource(ResourceType.SpiritPoints, 50, "Test", "Test");
            Assert.True(Engine.RunUntil(Farm.ActiveJobReady, 60 * 30 + 30), "task done");
            Press("Farm");
            Assert.True(GameObject.Find("TaskCompletedPanel").activeSelf);
            Tap("SubpanelAcceptClicked");

            Assert.True(Resources.GetResource(ResourceType.SpiritPoints, out int spirit));
            Assert.Equal(60, spirit); // + 10, FarmJobFast1's reward
            Assert.Equal(1, Kingdom.GetAvailableWorkers());
            Assert.Empty(Kingdom.KingdomData.ActiveJobs);
        }

        [Fact]
        public void WorkerRules_CountJobLengthAndTheTavernRoll()
        {
            ReturningPlayerInTheKingdom();
            BuildingData town = Kingdom.KingdomData.Buildings[(int)BuildingType.Town];
            Assert.Equal(new[] { 1, 2, 4, 7 }, new[] { 0, 1, 2, 3 }.Select(tier => { town.Tier = tier; return Kingdom.GetMaxWorkers(); }));

            // Normal jobs shorten by a fifth per extra worker; Tavern jobs keep their length.
            JobManager jobs = GenericManager<JobManager>.Instance;
            Assert.Equal(new[] { 60, 48, 36, 24, 12 }, Enumerable.Range(1, 5).Select(workers => jobs.CountJobLengthByDeployedWorkers(60, workers)));
            JobSettings tavernJob = KingdomDataStore.Reference.GetJobSettings(JobIdentifier.AnEveningInTheTavern);
            Job tavern = jobs.AddJob(tavernJob.JobIdentifier, tavernJob.JobType, tavernJob.JobNameKey, tavernJob.LengthInSeconds, 5);
            Assert.Equal(1800, tavern.GetJobLength());
            Assert.Equal(7 - 5, Kingdom.GetAvailableWorkers());

            // The worker slots offer 1..min(5, available).
            town.Tier = 3;
            jobs.ClearAllJobs();
            WorkersSlotPanel slots = Object.FindObjectsOfType<WorkersSlotPanel>(true).Single();
            slots.OpenProtocol();
            Enumerable.Range(0, 6).ToList().ForEach(_ => slots.ToggleWorker());
            Assert.Equal(5, slots.WorkersAssigned);

            // A Tavern job fails when the roll (1..99) is above the chance of its worker count, and then pays its fail rewards.
            tavern.Settings.JobReward.JobProbabilities[0] = 0;
            Job failing = jobs.AddJob(JobIdentifier.AnEveningInTheTavern, JobType.TavernTier1, LocalizationKey.AnEveningInTheTavernName, 0, 1);
            failing.SetJobReady();
            Assert.True(failing.IsFailed);
            tavern.Settings.JobReward.JobProbabilities[0] = 100;
            Job succeeding = jobs.AddJob(JobIdentifier.AnEveningInTheTavern, JobType.TavernTier1, LocalizationKey.AnEveningInTheTavernName, 0, 1);
            succeeding.SetJobReady();
            Assert.False(succeeding.IsFailed);
        }

        [Fact]
        public void AFailedTavernTaskShowsTheFailedPanelAndPaysItsFailRewards()
        {
            ReturningPlayerInTheKingdom();
            BuildingController tavern = KingdomStateManager.Instance.KingdomController.GetBuilding(BuildingType.Tavern);
            tavern.BuildingData.Tier = 1;
            tavern.UpdateBuildingView();
            JobSettings job = KingdomDataStore.Reference.GetJobSettings(JobIdentifier.AnEveningInTheTavern);
            job.JobReward.JobProbabilities[0] = 0;
            tavern.StartTask(job, 1);
            tavern.ActiveJob.SkipSeconds(job.LengthInSeconds + 1);
            Resources.GetResource(ResourceType.Scrap, out int scrap);

            Engine.Run(10); // the job tick sets it ready and rolls
            Press("Tavern");
            Assert.True(GameObject.Find("TaskCompletedPanel").activeSelf);
            Assert.Equal(BuildingMasterPanelStatus.TaskFailed, BuildingPanelMasterController.Instance.Status);
            Tap("SubpanelAcceptClicked");

            Resources.GetResource(ResourceType.Scrap, out int after);
            Assert.Equal(scrap + 5, after);
            Assert.Null(tavern.ActiveJob);
            Assert.Empty(GenericManager<JobManager>.Instance.GetActiveJobs());
        }

        [Fact]
        public void TheTavernOffersAWeightedDrawThatIsSavedAndRedrawnAfterItsTimer()
        {
            ReturningPlayerInTheKingdom();
            BuildingController tavern = KingdomStateManager.Instance.KingdomController.GetBuilding(BuildingType.Tavern);
            tavern.BuildingData.Tier = 1;
            tavern.UpdateBuildingView();

            Press("Tavern");
            Engine.Run(10);
            KingdomTaskListController taskList = KingdomCanvasController.Instance.KingdomTaskListController;
            Assert.True(taskList.ScrollPanel2.gameObject.activeSelf);
            JobSettingsGroupData offers = Kingdom.KingdomData.JobSettingsGroups.Single(group => group.JobType == JobType.TavernTier1);
            Assert.Equal(3, offers.JobIdentifiers.Count);
            Assert.Equal(offers.JobIdentifiers, taskList.Cards.Select(card => card.JobSettings.JobIdentifier));
            System.DateTime drawn = offers.StartTime;

            TimeManager.CheatedHours += 5; // past the group's JobTimer, 4 h
            Engine.Run(10);
            TimeManager.CheatedHours -= 5;
            Assert.True(offers.StartTime > drawn);
            Assert.Equal(3, offers.JobIdentifiers.Count);
            Assert.Equal(offers.JobIdentifiers, taskList.Cards.Select(card => card.JobSettings.JobIdentifier));
        }

        [Fact]
        public void APlayerSkipsTheFarmBuildTimeWithGems()
        {
            ReturningPlayerInTheKingdom();
            OrderTheFarm();
            Farm.ActiveJob.UpgradeLengthInSeconds = 3600; // an hour to wait
            int gems = Gems;
            Engine.Run(40);
            int price = Resources.HardCurrencySubstitutionForTime(Farm.ActiveJob.GetRemainingSeconds(), .47f);

            Tap("Pressed_TimeSkip");
            Tap("Confirm");
            Assert.True(Engine.RunUntil(() => Gems == gems - price, 100), "gems subtracted");
            Assert.True(Farm.ActiveJobReady());

            Tap("OnClick");
            Tap("SubpanelAcceptClicked");
            Assert.Equal(1, Farm.BuildingData.Tier);
        }

        [Fact]
        public void ATimeSkipIsRefusedWithoutEnoughGems()
        {
            ReturningPlayerInTheKingdom();
            OrderTheFarm();
            Farm.ActiveJob.UpgradeLengthInSeconds = 10_000_000;
            int gems = Gems;
            Engine.Run(40);

            Tap("Pressed_TimeSkip");
            ErrorMessagePopup error = GenericManager<PopupManager>.Instance.ErrorMessagePopup;
            Assert.True(Engine.RunUntil(() => error.gameObject.activeSelf, 100), "error shown");
            Assert.Equal(GenericManager<TranslationService>.Instance.Get(LocalizationKey.NotEnoughHardCurrency), error.GetComponentInChildren<TextMeshProUGUI>().text);
            Assert.False(GenericManager<PopupManager>.Instance.PaymentConfirmationPopup.gameObject.activeSelf);
            Engine.Run(60);
            Assert.Equal(gems, Gems);
            Assert.False(Farm.ActiveJobReady());
        }

        [Fact]
        public void TheHudShowsTheDotsAndTheWorkers()
        {
            ReturningPlayerInTheKingdom();
            KingdomCanvasController canvas = KingdomCanvasController.Instance;
            Assert.False(canvas.ChestButtonNotificationIcon.activeSelf);
            Resources.GiveResource(ResourceType.ChestPoints, 100, "Test", "Test", true);
            Engine.Run(2);
            Assert.True(canvas.ChestButtonNotificationIcon.activeSelf);

            Assert.True(canvas.DiscordButtonNotificationIcon.activeSelf);
            Tap("DiscordButtonPressed");
            Assert.False(canvas.DiscordButtonNotificationIcon.activeSelf);

            Assert.Equal(GenericManager<ProductManager>.Instance.HasUnseenSoftCurrencyOffer(), canvas.StoreButtonNotificationIcon.activeSelf);
            Assert.Equal("1/1", Workers);

            // The Workshop's button shows once the Workshop is built, and opens it; it closes again.
            Assert.Null(GameObject.Find("WorkshopButtonPressed"));
            BuildingController workshop = KingdomStateManager.Instance.KingdomController.GetBuilding(BuildingType.Workshop);
            workshop.BuildingData.Tier = 1;
            workshop.UpdateBuildingView();
            Tap("WorkshopButtonPressed");
            GameObject workshopView = Object.FindObjectsOfType<Workshop>(true).Single().gameObject;
            Assert.True(workshopView.activeInHierarchy);
            Tap("CloseWorkshop");
            Assert.False(workshopView.activeInHierarchy);
        }

        [Fact]
        public void EachKingdomButtonLeadsToItsScreenAndBack()
        {
            ReturningPlayerInTheKingdom();

            Tap("GoToCredits");
            Assert.True(Engine.RunUntil(() => GameHost.CurrentState == GameState.Credits, 300), "credits");
            Assert.Equal("Game version " + Application.version, Text("GameVersion"));
            Tap("BackToKingdom");
            Assert.True(Engine.RunUntil(InKingdom, 300), "back from the credits");

            Tap("GoToStore");
            Assert.True(Engine.RunUntil(() => GameHost.CurrentState == GameState.Store, 300), "store");
            Tap("BackToKingdom");
            Assert.True(Engine.RunUntil(InKingdom, 300), "back from the store");

            Tap("GoToChest");
            Assert.True(Engine.RunUntil(() => GameHost.CurrentState == GameState.Chest, 300), "chest");
            Tap("ChestReturnToKingdom");
            Assert.True(Engine.RunUntil(InKingdom, 300), "back from the chest");

            Tap("GoToOptions");
            Assert.NotNull(GameObject.Find("OptionsMasterPanel"));
            Tap("ToggleOptionsPanel");
            Assert.Null(GameObject.Find("OptionsMasterPanel"));

            Tap("GoToLeaderboard");
            Assert.True(GameObject.Find("LeaderboardPanel").activeSelf);
            Tap("ToggleLeaderboardPanel");
            Assert.NotNull(GameObject.Find("LeaderboardMasterPanel"));
            Tap("ToggleLeaderboardPanel");
            Assert.Null(GameObject.Find("LeaderboardMasterPanel"));

            Tap("CastleButtonPressed");
            Assert.True(Engine.RunUntil(() => GameHost.CurrentState == GameState.BeginBuilding || GameHost.CurrentState == GameState.Building, 300), "castle builder");
        }
    }
}
