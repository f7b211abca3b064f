/*
 * Shows a localized string on a TextMeshPro label and fills numbered placeholders such as {0} with
 * values the caller supplies. The base string, a parameter array sized from the highest
 * placeholder index, and a flag saying whether any placeholders exist are all built lazily the
 * first time they are read. On enable and on each language change the base string is fetched again
 * and the label is redrawn. The SetParameters overloads store one to four values, refuse a count
 * that differs from the array length, and then redraw.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using TMPro;
using UnityUtilities;

namespace SiegeCastles
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class TMProToLocalized : MonoBehaviour
    {
        /// <summary>
        /// Filled in the editor by OnValidate from the TextMeshProUGUI on the same GameObject.
        /// </summary>
        [SerializeField] private TextMeshProUGUI _textComponent;
        [SerializeField] private LocalizationKey _localizationKey;

        /// <summary>
        /// These lazies are created in Initialize from Awake. Unity runs Awake before OnEnable, so
        /// they exist when OnEnable first redraws.
        /// </summary>
        private Lazy<bool> _hasParameters;
        private Lazy<object[]> _parameters;
        private Lazy<string> _cachedBaseString;

        private void OnValidate()
        {
            _textComponent = GetComponent<TextMeshProUGUI>();
        }

        public LocalizationKey LocalizationKey => _localizationKey;

        /// <summary>
        /// This is a method that gets the translated string but it depends on if the translated string contains "{#}" and checks if it has any corresponding parameter.
        /// </summary>
        /// <returns>Returns the string or translated string with the parameters' values as string in its place.</returns>
        private string GetLocalizedString()
        {
            string builtString;
            if (_hasParameters.Value)
            {
                // A slot left null, as happens on the first enable before any SetParameters call,
                // shows a fixed message instead of calling string.Format.
                if (_parameters.Value.Any(p => p == null))
                {
                    builtString = "Parameters were not correctly set";
                }
                else
                {
                    // Example: a base string "Level {0} of {1}" with parameters {3, 7} produces
                    // "Level 3 of 7".
                    builtString = string.Format(_cachedBaseString.Value, _parameters.Value);
                }
            }
            else
            {
                builtString = _cachedBaseString.Value;
            }
            return builtString;
        }

        private void Awake()
        {
            Initialize();
        }

        private void Initialize()
        {
            _cachedBaseString = new Lazy<string>(() => GenericManager<TranslationService>.Instance.Get(_localizationKey));
            // The array length is taken once, from the string in the language active at first use.
            // OnLanguageChanged replaces only _cachedBaseString, so the array length and the
            // stored values carry over to later languages.
            _parameters = new Lazy<object[]>(() => new object[GetNumberOfParameters(_cachedBaseString.Value)]);
            _hasParameters = new Lazy<bool>(() => _parameters.Value.Length > 0);
        }
        /// <summary>
        /// Set the text in the TMPText Element
        /// </summary>
        /// <param name="text">The string to set in the TMPText</param>
        private void SetText(string text)
        {
            _textComponent.text = text;
        }

        private int GetNumberOfParameters(string str)
        {
            // Matches a "{" not preceded by "{", captures its digits, and skips lazily to a "}"
            // not followed by "}". Format specifiers like "{0:N0}" therefore count, while escaped
            // braces "{{" do not. The result is the highest index plus one: "{0} and {2}" gives 3,
            // and no match falls back to -1, which gives 0.
            return Regex.Matches(str, @"(?<!\{)\{([0-9]+).*?\}(?!})")
                        .Cast<Match>()
                        .DefaultIfEmpty(null)
                        .Max(m => m == null ? -1 : int.Parse(m.Groups[1].Value))
                    + 1;
        }

        /// <summary>
        /// Set the parameter for the translate string 
        /// </summary>
        public void SetParameters(object param1)
        {
            // On a count mismatch the error is logged, and neither the stored values nor the label
            // change.
            if (_parameters.Value.Length != 1)
            {
                Debug.LogError($"Attempting to set 1 parameter for localization with key {_localizationKey.ToString()} which has {_parameters.Value.Length} parameter(s)");
                return;
            }
            // Writes into the lazily created array in place, so the value persists and is reused
            // when the language changes.
            _parameters.Value[0] = param1;
            SetText(GetLocalizedString());
        }

        /// <summary>
        /// Set the parameter for the translate string 
        /// </summary>
        public void SetParameters(object param1, object param2)
        {
            if (_parameters.Value.Length != 2)
            {
                Debug.LogError($"Attempting to set 2 parameter(s) for localization with key {_localizationKey.ToString()} which has {_parameters.Value.Length} parameter(s)");
                return;
            }
            _parameters.Value[0] = param1;
            _parameters.Value[1] = param2;
            SetText(GetLocalizedString());
        }

        /// <summary>
        /// Set the parameter for the translate string 
        /// </summary>
        public void SetParameters(object param1, object param2, object param3)
        {
            if (_parameters.Value.Length != 3)
            {
                Debug.LogError($"Attempting to set 3 parameter(s) for localization with key {_localizationKey.ToString()} which has {_parameters.Value.Length} parameter(s)");
                return;
            }
            _parameters.Value[0] = param1;
            _parameters.Value[1] = param2;
            _parameters.Value[2] = param3;

            SetText(GetLocalizedString());
        }

        /// <summary>
        /// Set the parameter for the translate string 
        /// </summary>
        public void SetParameters(object param1, object param2, object param3, object param4)
        {
            if (_parameters.Value.Length != 4)
            {
                Debug.LogError($"Attempting to set 4 parameter(s) for localization with key {_localizationKey.ToString()} which has {_parameters.Value.Length} parameter(s)");
                return;
            }
            _parameters.Value[0] = param1;
            _parameters.Value[1] = param2;
            _parameters.Value[2] = param3;
            _parameters.Value[3] = param4;
            SetText(GetLocalizedString());
        }
        
        private void OnEnable()
        {
            // Draws at once. A string with placeholders shows the fixed error message until its
            // parameters are set.
            OnLanguageChanged();
            GenericManager<TranslationService>.Instance.OnLanguageChanged += OnLanguageChanged;
        }

        private void OnDisable()
        {
            GenericManager<TranslationService>.Instance.OnLanguageChanged -= OnLanguageChanged;
        }

        private void OnLanguageChanged()
        {
            // A fresh Lazy makes the next read fetch the translation in the current language,
            // while _parameters and _hasParameters are kept as they are.
            _cachedBaseString = new Lazy<string>(() => GenericManager<TranslationService>.Instance.Get(_localizationKey));
            SetText(GetLocalizedString());
        }
    }
}
