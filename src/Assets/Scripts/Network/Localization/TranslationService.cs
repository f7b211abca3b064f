/*
 * Loads translation JSON assets into key-to-text dictionaries and looks up strings by key. An
 * English dictionary is loaded once as the fallback. The active dictionary is reloaded on each
 * language change, after which OnLanguageChanged fires so listeners can refresh their text.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using UnityUtilities;

namespace SiegeCastles
{
    public class TranslationService : ImmortalSingletonBase<TranslationService>
    {
        /// <summary>
        /// Returned when a key is in neither the active set nor the English set.
        /// </summary>
        private const string MISSING_LOCALIZATION_TEXT = "Missing localization";

        [SerializeField] private TranslationAssetMapping[] _translationMappings;

        private Dictionary<string, string> _activeLocalizations = new Dictionary<string, string>();
        private Dictionary<string, string> _defaultLocalizations = new Dictionary<string, string>();
        public event System.Action OnLanguageChanged;
        public SystemLanguage CurrentLanguage { get; private set; }

        public IReadOnlyList<TranslationAssetMapping> AvailableTranslations => _translationMappings;
        /// <summary>
        /// First throws InvalidOperationException when no mapping matches CurrentLanguage.
        /// </summary>
        public TranslationAssetMapping CurrentTranslation => AvailableTranslations.First(t => t.LanguageType == CurrentLanguage);

        public string Get(string key)
        {
            // Lookup order is the active language, then English, then the missing-localization
            // text; each miss is logged.
            if (!_activeLocalizations.TryGetValue(key, out var result))
            {
                Debug.Log($"Couldn't find localization with id {key} in language {CurrentLanguage}, defaulting to english");

                if (!_defaultLocalizations.TryGetValue(key, out result))
                {
                    Debug.LogError($"Couldn't find localization in english with id {key}");
                    return MISSING_LOCALIZATION_TEXT;
                }
            }

            return result;
        }

        public string Get(LocalizationKey key)
        {
            return Get(key.ToString());
        }

        public string Get<T>(T localization) where T : ILocalization
        {
            // The key is translated first, and the result is handed to the localization object's
            // own Localize for the final text.
            return localization.Localize(Get(localization.Key));
        }

        public void Set(TMP_Text text, LocalizationKey key)
        {
            text.text = Get(key);
        }

        private void Awake()
        {
            if (!InitializeSingleton())
            {
                return;
            }

            // English must be mapped, or First throws before either dictionary is filled; the
            // active language then follows the device language.
            _defaultLocalizations = LoadWords(_defaultLocalizations, _translationMappings.First(t => t.LanguageType == SystemLanguage.English));
            TryChangeLanguageOrDefault(Application.systemLanguage);
        }

        /// <summary>
        /// Falls back to English when the requested language has no mapping, and does not save the
        /// choice to player data.
        /// </summary>
        public void TryChangeLanguageOrDefault(SystemLanguage languageToChange)
        {
            var mapping = _translationMappings.FirstOrDefault(language => language.LanguageType == languageToChange);

            if (mapping == null)
            {
                mapping = _translationMappings.First(language => language.LanguageType == SystemLanguage.English);
                languageToChange = SystemLanguage.English;
            }

            _activeLocalizations = LoadWords(_activeLocalizations, mapping);
            CurrentLanguage = languageToChange;
            OnLanguageChanged?.Invoke();
        }

        /// <summary>
        /// Unlike TryChangeLanguageOrDefault, an unmapped language makes First throw, and the
        /// choice is saved to the current player data.
        /// </summary>
        public void ChangeLanguage(SystemLanguage languageToChange)
        {
            var mapping = _translationMappings.First(language => language.LanguageType == languageToChange);

            _activeLocalizations = LoadWords(_activeLocalizations, mapping);
            CurrentLanguage = languageToChange;
            GenericManager<SaveLoadManager>.Instance.CurrentPlayerData.SelectedLanguage = CurrentLanguage;
            OnLanguageChanged?.Invoke();
        }

        /// <summary>
        /// Clears and refills the given dictionary in place and returns it. For a duplicate key the
        /// first entry in the asset wins, so two entries for one key keep the earlier text.
        /// </summary>
        private Dictionary<string, string> LoadWords(
            Dictionary<string, string> localizations,
            TranslationAssetMapping mapping)
        {
            localizations.Clear();
            var translationSet = JsonUtility.FromJson<TranslationSet>(mapping.Asset.text);
            foreach (var translation in translationSet.translations)
            {
                if (!localizations.ContainsKey(translation.key))
                {
                    localizations.Add(translation.key, translation.text);
                }
            }

            return localizations;
        }
    }
}
