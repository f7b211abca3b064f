using System;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
	public class PlayAdOnBoostedBattle : PlayAd
	{
		[SerializeField] private GameObject _boostedBattleActivationButton;
		[SerializeField] private KingdomCanvasController _kingdomCanvasController;
		[SerializeField] private AutoBattleManager _autoBattleManager;

		private BoostedBattleRewardedAdFeatureData _boostedBattlesRewardedFeature;
		private KingdomStateManager _kingdomStateManager;
		
		private void OnEnable()
		{
			_boostedBattlesRewardedFeature = GenericManager<FeatureManager>.Instance.GetBoostedBattleRewardedAdFeatureData(); 
			if (_boostedBattlesRewardedFeature.Active)
			{
				ResourceManager.OnSetResource += CheckIfBoostedBattleAvailable;
				
				CheckIfBoostedBattleAvailable();
			}
			else
			{
				_boostedBattleActivationButton.SetActive(false);
			}
		}
		
		private void OnDisable()
		{
			ResourceManager.OnSetResource -= CheckIfBoostedBattleAvailable;
		}

		public void CheckIfBoostedBattleAvailable()
		{
			GenericManager<ResourceManager>.Instance.GetResource(ResourceType.SpiritPoints, out int spirits);
			CheckIfButtonNeedsReset();
			_boostedBattleActivationButton.SetActive(false);
		}

		void CheckIfButtonNeedsReset()
		{
			DateTime timeNow = TimeManager.GetCurrentTime();
			DateTime lastTimeRolled = GenericManager<SaveLoadManager>.Instance.CurrentPlayerData.LastTimeVisitedKingdomScreenBoostedBattle;

			if (timeNow.Date != lastTimeRolled.Date)
			{
				GenericManager<SaveLoadManager>.Instance.CurrentPlayerData.AmountOfBoostedBattleAdsWatched = 0;
				GenericManager<SaveLoadManager>.Instance.CurrentPlayerData.LastTimeVisitedKingdomScreenBoostedBattle = TimeManager.GetCurrentTime();

				GenericManager<SaveLoadManager>.Instance.Save(true);
				GenericManager<SaveLoadManager>.Instance.SyncWithCloud();
			}
		}

		void ShowBoostedBattleOnConditions(int amountOfAdsAvailable){
			if(GenericManager<SaveLoadManager>.Instance.CurrentPlayerData.AmountOfBoostedBattleAdsWatched < amountOfAdsAvailable)
			{ 
				_boostedBattleActivationButton.SetActive(true);
			}
			else
			{
				print("IM SETTING THIS FALSE IN ShowBoostedBattleOnConditions");
				_boostedBattleActivationButton.SetActive(false);
			}
		}
		
		private void IncreaseAmountOfAdsWatched()
		{
			GenericManager<SaveLoadManager>.Instance.CurrentPlayerData.AmountOfBoostedBattleAdsWatched++;
			GenericManager<SaveLoadManager>.Instance.Save(false);
		}
		
		void EnableBoostedBattle()
		{
			GenericManager<SaveLoadManager>.Instance.CurrentPlayerData.BoostedBattleActivated = true;
		}
		
		
		protected override void OnRewardSuccess()
		{
			IncreaseAmountOfAdsWatched();
			EnableBoostedBattle();
			
			if (_kingdomCanvasController != null)
			{
				_kingdomCanvasController.BattleButtonPressed();
			}
			
			if (_autoBattleManager != null)
			{
				_autoBattleManager.NextBattle();
			}
		}
	}
}
