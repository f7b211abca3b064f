/*
 * Grants and displays level-up rewards. When the feature is enabled, LoadPopup first refills
 * spirit points to the maximum. It then looks up the level's rewards and, for each card, grants
 * the matching resource and shows the card only when the amount is positive. All grants happen
 * when the popup opens; ClosePopup only plays the refill animation, using values stored by the
 * last LoadPopup.
 */
using TMPro;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
	public class LevelUpPopup : MonoBehaviour
	{
		[SerializeField] LevelUpRewards _levelUpRewards;
		[SerializeField] TextMeshProUGUI _levelUpNumber;
		[SerializeField] LevelUpCard[] _cards;
		[SerializeField] ResourceAnimator.ResourceAnimatorMap map;
		[SerializeField] TMPro.TextMeshProUGUI _breadRefillText;
		bool _breadRefill;

		int maxSpiritPoints;

		public void LoadPopup(int level)
		{
			// These are kept in fields because ClosePopup needs them to animate the refill.
			_breadRefill = GenericManager<FeatureManager>.Instance.GetBreadRefill();
			_breadRefillText.gameObject.SetActive(_breadRefill);
			if (_breadRefill)
			{
				maxSpiritPoints = GenericManager<ResourceManager>.Instance.GetMaxSpiritPoints();
				_breadRefillText.text = $"+{maxSpiritPoints}<sprite=36>";
				GenericManager<ResourceManager>.Instance.GiveResource(ResourceType.SpiritPoints, maxSpiritPoints, "Reward", "LevelUp");
			}

			// The popup is activated before the lookup, so it stays visible even when no rewards
			// exist for the level.
			gameObject.SetActive(true);
			if (_levelUpRewards.GetRewards(level, out LevelUpRewards.Rewards rewards))
			{
				foreach (LevelUpCard card in _cards)
				{
					// Every card is hidden first, so a card from an earlier level-up can't stay
					// visible with an old value.
					card.gameObject.SetActive(false);
					switch (card.Type)
					{
						case LevelUpRewardType.Chest:
							if (rewards.Chest > 0)
							{
								card.SetValue(rewards.Chest);
								GenericManager<ResourceManager>.Instance.GiveResource(ResourceType.ChestPoints, rewards.Chest, "Reward", "LevelUp", true);
								card.gameObject.SetActive(true);
							}
							break;
						case LevelUpRewardType.Gems:
							int gemAmount = rewards.Gems;
							//  first level shows how many gems you will get, rather than how many more gems you will get
							if (level == 2 && GenericManager<SaveLoadManager>.Instance.CurrentPlayerResources.Gems > 0)
							{
								// For example, a reward of 50 gems with 20 already held grants and
								// shows 30; Max keeps the result from going below 0.
								gemAmount = Mathf.Max(0, rewards.Gems - GenericManager<SaveLoadManager>.Instance.CurrentPlayerResources.Gems);
							}
							if (gemAmount > 0)
							{
								card.SetValue(gemAmount);
								GenericManager<ResourceManager>.Instance.AddHardCurrency(gemAmount, "Reward", "LevelUp");
								card.gameObject.SetActive(true);
							}
							break;
						case LevelUpRewardType.Gold:
							if (rewards.Gold > 0)
							{
								card.SetValue(rewards.Gold);
								GenericManager<ResourceManager>.Instance.GiveResource(ResourceType.Gold, rewards.Gold, "Reward", "LevelUp");
								card.gameObject.SetActive(true);
							}
							break;
						case LevelUpRewardType.Power:
							// The Power card always shows a fixed value and grants nothing here.
							card.SetValue(100);
							card.gameObject.SetActive(true);
							break;
						default:
							break;
					}
				}
				_levelUpNumber.text = level.ToString();
				gameObject.SetActive(true);
			}
		}

		public void ClosePopup()
		{
			if (_breadRefill)
			{
				// The spirit points were already granted in LoadPopup; this only plays the
				// animation.
				GenericManager<PopupManager>.Instance.ResourceAnimator.Play(maxSpiritPoints, ResourceType.SpiritPoints, map);
			}
			gameObject.SetActive(false);
		}
	}
}
