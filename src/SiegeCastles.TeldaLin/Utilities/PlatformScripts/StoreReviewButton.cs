/*
 * Wires the attached Button to open a URL through Application.OpenURL; the listener is added in
 * Awake and removed in OnDestroy. The Button property lazily caches GetComponent<Button>, which
 * RequireComponent keeps present.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
#pragma warning disable 0108, 0109
#pragma warning disable 1591

namespace SiegeCastles
{
    [RequireComponent(typeof(Button))]
    public class StoreReviewButton : MonoBehaviour
    {
        private Button _button;
        public Button Button => _button != null ? _button : _button = GetComponent<Button>();

        private void Awake()
        {
            Button.onClick.AddListener(GoToStore);
        }
        
        private void OnDestroy()
        {
            Button.onClick.RemoveListener(GoToStore);
        }
        
        private void GoToStore()
        {
            Application.OpenURL("");
        }
    }
}
