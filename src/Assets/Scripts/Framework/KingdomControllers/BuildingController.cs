/*
 * Manages one kingdom building slot. It holds the saved BuildingData, the settings looked up from
 * BuildingType, and at most one active Job. Awake resolves the settings and registers with the
 * kingdom controller, Start re-links the saved job by GUID, and Initialize supplies the data and
 * builds the view. Starting an upgrade or a task creates a job through JobManager, stores its GUID
 * in BuildingData and saves; upgrades also charge gold. Once the job expires, BuildingOpened shows
 * the matching panel and ExecuteActiveJobResult applies the tier, sub-tier or reward outcome.
 * RemoveActiveJob then refreshes the view, drops the job, updates the UI and saves.
 */
using UnityEngine;
using UnityUtilities;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

namespace SiegeCastles
{
    public class BuildingController : MonoBehaviour
    {
        public BuildingType BuildingType;
        public BuildingSettings Settings { get { return _buildingSettings; } }
        public Job ActiveJob;
        public BuildingData BuildingData;

        /// <summary>
        /// Resolved once in Awake from BuildingType. Changing BuildingType afterwards does not
        /// refresh these settings.
        /// </summary>
        BuildingSettings _buildingSettings;

        /// <summary>
        /// The prefab instance currently shown for the deployed tier and theme. UpdateBuildingView
        /// destroys and replaces it.
        /// </summary>
        GameObject CurrentBuilding;
        [SerializeField] private SpriteRenderer _jobReadyFlag;

        [HideInInspector] public BoxCollider2D TouchCollider;
        /// <summary>
        /// These two fields describe what is currently shown, not the saved data. They only change
        /// when UpdateBuildingView rebuilds the prefab, so a tier-0 building keeps tier 0 here, and
        /// the deployed tier can lag BuildingData.Tier.
        /// </summary>
        private IslandTheme _currentDeployedTheme = IslandTheme.None;
        private int _currentDeployedTier;

        private void Awake()
        {
            TouchCollider = GetComponent<BoxCollider2D>();
            _buildingSettings = KingdomDataStore.BuildingSettingsByType(BuildingType);
            // Registration happens in Awake, so KingdomStateManager.Instance and its
            // KingdomController must already exist at that point.
            KingdomStateManager.Instance.KingdomController.RegisterBuilding(this);
        }

        private void Start()
        {
            LookForActiveJobReferenceByGUID();
        }

        /// <summary>
        /// Matches JobManager's active jobs against the saved GUID, so BuildingData has to be in
        /// place before Start. The loop does not break, so if several jobs share the GUID the last
        /// one wins. If none match, ActiveJob keeps its current value.
        /// </summary>
        private void LookForActiveJobReferenceByGUID()
        {
            foreach (var j in GenericManager<JobManager>.Instance.GetActiveJobs())
            {
                if (j.GUID == BuildingData.ActiveJobGUID)
                {
                    this.ActiveJob = j;
                }
            }
        }

        public void Initialize(BuildingData data)
        {
            BuildingData = data;
            UpdateBuildingView();
        }

        /// <summary>
        /// Both upgrade job types map to BuildingCompleted. NotDefinedYet logs a warning and maps
        /// to Closed. Every other job type counts as a task and maps to TaskCompleted.
        /// </summary>
        public BuildingMasterPanelStatus ConvertJobTypeToBuildingMasterPanelStatus(JobType jobType)
        {
            switch (jobType)
            {
                case JobType.BuildingTierUpgrade:
                case JobType.BuildingSubTierUpgrade:
                    return BuildingMasterPanelStatus.BuildingCompleted;
                case JobType.NotDefinedYet:
                    Debug.LogWarning("Attempting to convert invalid job type to BuildingMasterPanelStatus: " + jobType.ToString());
                    return BuildingMasterPanelStatus.Closed;
                default:
                    return BuildingMasterPanelStatus.TaskCompleted;
            }
        }

