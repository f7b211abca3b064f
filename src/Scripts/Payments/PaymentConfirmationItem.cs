/*
 * Shows one currency's amount in the payment popup. Positive amounts get a "+" prefix, so 25 shows
 * as "+25"; zero and negative amounts get no prefix.
 */
using TMPro;
using UnityEngine;

namespace SiegeCastles
{
	public class PaymentConfirmationItem : MonoBehaviour
	{
		[SerializeField] private CurrencyType _type;
		[SerializeField] private TextMeshProUGUI _cost;

		public TextMeshProUGUI Cost { get { return _cost; } }

		public void SetCost(int cost)
		{
			_cost.text = FloatStringCache.GetWithPrefixSuffix(cost, 0, cost > 0 ? "+" : "");
		}
	}
}
