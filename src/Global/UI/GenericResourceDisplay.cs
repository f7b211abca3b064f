/*
 * Shows one resource's current value as text, optionally preceded by its translated name and
 * followed by a divider and maximum. Refresh picks the source and maximum for the configured type
 * and rebuilds the cached prefix and suffix. It rewrites the text only when the value or either
 * cached part changed. It refreshes on enable and, when enabled in the inspector, every frame.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityUtilities;

namespace SiegeCastles
{
    public class GenericResourceDisplay : MonoBehaviour
    {
        [Tooltip("Choose resource to display")][SerializeField] private ResourceType _resourceType;
        private ResourceSettings _settings;

        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private Image _icon;

        [SerializeField] private string _prefix;
        [SerializeField] private string _divider;
        [SerializeField] private bool _numbersAndIconOnly;
        [SerializeField] private bool _refreshOnUpdate;

        private string _cachedPrefix;
        private string _cachedSuffix;
        private float _value;

        private void Awake()
        {
            _settings = KingdomDataStore.GetResourceSettings(_resourceType);
            _cachedSuffix = string.Empty;

            _icon.sprite = _settings.ResourceIcon;

            // float.MinValue differs from any real count, so the first Refresh always writes the
            // text.
            _value = float.MinValue;
        }

        void OnEnable()
        {
            Refresh();
        }

        void Update()
        {
            if (_refreshOnUpdate)
            {
                Refresh();
            }
        }

        public void Refresh()
        {
            bool prefixUpdated = false;
            bool suffixUpdated = false;

            // Types without a case here leave the text unchanged.
            switch (_settings.ResourceType)
            {
                case ResourceType.SpiritPoints:
                    {
                        prefixUpdated = UpdatePrefix();
                        int max = GenericManager<ResourceManager>.Instance.GetMaxSpiritPoints();
                        // The change flags force a rewrite even at an equal value: with 5 points
                        // shown, a maximum going from 10 to 12 changes the suffix and the text is
                        // rebuilt.
                        suffixUpdated = UpdateSuffix(max);
                        Refresh(GenericManager<SaveLoadManager>.Instance.CurrentPlayerResources.SpiritPoints, _cachedSuffix, prefixUpdated || suffixUpdated);
                        break;
                    }
                case ResourceType.ChestPoints:
                    {
                        prefixUpdated = UpdatePrefix();
                        int max = GenericManager<ResourceManager>.Instance.MaxTreasurePoints();
                        suffixUpdated = UpdateSuffix(max);
                        Refresh(GenericManager<SaveLoadManager>.Instance.CurrentPlayerResources.ChestPoints, _cachedSuffix, prefixUpdated || suffixUpdated);
                        break;
                    }
                case ResourceType.Workers:
                    {
                        prefixUpdated = UpdatePrefix();
                        int max = GenericManager<KingdomManager>.Instance.GetMaxWorkers();
                        suffixUpdated = UpdateSuffix(max);
                        Refresh(GenericManager<KingdomManager>.Instance.GetAvailableWorkers(), _cachedSuffix, prefixUpdated || suffixUpdated);
                        break;
                    }
                case ResourceType.Experience:
                    {
                        prefixUpdated = UpdatePrefix();
                        // The maximum is the experience required for the next level at the
                        // player's current level, so leveling up changes the suffix.
                        int max = GenericManager<ResourceManager>.Instance.RequiredExperienceForNextLevel(GenericManager<PlayerManager>.Instance.PlayerData.PlayerLevel);
                        suffixUpdated = UpdateSuffix(max);
                        Refresh(GenericManager<SaveLoadManager>.Instance.CurrentPlayerResources.Experience, _cachedSuffix, prefixUpdated || suffixUpdated);
                        break;
                    }
                case ResourceType.Gems:
                    {
                        // Without a server connection, gems show the translated Loading text;
                        // _value is not touched, so the next comparison still uses the last shown
                        // gem count.
                        if (PlayFabManager.HasServerConnection)
                        {
                            prefixUpdated = UpdatePrefix();
                            // Gems, gold and scrap have no maximum, so their suffix is empty and
                            // only a prefix change forces a rewrite.
                            Refresh(GenericManager<PlayerManager>.Instance.PlayerResourceData.Gems, "", prefixUpdated || suffixUpdated);
                        }
                        else
                        {
                            SetToLoading();
                        }
                        break;
                    }
                case ResourceType.Gold:
                    {
                        prefixUpdated = UpdatePrefix();
                        Refresh(GenericManager<SaveLoadManager>.Instance.CurrentPlayerResources.Gold, "", prefixUpdated || suffixUpdated);
                        break;
                    }
                case ResourceType.Time:
                    {
                        // Time always passes 0 without a forced rewrite, so after the first write
                        // the text stays as is.
                        Refresh(0.0f, "", false);
                        break;
                    }
                case ResourceType.Scrap:
                    {
                        prefixUpdated = UpdatePrefix();
                        Refresh(GenericManager<SaveLoadManager>.Instance.CurrentPlayerResources.Scrap, "", prefixUpdated || suffixUpdated);
                        break;
                    }
            }
        }

        /// <summary>
        /// Returns whether the prefix text changed. The name is translated on every call, so a
        /// language switch is detected; in numbers-only mode the prefix is cleared and never
        /// reported as changed.
        /// </summary>
        private bool UpdatePrefix()
        {
            bool updated = false;

            if (!_numbersAndIconOnly)
            {
                string prefix = GenericManager<TranslationService>.Instance.Get(_settings.ResourceName) + _prefix;
                updated = prefix != _cachedPrefix;
                _cachedPrefix = prefix;
            }
            else
            {
                _cachedPrefix = "";
            }

            return updated;
        }

        private bool UpdateSuffix(float value)
        {
            // The maximum is formatted with _divider placed before it; only a changed string
            // reports an update.
            string suffix = FloatStringCache.GetWithPrefixSuffix(value, 0, _divider, "");

            bool updated = suffix != _cachedSuffix;
            _cachedSuffix = suffix;

            return updated;
        }

        public void Refresh(float value, string suffix = "", bool force = false)
        {
            // The float comparison is exact, which holds for counts converted from ints; callers
            // can pass force to rewrite regardless.
            if (value != _value || force)
            {
                _text.text = FloatStringCache.GetWithPrefixSuffix(value, 0, _cachedPrefix, suffix);
                _value = value;
            }
        }

        public void SetToLoading()
        {
            GenericManager<TranslationService>.Instance.Set(_text, LocalizationKey.Loading);
        }
    }
}