        /// <summary>
        /// The checks run in a fixed order. The state must be Kingdom and no restrictive panel or
        /// popup may be open. A ready job takes priority over everything else. A tier-0 building
        /// opens nothing. The Workshop opens its own panel. Any other building opens the task list
        /// if its deployed tier has job settings, or the buildings list if that tier can still be
        /// upgraded.
        /// </summary>
        public void BuildingOpened()
        {
            if (GenericManager<StateManager>.Instance.CurrentState != GameState.Kingdom)
            {
                return;
            }
            if (UIMasterController.Instance.IsRestrictivePanels || UIMasterController.Instance.IsRestrictivePopups)
            {
                return;
            }

            var kingdomTaskListController = KingdomCanvasController.Instance.KingdomTaskListController;
            var kingdomBuildingsListController = KingdomCanvasController.Instance.KingdomBuildingsListController;

            if (ActiveJobReady())
            {
                BuildingMasterPanelStatus panelStatus = ConvertJobTypeToBuildingMasterPanelStatus(ActiveJob.JobType);
                // A Closed status, which comes from a NotDefinedYet job, matches no case, so no
                // panel opens, but the method still returns.
                switch (panelStatus)
                {
                    case BuildingMasterPanelStatus.BuildingCompleted:
                        BuildingPanelMasterController.Instance.ChangeStatus(panelStatus, this);
                        break;
                    case BuildingMasterPanelStatus.TaskCompleted:
                        // Failed task jobs still map to TaskCompleted and are switched to
                        // TaskFailed here. The same job settings are passed for both outcomes.
                        if (ActiveJob.IsFailed)
                        {
                            panelStatus = BuildingMasterPanelStatus.TaskFailed;
                        }
                        BuildingPanelMasterController.Instance.ChangeStatus(panelStatus, this,
                            KingdomDataStore.Reference.GetJobSettings(ActiveJob.JobType, ActiveJob.JobIdentifier));
                        break;
                }
                return;
            }

            if (BuildingData.Tier == 0)
            {
                return;
            }

            if (BuildingType == BuildingType.Workshop)
            {
                KingdomCanvasController.Instance.WorkshopButtonPressed();
                return;
            }

            // This indexes by the deployed tier rather than BuildingData.Tier, so it follows what
            // UpdateBuildingView last built.
            JobSettingsGroup jobSettingsGroup = _buildingSettings.Tiers[_currentDeployedTier].JobSettingsGroup;

            if (jobSettingsGroup != null && jobSettingsGroup.JobSettings.Count > 0)
            {
                kingdomBuildingsListController.gameObject.SetActive(false);
                kingdomTaskListController.OpenTaskList(this);
            }
            else if(_buildingSettings.Tiers[_currentDeployedTier].UpgradeableToNextTier)
            {
                kingdomTaskListController.gameObject.SetActive(false);
                kingdomBuildingsListController.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// A job of type NotDefinedYet counts as no job, so a building holding one can still start
        /// a new upgrade or task.
        /// </summary>
        public bool NoActiveJobGoingOn()
        {
            if (ActiveJob != null && ActiveJob.JobType == JobType.NotDefinedYet)
            {
                return true;
            }
            else if (ActiveJob == null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Prices the next tier with the current tier's UpgradeGoldCost, the target tier Tier + 1
        /// and level 1. For example, at tier 2 it asks for Tiers[2]'s cost, tier 3, level 1.
        /// </summary>
        public int GetTierUpgradeJobGoldCost()
        {
            return GenericManager<ResourceManager>.Instance.BuildingUpgradeCostGold(BuildingType, _buildingSettings.Tiers[BuildingData.Tier].UpgradeGoldCost, BuildingData.Tier + 1, 1);
        }

        /// <summary>
        /// Uses the previous tier's entry, so it needs Tier of at least 1. For example, tier 2 at
        /// level 3 asks for Tiers[1]'s cost, tier 2, level 4.
        /// </summary>
        public int GetSubTierUpgradeJobGoldCost()
        {
            return GenericManager<ResourceManager>.Instance.BuildingUpgradeCostGold(BuildingType, _buildingSettings.Tiers[BuildingData.Tier - 1].UpgradeGoldCost, BuildingData.Tier, BuildingData.UpgradeLevel + 1);
        }

        /// <summary>
        /// Base time and per-level step come from the deployed tier's sub-tier settings.
        /// ResourceManager combines them with the current UpgradeLevel.
        /// </summary>
        public int GetBuildingUpgradeTime()
        {
            int timeBase = _buildingSettings.Tiers[_currentDeployedTier].SubTierSettings.SubTierUpgradeBaseTimeSeconds;
            int timeIncreasePerLevel = _buildingSettings.Tiers[_currentDeployedTier].SubTierSettings.SubtierUpgradeTimeMultiplier;
            return GenericManager<ResourceManager>.Instance.BuildingUpgradeTime(timeBase, BuildingData.UpgradeLevel, timeIncreasePerLevel);
        }

        /// <summary>
        /// Does nothing while a job is running. ValidateUpgradeOperationType chooses between a tier
        /// and a sub-tier upgrade, and the tier branch returns, so at most one job is started per
        /// call.
        /// </summary>
        public void StartUpgradeJob()
        {
            if (!NoActiveJobGoingOn())
            {
                return;
            }

            if (ValidateUpgradeOperationType() == UpradeOperationType.TierUpgrade && TestTierUpgradeRequirements() == BuildingTierUpgradeResult.Upgrade)
            {
                Job job;
                LocalizationKey key = _buildingSettings.Tiers[_currentDeployedTier].BuildingNameInCurrentTierKey;
                // A Farm at tier 0 gets a fixed job length of 5 instead of the computed upgrade
                // time.
                if (BuildingData.Tier == 0 && BuildingData.BuildingType == BuildingType.Farm)
                {
                    job = GenericManager<JobManager>.Instance.AddJob(JobIdentifier.NotInUse, JobType.BuildingTierUpgrade, key, 5);
                }
                else
                {
                    job = GenericManager<JobManager>.Instance.AddJob(JobIdentifier.NotInUse, JobType.BuildingTierUpgrade, key, GetBuildingUpgradeTime());
                }

                ActiveJob = job;
                BuildingData.ActiveJobGUID = job.GUID;

                // The gold sink's source id is built from the building's own data when the job has
                // no identifier, for example Farm-Upgrade-1-Tier-0.
                string activityInformationString = ActiveJob.JobIdentifier == JobIdentifier.NotInUse ? $"{BuildingData.BuildingType}-Upgrade-{BuildingData.UpgradeLevel}-Tier-{BuildingData.Tier}" : ActiveJob.JobIdentifier.ToString();
                // The gold is taken after the job is created, with the cost computed from the tier
                // before the upgrade. canUnderflow is false.
                GenericManager<ResourceManager>.Instance.TakeResource(ResourceType.Gold, GetTierUpgradeJobGoldCost(), sourceType: "Purchase", sourceId: activityInformationString, canUnderflow: false);
                GenericManager<KingdomManager>.Instance.SaveKingdomData();

                UpdateBuildingView();
                UIMasterController.Instance.UpdateUI();
                return;
            }

            if (ValidateUpgradeOperationType() == UpradeOperationType.SubTierUpgrade && TestSubTierUpgradeRequirements() == BuildingTierUpgradeResult.Upgrade)
            {
                LocalizationKey key = _buildingSettings.Tiers[_currentDeployedTier].BuildingNameInCurrentTierKey;

                // Sub-tier upgrades send a Start analytics event before the gold cost is worked
                // out and taken.
                Job jobSubTierUpgrade = GenericManager<JobManager>.Instance.AddJob(JobIdentifier.NotInUse, JobType.BuildingSubTierUpgrade, key, GetBuildingUpgradeTime());
                GenericManager<AnalyticsManager>.Instance.SendAnalyticsBuilding(AnalyticsManager.ProgressionStatus.Start, JobType.BuildingSubTierUpgrade, BuildingData);

                ActiveJob = jobSubTierUpgrade;
                BuildingData.ActiveJobGUID = jobSubTierUpgrade.GUID;

                int cost = GetSubTierUpgradeJobGoldCost();

                GenericManager<ResourceManager>.Instance.TakeResource(ResourceType.Gold, cost, sourceType: "Purchase", sourceId: ActiveJob.JobIdentifier.ToString(), canUnderflow: false);
                GenericManager<KingdomManager>.Instance.SaveKingdomData();

                UpdateBuildingView();
                UIMasterController.Instance.UpdateUI();
            }
        }

        /// <summary>
        /// Task jobs take their identifier, name key, length and reward grouping from the given
        /// settings, and the worker count is passed on to JobManager. No resource is charged here.
        /// </summary>
        public void StartTask(JobSettings settings, int workers)
        {
            if (!NoActiveJobGoingOn())
            {
                return;
            }

            Job job = GenericManager<JobManager>.Instance.AddJob(settings.JobIdentifier, settings.JobType, settings.JobNameKey, settings.LengthInSeconds, workers);
            ActiveJob = job;
            BuildingData.ActiveJobGUID = job.GUID;

            GenericManager<KingdomManager>.Instance.SaveKingdomData();
            UIMasterController.Instance.UpdateUI();
        }

        public void CheckActiveJobStatus()
        {
            // The ready flag is visible exactly when ActiveJobReady is true.
            _jobReadyFlag.enabled = ActiveJobReady();
        }

        public bool ActiveJobReady()
        {
            return ActiveJob != null && ActiveJob.JobExpired();
        }

        /// <summary>
        /// Upgrade job types are checked first. Any other job type mapping to TaskCompleted reaps
        /// rewards. NotDefinedYet maps to Closed, so it is left untouched.
        /// </summary>
        public void ExecuteActiveJobResult()
        {
            if (!ActiveJobReady())
            {
                return;
            }
            if (ActiveJob.JobType == JobType.BuildingTierUpgrade)
            {
                UpgradeTier();
            }
            else if (ActiveJob.JobType == JobType.BuildingSubTierUpgrade)
            {
                UpgradeSubTier();
            }
            else if (ConvertJobTypeToBuildingMasterPanelStatus(ActiveJob.JobType) == BuildingMasterPanelStatus.TaskCompleted)
            {
                ReapTaskRewards();
            }
        }

        /// <summary>
        /// A new tier restarts the sub-tier count at 1. ValidateUpgradeOperationType then offers
        /// sub-tier upgrades until the new tier's level requirement is reached.
        /// </summary>
        public void UpgradeTier()
        {
            BuildingData.Tier++;
            BuildingData.UpgradeLevel = 1;

            GenericManager<AnalyticsManager>.Instance.SendAnalyticsBuilding(AnalyticsManager.ProgressionStatus.Complete, JobType.BuildingTierUpgrade, BuildingData);
            RemoveActiveJob();
        }

        public void UpgradeSubTier()
        {
            BuildingData.UpgradeLevel += 1;

            GenericManager<AnalyticsManager>.Instance.SendAnalyticsBuilding(AnalyticsManager.ProgressionStatus.Complete, JobType.BuildingSubTierUpgrade, BuildingData);
            RemoveActiveJob();
        }

        /// <summary>
        /// Pays out according to the reward type in the job's settings. Chest points may overflow
        /// the cap. Chest points, experience and scrap play no resource animation. Item rewards
        /// skip null entries. In every case the task is then cleared through RemoveReadyTask.
        /// </summary>
        public void ReapTaskRewards()
        {
            JobReward reward = KingdomDataStore.Reference.GetJobSettings(ActiveJob.JobType, ActiveJob.JobIdentifier).JobReward;
            switch (reward.JobRewardType)
            {
                case JobRewardType.GoldReward:
                    GenericManager<ResourceManager>.Instance.GiveResource(ResourceType.Gold, reward.GetRewardValue(), sourceType: "Reward", sourceId: ActiveJob?.JobIdentifier.ToString());
                    GenericManager<PopupManager>.Instance.ResourceAnimator.Play(reward.GetRewardValue(), ResourceType.Gold, KingdomCanvasController.Instance.GetAnimatorMap(ResourceType.Gold));
                    break;
                case JobRewardType.GemsReward:
                    GenericManager<ResourceManager>.Instance.AddHardCurrency(reward.GetRewardValue(), sourceType: "Reward", sourceId: ActiveJob?.JobIdentifier.ToString());
                    GenericManager<PopupManager>.Instance.ResourceAnimator.Play(reward.GetRewardValue(), ResourceType.Gems, KingdomCanvasController.Instance.GetAnimatorMap(ResourceType.Gems));
                    break;
                case JobRewardType.ChestPointsReward:
                    GenericManager<ResourceManager>.Instance.GiveResource(ResourceType.ChestPoints, reward.GetRewardValue(), sourceType: "Reward", sourceId: ActiveJob?.JobIdentifier.ToString(), canOverflow: true);
                    break;
                case JobRewardType.SpiritPointsReward:
                    GenericManager<ResourceManager>.Instance.GiveResource(ResourceType.SpiritPoints, reward.GetRewardValue(), sourceType: "Reward", sourceId: ActiveJob?.JobIdentifier.ToString());
                    GenericManager<PopupManager>.Instance.ResourceAnimator.Play(reward.GetRewardValue(), ResourceType.SpiritPoints, KingdomCanvasController.Instance.GetAnimatorMap(ResourceType.SpiritPoints));
                    break;
                case JobRewardType.ExperienceReward:
                    GenericManager<ResourceManager>.Instance.GiveResource(ResourceType.Experience, reward.GetRewardValue(), sourceType: "Reward", sourceId: ActiveJob?.JobIdentifier.ToString());
                    break;
                case JobRewardType.ScrapReward:
                    GenericManager<ResourceManager>.Instance.GiveResource(ResourceType.Scrap, reward.GetRewardValue(), sourceType: "Reward", sourceId: ActiveJob?.JobIdentifier.ToString());
                    break;
                case JobRewardType.JobRewardItems:
                    foreach (var item in reward.JobRewardItems)
                    {
                        if (item != null)
                            item.AcceptItem();
                    }
                    break;
            }

            RemoveReadyTask();
        }

        /// <summary>
        /// Only the fail item list is granted. A null list grants nothing, and the task is cleared
        /// either way.
        /// </summary>
        public void ReapFailRewards()
        {
            JobReward reward = KingdomDataStore.Reference.GetJobSettings(ActiveJob.JobType, ActiveJob.JobIdentifier).JobReward;
            if(reward.JobFailRewards != null)
            {
                foreach (var item in reward.JobFailRewards)
                {
                    if (item != null)
                    {
                        item.AcceptItem();
                    }
                }
            }
            RemoveReadyTask();
        }

        /// <summary>
        /// Removes the job's identifier from its settings group before dropping the job, so
        /// ActiveJob must still be set when this runs.
        /// </summary>
        public void RemoveReadyTask()
        {
            KingdomDataStore.Reference.RemoveFromGroup(ActiveJob.Settings.GroupType, ActiveJob.JobIdentifier);
            RemoveActiveJob();
        }

        /// <summary>
        /// Shared tail for every finished job. The view is refreshed first so a new tier shows at
        /// once, then the job is dropped, the UI updated and the data saved.
        /// </summary>
        void RemoveActiveJob()
        {
            UpdateBuildingView();
            RemoveReadyJob();

            UIMasterController.Instance.UpdateUI();
            GenericManager<KingdomManager>.Instance.SaveKingdomData();
        }

        void RemoveReadyJob()
        {
            GenericManager<JobManager>.Instance.RemoveReadyJob(ActiveJob);
            // Clearing the saved GUID stops Start from re-linking a finished job after a reload.
            BuildingData.ActiveJobGUID = string.Empty;

            _jobReadyFlag.enabled = false;
            ActiveJob = null;
        }

        /// <summary>
        /// Both level checks read Tiers[BuildingData.Tier].TierUpgradeLevelRequirement. With a
        /// requirement of 3, tier 1 at levels 1 and 2 gives SubTierUpgrade, and level 3 gives
        /// TierUpgrade if that tier is upgradeable. Tier 0 at level 1 also gives TierUpgrade. Any
        /// other level gives None. In the else-if, &amp;&amp; binds tighter than ||.
        /// </summary>
        public UpradeOperationType ValidateUpgradeOperationType()
        {
            if (BuildingData.Tier > 0 && BuildingData.UpgradeLevel < _buildingSettings.Tiers[BuildingData.Tier].TierUpgradeLevelRequirement)
            {
                return UpradeOperationType.SubTierUpgrade;
            }
            else if (BuildingData.UpgradeLevel == _buildingSettings.Tiers[BuildingData.Tier].TierUpgradeLevelRequirement ||
                     BuildingData.UpgradeLevel == 1 && BuildingData.Tier == 0)
            {
                if (_buildingSettings.Tiers[BuildingData.Tier].UpgradeableToNextTier)
                {
                    return UpradeOperationType.TierUpgrade;
                }
            }
            return UpradeOperationType.None;
        }

        public bool JobIsTaskJob()
        {
            if (ActiveJob == null)
            {
                return false;
            }
            // Any job type other than the two upgrade types counts as a task, including
            // NotDefinedYet.
            return ActiveJob.JobType != JobType.BuildingTierUpgrade && ActiveJob.JobType != JobType.BuildingSubTierUpgrade;
        }

        public JobType GetUpgradeResultType()
        {
            // Reports the job type only once the job has expired, and NotDefinedYet before that.
            if (ActiveJobReady())
            {
                return ActiveJob.JobType;
            }
            else
            {
                return JobType.NotDefinedYet;
            }
        }

        public BuildingTierUpgradeResult TestTierUpgradeRequirements()
        {
            // The result depends only on the current tier's UpgradeableToNextTier: Upgrade when it
            // is true and TierMaxed otherwise.
            if (_buildingSettings.Tiers[BuildingData.Tier].UpgradeableToNextTier)
            {
                return BuildingTierUpgradeResult.Upgrade;
            }
            else if (!_buildingSettings.Tiers[BuildingData.Tier].UpgradeableToNextTier)
            {
                return BuildingTierUpgradeResult.TierMaxed;
            }
            else if (ActiveJob != null)
            {
                return BuildingTierUpgradeResult.HasAlreadyJob;
            }
            else
            {
                return BuildingTierUpgradeResult.Undefined;
            }
        }

        public BuildingTierUpgradeResult TestSubTierUpgradeRequirements()
        {
            // Always Upgrade, so in StartUpgradeJob the sub-tier branch runs whenever the
            // operation type is SubTierUpgrade.
            return BuildingTierUpgradeResult.Upgrade;
        }

        public void UpdateBuildingView()
        {
            // Without player or theme data the method returns before touching anything, including
            // the workshop button.
            if (GenericManager<PlayerManager>.Instance == null ||
                GenericManager<PlayerManager>.Instance.CurrentThemeData == null)
            {
                return;
            }

            bool themeIsDifferent = _currentDeployedTheme != GenericManager<PlayerManager>.Instance.CurrentThemeData.IslandTheme;
            bool tierIsDifferent = _currentDeployedTier != BuildingData.Tier;

            // The Workshop button follows tier even at tier 0, before the early return below.
            if (BuildingData.BuildingType == BuildingType.Workshop)
            {
                KingdomCanvasController.Instance.ShowWorkshopButton(BuildingData.Tier > 0);
            }

            if (BuildingData.Tier == 0)
            {
                return;
            }

            // The prefab is rebuilt only when the tier or theme differs from what is deployed, so
            // repeated calls are cheap.
            if (tierIsDifferent || themeIsDifferent)
            {
                _currentDeployedTheme = GenericManager<PlayerManager>.Instance.CurrentThemeData.IslandTheme;
                _currentDeployedTier = BuildingData.Tier;

                if (CurrentBuilding != null)
                {
                    Destroy(CurrentBuilding);
                }

                RawPrefabList list = KingdomDataStore.Reference.GetThemedKingdomBuildingPrefab(_currentDeployedTheme, BuildingData.BuildingType);
                // Tiers beyond the prefab list reuse the last prefab. For example, with 3 prefabs,
                // tier 5 gives index 2.
                int index = Mathf.Min(_currentDeployedTier, list.GameObjects.Count-1);
                GameObject o = list.GameObjects[index];
                CurrentBuilding = Instantiate(o, transform.position, Quaternion.identity, this.transform);
            }
        }

        public void GoToBuilding()
        {
            // Navigation only works in the Kingdom state. Otherwise the call is ignored.
            if (GenericManager<StateManager>.Instance.CurrentState != GameState.Kingdom)
            {
                return;
            }
            KingdomStateManager.Instance.GoToBuilding();
        }
    }
}
