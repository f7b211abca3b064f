/*
 * Holds serialized Android and iOS links and a TextMeshPro label for a promotion button, and runs
 * UpdateText once in Awake.
 */
using UnityEngine;
using TMPro;

namespace SiegeCastles
{
    public class CrossPromotion : MonoBehaviour
    {
        [SerializeField] private string _androidURL;
        [SerializeField] private string _iosURL;
        [SerializeField] private TextMeshProUGUI buttonText;

        private void Awake()
        {
            UpdateText();
        }

        public void OpenURL()
        {
        }

        private void UpdateText()
        {
        }
    }
}
