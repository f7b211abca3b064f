/*
 * Drives one job card in a building's task list. Initialize binds the card to a building and a
 * job's settings and fills in the name and icon; the other members read those two fields, so
 * Initialize must run first. UpdateCard writes the reward text and state icon.
 * UpdateRemainingUpgradeTime runs the countdown while this card's job is the building's active
 * job, and UpdateTimeRemainingMessage switches the card to its completed look once that job has
 * expired. A click opens the confirm, failed or completed status, and the card counts as
 * restricted when the building is running a different job.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityUtilities;

namespace SiegeCastles
{
    public class TaskSlotCardController : SlotCardControllerBase
    {
        private JobSettings _jobSettings;
        
        public JobSettings JobSettings => _jobSettings;

        /// <summary>
        /// If the card cannot interact by player click this property is true
        /// </summary>
        public new bool IsRestricted =>
            _buildingController.ActiveJob != null && !JobIsCurrentActiveJob();
        
        /// <summary>
        /// Get the real duration length after reduce the length for the amount of workers sent into the Job
        /// </summary>
        /// <param name="workers">Amount of workers sent</param>
        /// <returns>The new length based on the amount of workers sent</returns>
        public int GetJobLength(int workers) => GenericManager<JobManager>.Instance.CountJobLengthByDeployedWorkers(_jobSettings.LengthInSeconds, workers);
        
        /// <summary>
        /// This reads ActiveJob without a null check, so callers check ActiveJob first.
        /// </summary>
        private bool JobIsCurrentActiveJob() => _buildingController.ActiveJob.JobIdentifier == _jobSettings.JobIdentifier;

        private void OnEnable()
        {
            // The skip control and the star bar are hidden every time the card is enabled.
            HardCurrencyTimeSkip.gameObject.SetActive(false);
            _starBar.gameObject.SetActive(false);
        }
        
        public void Initialize(BuildingController buildingController, JobSettings jobSettings)
        {
            _jobSettings = jobSettings;
            _buildingController = buildingController;
            GenericManager<TranslationService>.Instance.Set(_cardName, _jobSettings.JobNameKey);
            _cardIcon.sprite = _jobSettings.JobIcon;
            HardCurrencyTimeSkip.Refresh();
            // The green fill stays off until UpdateTimeRemainingMessage finds this card's job
            // expired.
            _greenFill.enabled = false;
        }
        
        public override void OnClick()
        {
            // A building that is busy shows an error when the running job is another one, or when
            // it is this job but not yet ready.
            if (_buildingController.ActiveJob != null)
            {
                if (!_buildingController.ActiveJobReady() || !JobIsCurrentActiveJob())
                {
                    GenericManager<PopupManager>.Instance.ErrorMessagePopup.ShowPopup(LocalizationKey.KingdomErrorBuildingInUse, 2);
                    return;
                }
            }

            // Reached with no active job, or with this card's job active and ready. When
            // ActiveJobReady is false the confirm panel opens; otherwise the job's IsFailed flag
            // chooses between the failed and completed panels.
            if (!_buildingController.ActiveJobReady())
            {
                BuildingPanelMasterController.Instance.ChangeStatus(BuildingMasterPanelStatus.ConfirmTask, _buildingController, _jobSettings);
            }
            else if (_buildingController.ActiveJob.IsFailed)
            {
                BuildingPanelMasterController.Instance.ChangeStatus(BuildingMasterPanelStatus.TaskFailed,  _buildingController, _jobSettings);
            }
            else
            {
                BuildingPanelMasterController.Instance.ChangeStatus(BuildingMasterPanelStatus.TaskCompleted, _buildingController, _jobSettings);
            }
        }
        
        public override void UpdateCard()
        {
            var icon = KingdomDataStore.Reference.GetTaskJobIcon();

            // The state icon and restricted state are only refreshed when the data store returns
            // an icon.
            if (icon != null)
            {
                _stateIcon.sprite = icon;
                UpdateRestrictedIconState();
            }
            
            var rewardString = " + ";
            var type = _jobSettings.JobReward.JobRewardType;
            // For item rewards, the amount and the icon both come from the first item only. For
            // example, a gold reward of 50 gives " + 50 <sprite=30>".
            if (type == JobRewardType.JobRewardItems)
            {
                rewardString += _jobSettings.JobReward.JobRewardItems[0].GetRewardAmount().ToString();
            }
            else
            {
                rewardString += _jobSettings.JobReward.GetRewardValue().ToString();
            }

            // Reward types not listed, and item types other than the three handled, get no sprite
            // tag after the amount.
            switch (type)
            {
                case JobRewardType.GoldReward:
                    rewardString += " <sprite=30>";
                    break;
                case JobRewardType.GemsReward:
                    rewardString += " <sprite=31>";
                    break;
                case JobRewardType.ChestPointsReward:
                    rewardString += " <sprite=9>";
                    break;
                case JobRewardType.SpiritPointsReward:
                    rewardString += " <sprite=36>";
                    break;
                case JobRewardType.ExperienceReward:
                    rewardString += " <sprite=32>";
                    break;
                case JobRewardType.ScrapReward:
                    rewardString += " <sprite=47>";
                    break;
                case JobRewardType.JobRewardItems:
                    var singleRewardType = _jobSettings.JobReward.JobRewardItems[0].GetGenericRewardType();
                    switch (singleRewardType)
                    {
                        case GenericRewardType.Interior:
                            rewardString += " <sprite=17>";
                            break;
                        case GenericRewardType.RoomBlock:
                            rewardString += " <sprite=18>";
                            break;
                        case GenericRewardType.Weapon:
                            rewardString += " <sprite=19>";
                            break;
                    }
                    break;
            }
            
            _description.text = rewardString;

            UpdateTimeRemainingMessage();
        }

        public void UpdateTimeRemainingMessage()
        {
            // The completed look applies only when the building has a running job, that job is
            // this card's, and it has expired.
            if (!_buildingController.NoActiveJobGoingOn() && JobIsCurrentActiveJob() && _buildingController.ActiveJob.JobExpired())
            {
                // Passing true writes the message to the label immediately rather than waiting for
                // the countdown to run out.
                _timeDisplay.SetNoMoreTimeRemainingMessage(GenericManager<TranslationService>.Instance.Get(LocalizationKey.TaskCompleted), true);
                _stateAnimator.SetBool("Blinking", true);
                CardBottom.gameObject.SetActive(true);
                _greenFill.enabled = true;
            }
            else
            {
                _stateAnimator.SetBool("Blinking", false);
                // Clears the end message so that an expired countdown leaves the label empty.
                _timeDisplay.SetNoMoreTimeRemainingMessage("", true);
                CardBottom.gameObject.SetActive(false);
                _greenFill.enabled = false;
            }
        }

        public override void UpdateRemainingUpgradeTime()
        {
            if (_buildingController.ActiveJob != null)
            {
                if (JobIsCurrentActiveJob())
                {
                    var startTime = _buildingController.ActiveJob.JobStartTime;
                    var jobLengthInSec = _buildingController.ActiveJob.GetJobLength();
                    var expectedEndTime = startTime.AddSeconds(jobLengthInSec);
                    // RemainingTime draws the countdown and returns false once the end time is
                    // reached.
                    var remaining = _timeDisplay.RemainingTime(expectedEndTime);
                    // Once the completed look has turned the green fill on, the bottom stays
                    // visible; otherwise it shows only while time remains.
                    if (!_greenFill.enabled)
                    {
                        CardBottom.gameObject.SetActive(remaining);
                    }

                    // When time runs out, the card switches to the completed look if the job
                    // reports itself expired.
                    if (!remaining)
                    {
                        UpdateTimeRemainingMessage();
                    }
                }
            }

            // The restricted icon is refreshed on every call, including when no job is running.
            UpdateRestrictedIconState();
        }
        
        public override void UpdateRestrictedIconState()
        {
            // Uses the same rule as IsRestricted: restricted only while another job occupies the
            // building.
            if (_buildingController.ActiveJob != null && !JobIsCurrentActiveJob())
            {
                _restrictedIcon.enabled = true;
            }
            else
            {
                _restrictedIcon.enabled = false;
            }
        }
    }
}
