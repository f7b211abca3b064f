using System;
using System.Numerics;
using TMPro;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
	public class PlayAdOnBreadRefill : PlayAd
	{
		[SerializeField] private GameObject _breadRefillAddButton;
		private int _amountOfBreadRewarded;
		[SerializeField] private TextMeshProUGUI _amountOfBreadText;
		
		private void OnEnable()
		{
			_amountOfBreadRewarded = GenericManager<FeatureManager>.Instance.GetBreadRewardedAdFeature();
			if (_amountOfBreadRewarded > 0)
			{
				
				ResourceManager.OnSetResource += CheckIfBreadRefillNeeded;

				CheckIfBreadRefillNeeded();
			}
			else
			{
				_breadRefillAddButton.SetActive(false);
			}
		}
		
		private void OnDisable()
		{
			ResourceManager.OnSetResource -= CheckIfBreadRefillNeeded;
		}

		public void CheckIfBreadRefillNeeded()
		{
			
			GenericManager<ResourceManager>.Instance.GetResource(ResourceType.SpiritPoints, out int spirits);
			int level = GenericManager<ResourceManager>.Instance.PlayerData.PlayerLevel;
			CheckIfButtonNeedsReset();
			_breadRefillAddButton.SetActive(false);
		}

		void CheckIfButtonNeedsReset()
		{
			DateTime timeNow = TimeManager.GetCurrentTime();
			DateTime lastTimeRolled = GenericManager<SaveLoadManager>.Instance.CurrentPlayerData.LastTimeVisitedKingdomScreenBreadRefill;
			
			if (timeNow.Date != lastTimeRolled.Date)
			{
				GenericManager<SaveLoadManager>.Instance.CurrentPlayerData.AmountOfBreadRefillAdsWatched = 0;
				GenericManager<SaveLoadManager>.Instance.CurrentPlayerData.LastTimeVisitedKingdomScreenBreadRefill = TimeManager.GetCurrentTime();

				GenericManager<SaveLoadManager>.Instance.Save(true);
				GenericManager<SaveLoadManager>.Instance.SyncWithCloud();
			}
		}

		void ShowRefillOnConditions(int amountOfAdsAvailable){
			if(GenericManager<SaveLoadManager>.Instance.CurrentPlayerData.AmountOfBreadRefillAdsWatched < amountOfAdsAvailable)
			{
				_breadRefillAddButton.SetActive(true);
				_amountOfBreadText.text = FloatStringCache.GetWithPrefixSuffix(_amountOfBreadRewarded, 0, "+", "");
				
			}
			else
			{
				_breadRefillAddButton.SetActive(false);
			}
		}
		
		private void IncreaseAmountOfAdsWatched()
		{
			GenericManager<SaveLoadManager>.Instance.CurrentPlayerData.AmountOfBreadRefillAdsWatched++;
			GenericManager<SaveLoadManager>.Instance.Save(false);
		}
		
		void GiveBreadReward()
		{
			GenericManager<ResourceManager>.Instance.GiveResource(ResourceType.SpiritPoints, _amountOfBreadRewarded, "bread refill ad", "Reward");
		}
		
		protected override void OnRewardSuccess()
		{
			IncreaseAmountOfAdsWatched();
			GiveBreadReward();
		}
	}
}
