/*
 * Offers to finish a building's active job early by paying hard currency. The building comes from
 * either a building slot card or a task slot card. Start and Refresh cache the building controller
 * and run Update at once. Update re-runs when the active job changes or more than a second has
 * passed, recomputing the cost from the remaining seconds and re-initializing the spending
 * component with that cost, a source id and a description. A confirmed payment calls TimeSkip,
 * which skips the job and hides this object. Tutorial state advances both on enable and on a skip.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityUtilities;

namespace SiegeCastles
{
    public class HardCurrencyTimeSkip : MonoBehaviour
    {
        [SerializeField] private BuildingSlotCardController _buildingSlot;
        [SerializeField] private TaskSlotCardController _taskSlot;
        private BuildingController _buildingController;
        [SerializeField] private HardCurrencySpendingComponent _hardCurrencySpending;

        private bool _updateUi;
        private Job _currentJob;

        public string _jobType;
        private DateTime _lastTime;

        /// <summary>
        /// The building slot takes priority and the task slot is the fallback; with neither
        /// assigned, this throws.
        /// </summary>
        private BuildingController GetBuildingController()
        {
            if (_buildingSlot == null)
            {
                if (_taskSlot == null)
                {
                    throw new Exception("No slot controller reference assigned");
                }
                return _taskSlot.GetBuildingController();
            }
            return _buildingSlot.GetBuildingController();
        }

        /// <summary>
        /// Source id for the spending component: from a task slot it is "&lt;job
        /// identifier&gt;&lt;tier&gt;", and from a building slot it is "&lt;building
        /// type&gt;&lt;tier&gt;".
        /// </summary>
        private string GetSourceId()
        {
            if (_buildingSlot == null)
            {
                if (_taskSlot == null)
                {
                    throw new Exception("No slot controller reference assigned");
                }

                BuildingController buildingController = _taskSlot.GetBuildingController();
                return buildingController.ActiveJob.JobIdentifier.ToString() + buildingController.BuildingData.Tier.ToString();
            }

            BuildingController buildingController2 = _buildingSlot.GetBuildingController();
            return buildingController2.BuildingData.BuildingType.ToString() + buildingController2.BuildingData.Tier.ToString();
        }


        /// <summary>
        /// Calling Update right after caching the controller configures the button before the first
        /// frame's own Update.
        /// </summary>
        private void Start()
        {
            _buildingController = GetBuildingController();
            Update();
        }

        private void OnEnable()
        {
            // Moves the first tutorial to its time-skip step, but only while it is waiting at
            // FarmConstructionTaskReady.
            if (PlayerManager.Instance.PlayerData.ActivateFirstTutorial == 1 && TutorialManager.Instance.TutorialState == TutorialState.FarmConstructionTaskReady)
            {
                TutorialManager.Instance.TutorialState = TutorialState.TapToHardCurrencyTimeSkip;
            }
        }

        /// <summary>
        /// Lets other code re-resolve the building controller, for example after the slot's
        /// building changes, and refresh straight away.
        /// </summary>
        public void Refresh()
        {
            _buildingController = GetBuildingController();
            Update();
        }

        private void Update()
        {
            DateTime currentTime = TimeManager.GetCurrentTime();
            // _lastTime starts at DateTime.MinValue, so the first call always refreshes. After
            // that, a refresh happens on a job change or once more than a second has passed.
            _updateUi = _buildingController.ActiveJob != _currentJob || _lastTime.AddSeconds(1) < currentTime;
            if (!_updateUi) return;
            _lastTime = TimeManager.GetCurrentTime();

            _buildingController = GetBuildingController();
            _currentJob = _buildingController.ActiveJob;
            // With no active job, the spending component keeps its last configuration.
            if (_currentJob == null) return;
            _updateUi = !_updateUi;
            // The cost is derived from the remaining seconds with a power of 0.47, so as the job
            // runs down, each refresh gives a new cost.
            int cost = ResourceManager.Instance.HardCurrencySubstitutionForTime(_currentJob.GetRemainingSeconds(),power: .47f);

            PaymentConfirmationPopup paymentConfirmationPopup = PopupManager.Instance.PaymentConfirmationPopup;
            _currentJob.ToString();
            // Re-initializing about once a second keeps the button's cost and the description's
            // remaining time current.
            _hardCurrencySpending.Initialize(paymentConfirmationPopup, PopupManager.Instance.ErrorMessagePopup, cost, TimeSkip, FailedTimeSkip, GetSourceId(), GetTimeSkipLocalization());

        }

        private string GetTimeSkipLocalization()
        {
            // Building upgrade jobs are named after the building at its current tier; other jobs
            // use the job's own name key.
            LocalizationKey localizationKey = (_currentJob.JobType == JobType.BuildingTierUpgrade || _currentJob.JobType == JobType.BuildingSubTierUpgrade) ? _buildingController.Settings.GetNameKey(_buildingController.BuildingData.Tier) : _currentJob.Settings.JobNameKey;
            string jobName = TranslationService.Instance.Get(localizationKey);
            // The TimeSkip template receives the job name and the remaining time as readable text.
            return string.Format(TranslationService.Instance.Get(LocalizationKey.TimeSkip), jobName, Utility.GetPrettyTime(TimeSpan.FromSeconds(_currentJob.GetRemainingSeconds())));
        }


        public void TimeSkip()
        {
            if (PlayerManager.Instance.PlayerData.ActivateFirstTutorial == 1)
            {
                TutorialManager.Instance.TutorialState = TutorialState.HardCurrencyTimeSkipReady;
            }

            // Skips the job's full length rather than the remaining seconds.
            _buildingController.ActiveJob.SkipSeconds(_buildingController.ActiveJob.GetJobLength());
            UIMasterController.Instance.UpdateUI();
            // Hiding the object also stops Update, so no further re-initialization happens after
            // the skip.
            gameObject.SetActive(false);
        }

        public void FailedTimeSkip(CurrencyPurchaseFailReason reason)
        {

        }
    }
}
