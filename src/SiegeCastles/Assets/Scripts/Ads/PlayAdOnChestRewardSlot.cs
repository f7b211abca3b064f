using UnityEngine;

namespace SiegeCastles
{
	public class PlayAdOnChestRewardSlot : PlayAd
	{
		[SerializeField] private RewardSlot RewardSlot;

		protected override void OnRewardSuccess()
		{
			Chest.Instance.SelectSlot(RewardSlot, adReward: true);
		}
	}
}
