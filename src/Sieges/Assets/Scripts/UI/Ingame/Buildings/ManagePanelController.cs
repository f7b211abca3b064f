/*
 * Shows one building job. A caller first passes the building, job settings and status; OnEnable
 * then refreshes the worker slots and the content. UpdateContent picks the texts by status.
 * ConfirmTask shows the description and the worker-dependent duration or success chance, and
 * enables accept only if a worker is free. TaskCompleted and TaskFailed show the reward to
 * collect. The reward icon and "+amount" text come from the job's reward type, or from the first
 * fail reward when the task failed.
 */
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;
using SiegeCastles.Services.RemoteSettings;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SiegeCastles
{
    public class ManagePanelController : PanelControllerBase
    {
        [SerializeField] private TextMeshProUGUI _targetTaskName;
        [SerializeField] private TextMeshProUGUI _targetTaskDescription;
        [SerializeField] private TextMeshProUGUI _targetTaskResultDescription;
        [SerializeField] private StarBarController _starBar;
        [SerializeField] private Image _rewardIcon;
        [SerializeField] private TextMeshProUGUI _rewardText;
        [SerializeField] private WorkersSlotPanel _workersSlotPanel;
        [SerializeField] private TextMeshProUGUI _workersSlotPanelText;
        [SerializeField] private WorkersInfoPanel _workersInfoPanelNormal;
        [SerializeField] private WorkersInfoPanel _workersInfoPanelTavern;
        [SerializeField] private TextMeshProUGUI _returnedWorkers;
        [SerializeField] private ContentSizeFitter _content;

        private JobSettings _targetJobSettings;
        private BuildingController _targetBuildingController;
        private BuildingMasterPanelStatus _status;

        private void OnEnable()
        {
            // Registration happens on every enable and is undone in OnDisable; the base Initialize
            // is not called, so _initialize keeps its value.
            UIMasterController.Instance.PanelControllers.Add(this);

            if (PlayerManager.Instance.PlayerData.ActivateFirstTutorial == 1)
            {
                // During the first tutorial, a tap hint is placed on the accept button.
                TutorialKingdomManagerFirstTime.Instance.ActivateTutorialFinger(_acceptButton.GetComponent<RectTransform>(), AnimationParameters.ActivateTap.ToString());
            }

            // The slot panel is refreshed before the content, because UpdateContent reads the
            // assigned worker count from it.
            UpdateWorkerSlotPanel();
            UpdateContent();
        }

        private void OnDisable()
        {
            UIMasterController.Instance.PanelControllers.Remove(this);
        }

        /// <summary>
        /// Must be called before UpdateContent runs. UpdateContent checks only the building for
        /// null and uses _targetJobSettings directly.
        /// </summary>
        public void ReceiveTargetBuildingAndJobSettings(BuildingController targetBuildingController, JobSettings jobSettings)
        {
            _targetBuildingController = targetBuildingController;
            _targetJobSettings = jobSettings;
        }

        public int GetAssignedWorkers()
        {
            if (_workersSlotPanel != null)
            {
                return _workersSlotPanel.WorkersAssigned;
            }
            // Without a slot panel, the count is 0, which gives a probability of 0 in tavern mode.
            return 0;
        }

        /// <summary>
        /// Only stores the status; the display changes at the next UpdateContent call.
        /// </summary>
        public void ChangeDisplayStatus(BuildingMasterPanelStatus newStatus)
        {
            _status = newStatus;
        }

        /// <summary>
        /// This helper and the two that follow skip unassigned labels, so a prefab may leave any of
        /// them out.
        /// </summary>
        private void UpdateTargetTaskName(LocalizationKey localizationKey)
        {
            if (_targetTaskName != null)
            {
                TranslationService.Instance.Set(_targetTaskName, localizationKey);
            }
        }

        private void UpdateTargetTaskDescription(LocalizationKey localizationKey)
        {
            if (_targetTaskDescription != null)
            {
                TranslationService.Instance.Set(_targetTaskDescription, localizationKey);
            }
        }

        private void UpdateTargetTaskResultDescription(LocalizationKey localizationKey)
        {
            if (_targetTaskResultDescription != null)
            {
                TranslationService.Instance.Set(_targetTaskResultDescription, localizationKey);
            }
        }

        private void UpdateStarBar(int stars, StarType starType)
        {
            if (_starBar != null)
            {
                _starBar.DisplayStars(stars, starType);
            }
        }

        private void UpdateWorkerSlotPanel()
        {
            if (_workersSlotPanel != null)
            {
                _workersSlotPanel.OpenProtocol();
            }
        }

        /// <summary>
        /// The public override always shows the worker-info view, not the reward-collection view.
        /// </summary>
        public override void UpdateTaskInfo()
        {
            UpdateTaskInfo(false);
        }

        private void UpdateTaskInfo(bool rewardCollection = false)
        {
            // Returns early when the panel is inactive, so nothing is touched while hidden.
            if (!gameObject.activeSelf)
                return;

            Sprite icon = null;
            // The amount is appended to "+"; a gold reward of 50 reads "+50". A reward type with
            // no case leaves the icon null and the text "+".
            string rewardDescriptionText = "+";

            var jobRewardType = _targetJobSettings.JobReward.JobRewardType;

            if (_status != BuildingMasterPanelStatus.TaskFailed)
            {
                switch (jobRewardType)
                {
                    case JobRewardType.GoldReward:
                        icon = ItemDataStore.Reference.GetResourceSpriteOrDefault(ResourceType.Gold);
                        rewardDescriptionText += _targetJobSettings.JobReward.GetRewardValue().ToString();
                        break;

                    case JobRewardType.GemsReward:
                        icon = ItemDataStore.Reference.GetResourceSpriteOrDefault(ResourceType.Gems);
                        rewardDescriptionText += _targetJobSettings.JobReward.GetRewardValue().ToString();
                        break;

                    case JobRewardType.ChestPointsReward:
                        icon = ItemDataStore.Reference.GetResourceSpriteOrDefault(ResourceType.ChestPoints);
                        rewardDescriptionText += _targetJobSettings.JobReward.GetRewardValue().ToString();
                        break;

                    case JobRewardType.SpiritPointsReward:
                        icon = ItemDataStore.Reference.GetResourceSpriteOrDefault(ResourceType.SpiritPoints);
                        rewardDescriptionText += _targetJobSettings.JobReward.GetRewardValue().ToString();
                        break;

                    case JobRewardType.ExperienceReward:
                        icon = ItemDataStore.Reference.GetResourceSpriteOrDefault(ResourceType.Experience);
                        rewardDescriptionText += _targetJobSettings.JobReward.GetRewardValue().ToString();
                        break;

                    case JobRewardType.ScrapReward:
                        icon = ItemDataStore.Reference.GetResourceSpriteOrDefault(ResourceType.Scrap);
                        rewardDescriptionText += _targetJobSettings.JobReward.GetRewardValue().ToString();
                        break;

                    case JobRewardType.JobRewardItems:
                        // Only the first reward item is shown, and the list must have at least one
                        // entry.
                        icon = _targetJobSettings.JobReward.JobRewardItems[0].GetSprite();
                        rewardDescriptionText += _targetJobSettings.JobReward.JobRewardItems[0].GetRewardAmount().ToString();
                        break;
                }
            }
            else
            {
                // On failure the type is ignored and the first fail reward is used; JobFailRewards
                // must not be empty.
                rewardDescriptionText += _targetJobSettings.JobReward.JobFailRewards[0].GetRewardAmount().ToString();
                icon = _targetJobSettings.JobReward.JobFailRewards[0].GetSprite();
            }

            if (!rewardCollection)
            {
                // Normal jobs show a duration that shrinks or grows with the assigned workers.
                // Tavern jobs keep the fixed length and show a success chance that depends on the
                // workers.
                if (_targetJobSettings.JobReward.JobRewardMode == JobRewardMode.Normal)
                {
                    _workersInfoPanelNormal.gameObject.SetActive(true);
                    _workersInfoPanelTavern.gameObject.SetActive(false);

                    _workersSlotPanelText.text = TranslationService.Instance.Get(LocalizationKey.WorkersAddDescription);

                    _workersInfoPanelNormal.Time.text = "<sprite=38> " + Utility.DisplayTime(GetJobLength(GetAssignedWorkers()), TimeManager.GetCurrentTime());
                    _workersInfoPanelNormal.Text.text = TranslationService.Instance.Get(LocalizationKey.KingdomJobGain);
                    _workersInfoPanelNormal.Text.text += rewardDescriptionText;
                }
                else if (_targetJobSettings.JobReward.JobRewardMode == JobRewardMode.Tavern)
                {
                    _workersInfoPanelNormal.gameObject.SetActive(false);
                    _workersInfoPanelTavern.gameObject.SetActive(true);

                    _workersSlotPanelText.text = TranslationService.Instance.Get(LocalizationKey.WorkersAddDescriptionTavern);

                    _workersInfoPanelTavern.Time.text = "<sprite=38> " + Utility.DisplayTime(_targetJobSettings.LengthInSeconds, TimeManager.GetCurrentTime());
                    _workersInfoPanelTavern.Text.text = GetJobProbability(GetAssignedWorkers()).ToString() + "%";
                    // The chance is a percentage scaled to 0–1, so 75 fills three quarters of the
                    // bar.
                    _workersInfoPanelTavern.Fill.fillAmount = GetJobProbability(GetAssignedWorkers()) / 100f;
                    _workersInfoPanelTavern.Icon.sprite = icon;
                    _workersInfoPanelTavern.Count.text = rewardDescriptionText;
                }
            }
            else
            {
                // In collection mode, _rewardText is used without a null check, while the icon and
                // returned-workers labels are optional.
                _rewardText.text = rewardDescriptionText;
                if (_rewardIcon != null)
                {
                    _rewardIcon.gameObject.SetActive(true);
                    _rewardIcon.sprite = icon;
                }
                // The returned-worker count is shown only while the building still has an active
                // job.
                if (_returnedWorkers != null && !_targetBuildingController.NoActiveJobGoingOn())
                {
                    _returnedWorkers.text = _targetBuildingController.ActiveJob.AssignedWorkers.ToString();
                }
            }
        }

        public int GetJobLength(int workers)
        {
            return JobManager.Instance.CountJobLengthByDeployedWorkers(_targetJobSettings.LengthInSeconds, workers);
        }

        /// <summary>
        /// The list is indexed by worker count minus one. With 3 workers and five entries, index 2
        /// is used. Zero workers, or more workers than entries, gives 0.
        /// </summary>
        public int GetJobProbability(int workers)
        {
            if (_targetJobSettings.JobReward.JobProbabilities.Count >= workers && workers > 0)
                return _targetJobSettings.JobReward.JobProbabilities[workers - 1];
            else
                return 0;
        }

        /// <summary>
        /// No per-second updates.
        /// </summary>
        public override void UpdateEverySecond() { }

        public override void UpdateContent()
        {
            // Nothing is shown until a building has been passed in.
            if (_targetBuildingController == null)
            {
                // Do nothing.
                return;
            }

            UpdateTargetTaskName(_targetJobSettings.JobNameKey);
            UpdateStarBar(_targetJobSettings.JobStarRating, StarType.Tier1);

            switch (_status)
            {
                case BuildingMasterPanelStatus.ConfirmTask:
                    UpdateTargetTaskDescription(_targetJobSettings.JobDescriptionKey);
                    UpdateTaskInfo(false);
                    // Accept is enabled only when at least one worker is available.
                    UpdateAcceptButtonStatus(KingdomManager.Instance.HasEnoughWorkers(1));
                    break;

                case BuildingMasterPanelStatus.TaskCompleted:
                    UpdateTargetTaskResultDescription(_targetJobSettings.JobResultDescriptionKey);
                    UpdateTaskInfo(true);
                    break;

                case BuildingMasterPanelStatus.TaskFailed:
                    // Together with _status being TaskFailed, this makes UpdateTaskInfo show the
                    // fail reward.
                    UpdateTargetTaskResultDescription(_targetJobSettings.JobFailedDescriptionKey);
                    UpdateTaskInfo(true);
                    break;
            }
        }
    }
}
