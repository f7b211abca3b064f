/*
 * Shows the job cards of one target building and lets the player cycle between built buildings
 * that offer jobs. ReceiveTargetBuilding sets the controller, settings and data together.
 * RebuildCards reads the job group for the building's current tier, picks one of two scroll panels
 * by job mode, reuses pooled card objects and initialises one card per job. A feature flag adds or
 * removes an extra farm job, settling any active job of that kind on removal. A per-second tick
 * refreshes card times and, for weighted groups, rebuilds the cards when the group's timer runs
 * out.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityUtilities;

namespace SiegeCastles
{
	public class KingdomTaskListController : PanelControllerBase
	{
		private List<TaskSlotCardController> _cards = new List<TaskSlotCardController>();
		/// <summary>
		/// Scratch list, refilled on each CycleBuildings call with the built buildings that have
		/// jobs.
		/// </summary>
		private List<BuildingController> _currentBuildingsCollection = new List<BuildingController>();

		[Tooltip( "Drag here building name text field" )]
		[SerializeField] private TextMeshProUGUI _targetBuildingName;
		[Tooltip( "Drag here reference to left cycle arrowButton" )]
		[SerializeField] GameObject _leftCycleButton;
		[Tooltip( "Drag here reference to right cycle arrowButton" )]
		[SerializeField] GameObject _rightCycleButton;

		private BuildingController _targetBuildingController;
		private BuildingSettings _targetBuildingSettings;
		private BuildingData _targetBuildingData;

		/// <summary>
		/// Job list behind the current cards; the per-second tick checks it for active jobs.
		/// </summary>
		private List<JobSettings> _jobSettings = new List<JobSettings>();

		[Tooltip( "Remove this after job A/B experiment" )]
		[SerializeField] private JobSettings _extraJob;

		public List<TaskSlotCardController> Cards { get { return _cards; } }

		private void OnEnable()
		{
			if( _initialize )
				Initialize();

			UpdateContent();
		}

		protected override void Initialize()
		{
			if ( UIMasterController.Instance != null )
			{
				UIMasterController.Instance.PanelControllers.Add( this );
				UIMasterController.Instance.UpdatesEverySecond.Add( this );
			}

			ReceiveDefaultBuilding();

			_initialize = false;
		}

		public void ReceiveDefaultBuilding()
        {
			ReceiveTargetBuilding( GetDefaultBuilding() );
		}

		/// <summary>
		/// Town wins over Farm when both are built. With neither built it returns null, which
		/// ReceiveTargetBuilding ignores, so the previous target stays in place.
		/// </summary>
		private BuildingController GetDefaultBuilding()
        {
			if( KingdomStateManager.Instance.KingdomController.BuildingLookup[BuildingType.Town].BuildingData.Tier > 0)
            {
				return KingdomStateManager.Instance.KingdomController.BuildingLookup[BuildingType.Town];
            }
			else if ( KingdomStateManager.Instance.KingdomController.BuildingLookup[BuildingType.Farm].BuildingData.Tier > 0 )
			{
				return KingdomStateManager.Instance.KingdomController.BuildingLookup[BuildingType.Farm];
			}

			Debug.LogError("Player has no building built yet and this panel should not be able to be opened in such conditions.");
			return null;
        }

		public void ReceiveTargetBuilding( BuildingController targetBuildingController )
        {
			if( targetBuildingController != null )
            {
				_targetBuildingController = targetBuildingController;
				_targetBuildingSettings = KingdomDataStore.BuildingSettingsByType( targetBuildingController.BuildingType );
				_targetBuildingData = targetBuildingController.BuildingData;
			}
		}

		public void CycleBuildings( bool cycleForward )
        {
			int loopIncrement = cycleForward ? +1 : -1;

			var currentBuildingColection = KingdomStateManager.Instance.KingdomController.BuildingLookup;
			_currentBuildingsCollection.Clear();

			int startIndex = 0;
			int currentIterator = -1;  //doing this because we dont want to count the unbuilt buildings

			foreach( var buildingEntry in currentBuildingColection.Values)
            {
				BuildingSettings buildingSettings = KingdomDataStore.BuildingSettingsByType( buildingEntry.BuildingType );
				JobSettingsGroup settings = buildingSettings.Tiers[buildingEntry.BuildingData.Tier].JobSettingsGroup;
				if ( buildingEntry.BuildingData.Tier > 0 && settings != null && settings.JobSettings.Count > 0 )
				{
					++currentIterator;
					_currentBuildingsCollection.Add( buildingEntry );
				}

				// currentIterator holds the index of the last eligible building added, so an
				// eligible target gets its own list index. With three eligible buildings and the
				// target last, startIndex is 2. Cycling forward gives 3, and Mod by 3 yields 0,
				// wrapping to the first building.
				if( _targetBuildingController.BuildingType == buildingEntry.BuildingType )
                {
					startIndex = currentIterator;
				}
			}

			int targetIndex = startIndex + loopIncrement;
			int maxIndex = _currentBuildingsCollection.Count;
			targetIndex = ModFix.Mod( targetIndex, maxIndex );
			ReceiveTargetBuilding( currentBuildingColection[_currentBuildingsCollection[targetIndex].BuildingType] );

			UpdateContent();
			BuildingPanelMasterController.Instance.ChangeStatus( BuildingMasterPanelStatus.Closed );
		}

		public void OpenTaskList( BuildingController buildingController )
        {
			// Activating first lets OnEnable run Initialize on the first open. The default target
			// set there is then replaced by the requested building.
			gameObject.SetActive( true );

			ReceiveTargetBuilding( buildingController );

			UpdateContent();
			BuildingPanelMasterController.Instance.ChangeStatus( BuildingMasterPanelStatus.Closed );
        }

		public override void UpdateContent()
		{
			if( !_initialize )
			{
				RebuildCards();
				UpdateSelf();
			}
		}

		public override void UpdateEverySecond()
		{
			UpdateCardRemainingUpgradeTimes();
        }

        public void ClosePanel()
		{
			if( GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial == 1 )
				return;

			gameObject.SetActive( false );
		}

		private void UpdateSelf()
        {
			GenericManager<TranslationService>.Instance.Set( _targetBuildingName, _targetBuildingSettings.Tiers[_targetBuildingData.Tier].BuildingNameInCurrentTierKey );
			// The arrows depend on the count of built buildings, not on the job-filtered list that
			// CycleBuildings walks.
			if (KingdomStateManager.Instance.KingdomController.BuiltBuildingQuantity() > 1)
			{
				_leftCycleButton.SetActive( true );
				_rightCycleButton.SetActive( true );
			}
			else
			{
				_leftCycleButton.SetActive( false );
				_rightCycleButton.SetActive( false );
			}
		}

		public void RebuildCards()
		{
			var jobSettingsGroup = _targetBuildingSettings.Tiers[_targetBuildingData.Tier].JobSettingsGroup;

            ScrollRect targetContainer;
            // Weighted groups use the second scroll panel with the reroll panel shown; every other
            // mode uses the first panel.
            if ( jobSettingsGroup.JobMode == JobMode.Weighted )
            {
                ScrollPanel1.gameObject.SetActive( false );
                ScrollPanel2.gameObject.SetActive( true );
                RerollPanel.gameObject.SetActive( true );
                targetContainer = ScrollPanel2;
            }
            else
            {
                ScrollPanel1.gameObject.SetActive( true );
                ScrollPanel2.gameObject.SetActive( false );
                RerollPanel.gameObject.SetActive( false );
                targetContainer = ScrollPanel1;
            }

            _jobSettings = _targetBuildingSettings.Tiers[_targetBuildingData.Tier].JobSettingsGroup.GetJobSettings();
			// The extra job is appended only to a FarmTier1 list while the feature is on. The
			// Contains check keeps it from being added twice.
			if (_jobSettings.Count > 0 && _jobSettings[0].JobType == JobType.FarmTier1 && GenericManager<FeatureManager>.Instance.GetExtraFarmJob() && !_jobSettings.Contains(_extraJob) )
				_jobSettings.Add( _extraJob );
			else if (_jobSettings.Count > 0 && !GenericManager<FeatureManager>.Instance.GetExtraFarmJob() && _jobSettings.Contains( _extraJob ))
            {
                // Before the extra job is dropped, the first active FarmJobSlow1 job found for
                // each farm entry is handled in turn. It is marked ready, its reward is paid as
                // SpiritPoints and it is removed. The building's job GUID is then cleared, and the
                // kingdom data is reloaded and saved.
                foreach( var buildingData in GenericManager<KingdomManager>.Instance.KingdomData.Buildings)
                {
					if( buildingData.BuildingType == BuildingType.Farm )
                    {
						foreach( var job in GenericManager<JobManager>.Instance.GetActiveJobs())
                        {
							if( job.JobIdentifier == JobIdentifier.FarmJobSlow1)
                            {
								job.JobReady = true;
								GenericManager<ResourceManager>.Instance.GiveResource( ResourceType.SpiritPoints, job.Settings.JobReward.GetRewardValue(), "Reward", job.JobIdentifier.ToString(), false );
								GenericManager<JobManager>.Instance.RemoveReadyJob( job );
								buildingData.ActiveJobGUID = string.Empty;
								GenericManager<JobManager>.Instance.ReadActiveJobsFromKingdomData();
								GenericManager<KingdomManager>.Instance.SaveKingdomData();
								break;
                            }
                        }
                    }
                }
				_jobSettings.Remove( _extraJob );
            }

			// Only the shortfall is instantiated: with 2 pooled children and 4 jobs, 2 cards are
			// added. All children are then hidden and the first N reactivated, so any surplus
			// pooled cards stay hidden.
			for ( int i = targetContainer.content.childCount; i < _jobSettings.Count; i++ )
			{
				Instantiate( CardPrefab, targetContainer.content );
			}

			for ( int i = 0; i < targetContainer.content.childCount; i++ )
			{
				targetContainer.content.GetChild( i ).gameObject.SetActive( false );
			}

			_cards.Clear();
			int cardsIndex = 0;
			foreach ( var jobSettingsEntry in _jobSettings )
			{
				var buildingTaskCard = targetContainer.content.GetChild( cardsIndex );
				buildingTaskCard.gameObject.SetActive( true );
				var taskController = buildingTaskCard.GetComponent<TaskSlotCardController>();
				taskController.Initialize( _targetBuildingController, jobSettingsEntry );
				// Tags each card's job settings with the group's job type after Initialize.
				taskController.JobSettings.GroupType = jobSettingsGroup.JobType;
				
				_cards.Add( taskController );
				cardsIndex++;
			}

			foreach ( var taskCard in _cards )
			{
				taskCard.UpdateCard();
			}

			RebuildLayout();
		}

		private void UpdateCardRemainingUpgradeTimes()
		{
            // While the building master panel is open, the time skip button is disabled and
            // weighted groups are not checked. Card times still refresh below in both cases.
            if( BuildingPanelMasterController.Instance.Status == BuildingMasterPanelStatus.Closed)
            {
				var jobSettingsGroup = _targetBuildingSettings.Tiers[_targetBuildingData.Tier].JobSettingsGroup;
				if( jobSettingsGroup.JobMode == JobMode.Weighted )
				{
					// The time skip button is usable only while none of the listed jobs is active.
					if ( jobSettingsGroup.HasActiveJobs( _jobSettings ) )
						_timeSkipButton.interactable = false;
					else
						_timeSkipButton.interactable = true;

					// When cards re-randomize, rebuild cards and do not refresh card times
					if ( !_timeSkipDisplay.RemainingTime( jobSettingsGroup.GetEndTime() ) )
						RebuildCards();
				}
			}
            else
            {
				_timeSkipButton.interactable = false;
			}

            foreach ( var card in _cards )
			{
				card.UpdateRemainingUpgradeTime();
			}

            RebuildLayout();
		}

		public void RerollCards()
		{
			// Zeroes the group's start time, then rebuilds so the job list is read again after the
			// reset.
			_targetBuildingSettings.Tiers[_targetBuildingData.Tier].JobSettingsGroup.SetStartTime( 0 );
			RebuildCards();
		}
	}
}
