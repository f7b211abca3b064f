using UnityEngine;

namespace SiegeCastles
{
	public class PlayAdOnGoldOffer : PlayAd
	{
		[SerializeField] private SoftCurrencyProductUIController _goldOfferUIController;
		protected override void OnRewardSuccess()
		{
			Debug.Log("Reroll gold offer by watching rewarded ad");
			_goldOfferUIController.RollNewSoftCurrencyOffer();
		}
	}
}
