/*
 * Keeps a list of cards for the kingdom buildings the player has unlocked. The first enable
 * registers the panel with UIMasterController and builds every card. Later enables and content
 * updates only add cards for newly unlocked buildings and refresh the rest. Each second, the
 * cards' remaining upgrade times refresh and the layout is rebuilt.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
	public class KingdomBuildingsListController : PanelControllerBase
	{
		private List<BuildingSlotCardController> _cards = new List<BuildingSlotCardController>();

		public List<BuildingSlotCardController> Cards { get { return _cards; } }

		private void OnEnable()
		{
			// _initialize stays true until Initialize has run once, so the full rebuild happens
			// only on the first enable.
			if( _initialize )
				Initialize();
			else
				UpdateCards();
			foreach(var card in _cards)
            {
				card.UpdateTierUpgradeStatus();
            }
		}

		protected override void Initialize()
		{
			if ( UIMasterController.Instance != null )
			{
				UIMasterController.Instance.PanelControllers.Add( this );
				UIMasterController.Instance.UpdatesEverySecond.Add( this );
            }

			RebuildCards( true );

			_initialize = false;
		}

		/// <summary>
		/// With destroyExisting false, existing cards are kept and only missing ones are appended,
		/// in BuildingSettingsDataStore order.
		/// </summary>
		public void RebuildCards( bool destroyExisting )
		{
			if ( destroyExisting )
			{
				foreach ( var card in _cards )
				{
					Destroy( card.gameObject );
				}

				_cards.Clear();
			}

			foreach ( var buildingSettings in KingdomDataStore.Reference.BuildingSettingsDataStore )
			{
				var building = KingdomStateManager.Instance.KingdomController.GetBuilding( buildingSettings.BuildingType );
				// Each building gets one card: existing cards are matched by controller reference,
				// and locked buildings are skipped until their unlock is owned.
				if( !CardAlreadyExist( building ) && GenericManager<UnlockManager>.Instance.PlayerHasUnlock( buildingSettings.RequiredToUnlock ) )
                {
					var buildingCard = Instantiate( CardPrefab, ScrollPanel1.content ).GetComponent<BuildingSlotCardController>();
					buildingCard.Initialize( building );
					_cards.Add( buildingCard );
				}
			}

			foreach ( var buildingCard in _cards )
			{
				buildingCard.UpdateCard();
			}

			RebuildLayout();
		}

		public override void UpdateContent()
		{
			if( !_initialize )
				UpdateCards();
		}

		public override void UpdateEverySecond()
		{
			UpdateCardRemainingUpgradeTimes();
        }

		public void ClosePanel()
		{
			// Closing is refused while ActivateFirstTutorial is 1.
			if( GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial == 1 )
				return;

			gameObject.SetActive( false );
		}

		private void UpdateCards()
		{
			RebuildCards( false );
			foreach ( var card in _cards )
			{
				card.UpdateTierUpgradeStatus();
			}
		}

		private bool CardAlreadyExist( BuildingController buildingControllerToTest )
        {
			foreach(var card in _cards)
            {
				if( card.GetBuildingController() == buildingControllerToTest )
					return true;
            }
			return false;
        }

		private void UpdateCardRemainingUpgradeTimes()
		{
			foreach ( var card in _cards )
			{
				card.UpdateRemainingUpgradeTime();
			}

			RebuildLayout();
		}
	}
}
