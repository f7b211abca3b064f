/*
 * Drives one building card in the kingdom slot list. Initialize must set the building's
 * controller, its type's BuildingSettings and its BuildingData before any update runs. UpdateCard
 * hides cards for Idle buildings and for tier-0 buildings in Upgrade mode; otherwise it fills the
 * name, description, icon, stars and a state icon chosen by GetState. UpdateRemainingUpgradeTime
 * and UpdateTimeRemainingMessage show the countdown of a running build or upgrade and, once it
 * expires, show a ready message with blinking and a green fill. OnClick opens the master panel in
 * the matching status or shows a busy error.
 */
using UnityEngine;
using TMPro;
using UnityUtilities;

namespace SiegeCastles
{
    public class BuildingSlotCardController : SlotCardControllerBase
    {
        private BuildingSettings _buildingSettings;
        private BuildingData _buildingData;
        [SerializeField] private GameObject _tierUpgradeNotification = null;
        [SerializeField] private TextMeshProUGUI _tierUpgradeNotificationText = null;

        /// <summary>
        /// Classifies the next upgrade: tier 0 means a build, an UpgradeLevel of 5 or more on a
        /// higher tier means a tier upgrade, and a lower level means a sub-level upgrade. With no
        /// valid operation, the state is CantUpgrade. For example, Tier 2 at level 5 gives
        /// TierUpgradeAvailable, and Tier 2 at level 3 gives Upgrade.
        /// </summary>
        private JobState GetState()
        {
            if (_buildingController.ValidateUpgradeOperationType() != UpradeOperationType.None)
            {
                if (_buildingData.Tier == 0)
                {
                    return JobState.Build;
                }
                else
                {
                    if (_buildingData.UpgradeLevel >= 5)
                    {
                        return JobState.TierUpgradeAvailable;
                    }
                    else
                    {
                        return JobState.Upgrade;
                    }
                }
            }
            else
            {
                return JobState.CantUpgrade;
            }
        }

        public override void UpdateRemainingUpgradeTime()
        {
            if (_buildingController.ActiveJob != null && !_buildingController.JobIsTaskJob())
            {
                // The expiry is the job start time plus the job length in seconds, and the
                // RemainingTime result is treated as a still-running flag.
                var expiryDate = _buildingController.ActiveJob.JobStartTime.AddSeconds(_buildingController.ActiveJob.GetJobLength());
                var remainingTimeStatus = _timeDisplay.RemainingTime(expiryDate);

                // While the green ready fill is off, the card bottom follows that flag; once the
                // fill is on, the bottom stays as UpdateTimeRemainingMessage left it.
                if (!_greenFill.enabled) CardBottom.gameObject.SetActive(remainingTimeStatus);

                if (!remainingTimeStatus)
                {
                    UpdateTimeRemainingMessage();
                }
            }

            UpdateRestrictedIconState();
        }

        public void UpdateTierUpgradeStatus()
        {
            // The notice needs both a tier-up state and no active job, so it stays hidden while
            // any job runs.
            if (GetState() == JobState.TierUpgradeAvailable && _buildingController.ActiveJob == null)
            {
                _tierUpgradeNotificationText.text = GenericManager<TranslationService>.Instance.Get(LocalizationKey.TierUpgradeAvailable);
                _tierUpgradeNotification.SetActive(true);
            }
            else
            {
                _tierUpgradeNotification.SetActive(false);
            }
        }

        public override void OnClick()
        {
            // Any job other than a tier or sub-tier upgrade blocks the card with an error.
            // Otherwise, a job that is not ready, or no job at all, leads to the build
            // confirmation, and a ready job leads to the completion panel.
            if (_buildingController.ActiveJob != null && _buildingController.ActiveJob.JobType != JobType.BuildingTierUpgrade && _buildingController.ActiveJob.JobType != JobType.BuildingSubTierUpgrade)
            {
                GenericManager<PopupManager>.Instance.ErrorMessagePopup.ShowPopup(LocalizationKey.KingdomErrorBuildingInUse);
            }
            else if (!_buildingController.ActiveJobReady())
            {
                BuildingPanelMasterController.Instance.ChangeStatus(BuildingMasterPanelStatus.ConfirmBuildOrder, _buildingController);
            }
            else
            {
                BuildingPanelMasterController.Instance.ChangeStatus(BuildingMasterPanelStatus.BuildingCompleted, _buildingController);
            }
        }

