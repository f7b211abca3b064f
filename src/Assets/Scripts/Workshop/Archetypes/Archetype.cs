/*
 * Shows one archetype's upgrade level as a Roman numeral and hides itself when the level is zero
 * or less.
 */
using UnityEngine;

using TMPro;

namespace SiegeCastles
{
    public class Archetype : MonoBehaviour 
    {
        public ArcheType Type;
        [SerializeField] private TextMeshProUGUI _text;

        public void SetValue(int value)
        {
            // Visibility is set before the text, so a value of 0 hides the label without touching
            // its text, and 4 shows IV.
            gameObject.SetActive(value > 0);
            switch (value)
            {
                case 1: _text.text = "I"; break;
                case 2: _text.text = "II"; break;
                case 3: _text.text = "III"; break;
                case 4: _text.text = "IV"; break;
                case 5: _text.text = "V"; break;
                case 6: _text.text = "VI"; break;
                case 7: _text.text = "VII"; break;
                case 8: _text.text = "VIII"; break;
                case 9: _text.text = "IX"; break;
                case 10: _text.text = "X"; break;
                default: break;
            }
        }
    }
}
