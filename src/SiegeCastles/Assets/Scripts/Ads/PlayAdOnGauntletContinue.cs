using UnityEngine;

namespace SiegeCastles
{
	public class PlayAdOnGauntletContinue : PlayAd
	{
		[SerializeField] private GauntletBattleManager _battleManager;
		protected override void OnRewardSuccess()
		{
			_battleManager.RewardedAdContinue();
		}
	}
}
