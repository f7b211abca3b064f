/*
 * Keeps a TextMeshPro label set to the translation of one key through the translation service. The
 * label is redrawn on enable and on each language change while the component is enabled, and
 * ForceSetLocalization swaps the key and redraws at once.
 */
using UnityEngine;
using TMPro;
using UnityUtilities;

namespace SiegeCastles
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class TMProToLocalizedSimple : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, which Unity runs before OnEnable, so it is set before the first Set
        /// call.
        /// </summary>
        private TextMeshProUGUI _textComponent;
        [SerializeField] private LocalizationKey _localizationKey;

        /// <summary>
        /// Force the key to a new one and then call the method <see cref="OnLanguageChanged"/> to set the new value.
        /// </summary>
        public void ForceSetLocalization (LocalizationKey localizationKey)
        {
            // The new key is stored, so later language changes and re-enables keep using it.
            _localizationKey = localizationKey;
            OnLanguageChanged();
        }

        private void Awake()
        {
            _textComponent = GetComponent<TextMeshProUGUI>();
        }

        private void OnEnable()
        {
            GenericManager<TranslationService>.Instance.Set(_textComponent, _localizationKey);
            GenericManager<TranslationService>.Instance.OnLanguageChanged += OnLanguageChanged;
        }

        private void OnDisable()
        {
            GenericManager<TranslationService>.Instance.OnLanguageChanged -= OnLanguageChanged;
        }

        private void OnLanguageChanged()
        {
            GenericManager<TranslationService>.Instance.Set(_textComponent, _localizationKey);
        }
    }
}
