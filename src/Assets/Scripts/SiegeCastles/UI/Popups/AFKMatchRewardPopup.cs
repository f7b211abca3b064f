/*
 * Shows the popup that grants rewards for wins earned while the player was away. LoadPopup resets
 * the claim state, reports the showing to analytics and fills the texts; Accept, or GiveReward
 * after a double-reward ad, asks the matchmaking manager to claim the rewards and waits for its
 * callback. On success, HandleRewards grants the gold, times the multiplier, and the moonstone
 * bonus for a non-1 multiplier. Two shared flags gate Accept: _doubleRewardAdPending blocks it
 * while an ad runs, and _claimed lets each load be claimed at most once.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityUtilities;

namespace SiegeCastles
{
	public class AFKMatchRewardPopup : MonoBehaviour
	{
		[SerializeField] ResourceAnimator.ResourceAnimatorMap map;
		[SerializeField] TextMeshProUGUI _description;
		[SerializeField] TextMeshProUGUI _adReward;
		[SerializeField] TextMeshProUGUI _regularReward;
		[SerializeField] TextMeshProUGUI _rewards;
		[SerializeField] Button _acceptButton;
		[SerializeField] Button _doubleButton;
		[SerializeField] Animator _animator;

		int _wins;
		[SerializeField] public PlayAdOnDoubleAFKReward PlayAdOnDoubleAfkReward;
		bool _claimed;
		bool _doubleRewardAdPending;
		public const string AfkRewardSource = "AfkReward";

		public void LoadPopup(int wins)
		{
			// Zero wins returns before anything is reset or shown.
			if (wins == 0)
				return;

			// Accept disables both buttons and sets _claimed, so these must be reset or a reopened
			// popup would refuse every claim.
			_acceptButton.interactable = true;
			_doubleButton.interactable = true;
			_claimed = false;

			GenericManager<AnalyticsManager>.Instance.SendAnalyticsAfkRewardShown(wins);
			_wins = wins;
			gameObject.SetActive(true);
			UpdateContent(_wins);
		}

		public void UpdateContent(int wins)
		{
			int moonstoneReward = GenericManager<ResourceManager>.Instance.CountAFKMoonstoneReward(wins);
			int goldReward = GenericManager<ResourceManager>.Instance.CountAFKGoldReward(wins);
			_description.text = string.Format(GenericManager<TranslationService>.Instance.Get(LocalizationKey.AFKPopupDescription), wins.ToString());
			_rewards.text = string.Format(GenericManager<TranslationService>.Instance.Get(LocalizationKey.AFKReward), goldReward.ToString());
			// The ad line multiplies the gold by the ad multiplier, e.g. 40 gold with Multiplier 2
			// shows 80, and adds the moonstone that HandleRewards grants only for a multiplier
			// other than 1.
			_adReward.text = $"<sprite=30> {goldReward * PlayAdOnDoubleAfkReward.Multiplier} + <sprite=31> {moonstoneReward}";
			_regularReward.text = $"<sprite=30> {goldReward}";
		}

		public void ClosePopup() => gameObject.SetActive(false);

		public bool StartDoubleAd()
		{
			// While this flag is set, Accept ignores button presses until GiveReward or
			// EndDoubleAd clears it.
			_doubleRewardAdPending = true;

			// fixes issue where Unity Ads sometimes calls the complete callback immediately
			// so the ad still plays when giving the reward, this is to make sure we don't give reward twice
			return _claimed;
		}

		public void EndDoubleAd() => _doubleRewardAdPending = false;

		public void GiveReward(int multiplier)
		{
			// Accept returns at once while an ad is pending, so the flag has to be cleared before
			// the call.
			EndDoubleAd(); // make sure it doesn't get stuck
			Accept(multiplier);
		}

		void HandleRewards(int multiplier)
		{
			GenericManager<SaveLoadManager>.Instance.CurrentPlayerData.LastTimeFetchedAFKRewardsTimestamp = TimeManager.GetCurrentTime();
			int goldReward = GenericManager<ResourceManager>.Instance.CountAFKGoldReward(_wins) * multiplier;
			GenericManager<ResourceManager>.Instance.GiveResource(ResourceType.Gold, goldReward, "Reward", AfkRewardSource);
			// A multiplier of 1 grants gold only; any other value also adds moonstone, which is
			// not multiplied.
			if (multiplier != 1)
			{
				int moonstoneReward = GenericManager<ResourceManager>.Instance.CountAFKMoonstoneReward(_wins);
				GenericManager<ResourceManager>.Instance.AddHardCurrency(moonstoneReward, "Reward", AfkRewardSource);
			}
			// Only the multiplied gold is animated, not the moonstone.
			GenericManager<PopupManager>.Instance.ResourceAnimator.Play(goldReward, ResourceType.Gold, map);
			_animator.SetTrigger("Accept");
		}

		public void Accept(int multiplier = 1)
		{
			// The pending-ad check comes first, so a press during an ad never sets _claimed.
			if (_doubleRewardAdPending)
			{
				return;
			}
			if (_claimed)
			{
				return;
			}
			_claimed = true;
			_acceptButton.interactable = false; // prevent double clicking
			_doubleButton.interactable = false; // prevent double clicking
			GenericManager<PopupManager>.Instance.LoadingSpinnerController.StartLoading();

			try
			{
				// The spinner is stopped in both branches; on failure nothing is granted, an error
				// popup appears and the same Accept trigger still closes the popup.
				GenericManager<MatchmakingManager>.Instance.ClaimAFKRewards(callback: (bool success, string response) =>
					{
						GenericManager<PopupManager>.Instance.LoadingSpinnerController.StopLoading(false);
						if (success)
						{
							HandleRewards(multiplier);
						}
						else
						{
							Debug.LogError($"Failed to claim rewards for {_wins} wins with multiplier {multiplier}. Request response: {response}");
							GenericManager<PopupManager>.Instance.ErrorMessagePopup.ShowPopup(LocalizationKey.AFKRewardTryAgainLater);
							_animator.SetTrigger("Accept");
						}
					});
			}
			catch (System.Exception e)
			{
				// This path is taken only if the call throws before returning; the spinner is
				// stopped, but _claimed and the disabled buttons stay as set above.
				Debug.LogWarning("Exception while claiming AFK rewards: " + e.Message);
				GenericManager<PopupManager>.Instance.LoadingSpinnerController.StopLoading(false);
			}
		}
	}
}
