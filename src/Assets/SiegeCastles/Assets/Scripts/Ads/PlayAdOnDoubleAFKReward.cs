using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
	public class PlayAdOnDoubleAFKReward : PlayAd
	{
		[SerializeField]
		private int _rewardMultiplier;

		public int Multiplier => _rewardMultiplier;

		protected override bool CanBeShown()
		{
			bool toReturn = !GenericManager<PopupManager>.Instance.AFKMatchRewardPopup.StartDoubleAd() && base.CanBeShown();
			if (!toReturn) GenericManager<PopupManager>.Instance.AFKMatchRewardPopup.EndDoubleAd();
			return toReturn;
		}

		protected override void OnRewardSuccess()
		{
			Debug.Log("Doubling AFK rewards");
			GenericManager<PopupManager>.Instance.AFKMatchRewardPopup.GiveReward(_rewardMultiplier);
		}
	}
}
