/*
 * Shows a stat before and after an upgrade, with the difference in brackets, each value with
 * either two decimals or none.
 */
using UnityEngine;

using TMPro;

namespace SiegeCastles
{
    public class WorkshopResult : MonoBehaviour
    {
        public ResultType Type;
        [SerializeField] private TextMeshProUGUI _current;
        [SerializeField] private TextMeshProUGUI _change;
        [SerializeField] private TextMeshProUGUI _after;

        public int GetDecimals(float value, int places)
        {
            // Any fractional part gives the requested places, and a whole number gives none: 12.0
            // shows no decimals, while 1.25 shows two.
            if ((value-(int)value)*places*10f == 0f)
            {
                return 0;
            }
            return places;
        }
        
        public void SetResult(float current, float change, float after)
        {
            SetCurrent(current);
            SetChange(change);
            SetAfter(after);
        }

        public void SetCurrent(float value)
        {
            int decimals = GetDecimals(value, 2);
            _current.text = FloatStringCache.Get(value, decimals);
        }

        public void SetChange(float value)
        {
            // A change close to zero hides the label. A positive change gets a plus sign, so 0.5
            // is shown with a + prefix inside the brackets.
            if(!Mathf.Approximately(value, 0))
            {
                _change.enabled = true;
                int decimals = GetDecimals(value, 2);
                string sign = Mathf.Sign(value) >= 0 ? "+" : "";
                _change.text = FloatStringCache.GetWithPrefixSuffix(value, decimals, "("+sign, ")");
            }
            else
            {
                _change.enabled = false;
            }
        }

        public void SetAfter(float value)
        {
            int decimals = GetDecimals(value, 2);
            _after.text = FloatStringCache.Get(value, decimals);
        }
    }
}
