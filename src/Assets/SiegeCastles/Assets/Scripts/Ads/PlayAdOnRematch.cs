using UnityEngine;

namespace SiegeCastles
{
	public class PlayAdOnRematch : PlayAd
	{
		[SerializeField] private AutoBattleManager _battleManager;
		protected override void OnRewardSuccess()
		{
			Debug.Log("Restart battle by watching rewarded ad");
			_battleManager.SetUpReMatch();
		}

		public void SetBattleManager(AutoBattleManager manager)
		{
			_battleManager = manager;
		}
	}
}