        public void Initialize(BuildingController buildingController)
        {
            _buildingController = buildingController;
            _buildingSettings = KingdomDataStore.BuildingSettingsByType(buildingController.BuildingType);
            _buildingData = buildingController.BuildingData;
            // The green fill starts off so that UpdateRemainingUpgradeTime lets the countdown
            // control the card bottom.
            _greenFill.enabled = false;
        }

        public override void UpdateRestrictedIconState()
        {
            // Uses the same busy rule as OnClick, so the restricted icon shows only for jobs that
            // are not building upgrades.
            if (_buildingController.ActiveJob != null && _buildingController.ActiveJob.JobType != JobType.BuildingTierUpgrade && _buildingController.ActiveJob.JobType != JobType.BuildingSubTierUpgrade)
            {
                _restrictedIcon.enabled = true;
            }
            else
            {
                _restrictedIcon.enabled = false;
            }
        }

        public override void UpdateCard()
        {
            // Idle buildings never show a card, and buildings in Upgrade mode show one only above
            // tier 0.
            if (_buildingSettings.BuildingMode == BuildingMode.Idle || (_buildingData.Tier == 0 && _buildingSettings.BuildingMode == BuildingMode.Upgrade))
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            GenericManager<TranslationService>.Instance.Set(_cardName, _buildingSettings.Tiers[_buildingData.Tier].BuildingNameInCurrentTierKey);
            GenericManager<TranslationService>.Instance.Set(_description, _buildingSettings.DescriptionKey);
            _cardIcon.sprite = _buildingSettings.Tiers[_buildingData.Tier].IconInCurrentTier;

            // Stars appear above tier 0 when the current tier has a non-zero level requirement,
            // and they show the current UpgradeLevel.
            if (_buildingData.Tier > 0 && _buildingSettings.Tiers[_buildingData.Tier].TierUpgradeLevelRequirement > 0)
            {
                _starBar.gameObject.SetActive(true);
                _starBar.DisplayStars(_buildingData.UpgradeLevel, _starBar.GetCorrectStarType(_buildingData.Tier));
            }
            else
            {
                _starBar.gameObject.SetActive(false);
            }

            if (_buildingController.ValidateUpgradeOperationType() != UpradeOperationType.None)
            {
                // The state icon is looked up in KingdomDataStore by the GetState result.
                _stateIcon.sprite = KingdomDataStore.Reference.GetBuildingJobIcon(this.GetState());
                _stateBase.gameObject.SetActive(true);
                this.UpdateRestrictedIconState();
            }
            else
            {
                _stateBase.gameObject.SetActive(false);
            }

            UpdateTimeRemainingMessage();
        }

        public void UpdateTimeRemainingMessage()
        {
            // The ready message applies only to an expired job that is not a task job; a
            // CantUpgrade state matches none of the inner branches and leaves the card unchanged.
            if (!_buildingController.NoActiveJobGoingOn() && !_buildingController.JobIsTaskJob() && _buildingController.ActiveJob.JobExpired())
            {
                if (this.GetState() == JobState.Build)
                {
                    _timeDisplay.SetNoMoreTimeRemainingMessage(GenericManager<TranslationService>.Instance.Get(LocalizationKey.ConstructionCompleted));
                    _stateAnimator.SetBool("Blinking", true);
                    CardBottom.gameObject.SetActive(true);
                    _greenFill.enabled = true;
                }
                else if (this.GetState() == JobState.Upgrade)
                {
                    _timeDisplay.SetNoMoreTimeRemainingMessage(GenericManager<TranslationService>.Instance.Get(LocalizationKey.KingdomUpgradeReady));
                    _stateAnimator.SetBool("Blinking", true);
                    CardBottom.gameObject.SetActive(true);
                    _greenFill.enabled = true;
                }
                else if (this.GetState() == JobState.TierUpgradeAvailable)
                {
                    _timeDisplay.SetNoMoreTimeRemainingMessage(GenericManager<TranslationService>.Instance.Get(LocalizationKey.KingdomUpgradeReady));
                    _stateAnimator.SetBool("Blinking", true);
                    CardBottom.gameObject.SetActive(true);
                    _greenFill.enabled = true;
                }
            }
            else
            {
                // In any other case, blinking stops, the message is cleared, and the bottom and
                // green fill are hidden.
                _stateAnimator.SetBool("Blinking", false);
                _timeDisplay.SetNoMoreTimeRemainingMessage("");
                CardBottom.gameObject.SetActive(false);
                _greenFill.enabled = false;
            }
        }
    }
}
