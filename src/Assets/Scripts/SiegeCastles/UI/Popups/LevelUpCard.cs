/*
 * Shows one level-up reward amount, prefixed, on a card tagged with its reward type.
 */
using TMPro;
using UnityEngine;

namespace SiegeCastles
{
	public class LevelUpCard : MonoBehaviour
	{
		public LevelUpRewardType Type;
		[SerializeField] TextMeshProUGUI _value;
		[SerializeField] string _prefix;

		public void SetValue(int value)
		{
			_value.text = FloatStringCache.GetWithPrefixSuffix(value, 0, _prefix);
		}
	}
}
