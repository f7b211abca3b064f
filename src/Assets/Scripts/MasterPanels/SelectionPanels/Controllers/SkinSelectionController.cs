/*
 * Lets the player page through the island themes they own on a selection panel, using the selected
 * index, arrows and widgets inherited from the base class. On enable it finds where the current
 * theme sits in the owned list, draws it, and redraws on every language change. Each frame it
 * compares the owned-theme count with the last count seen and redraws when the two differ, so a
 * newly owned theme appears without reopening the panel. Choosing a value applies the theme at the
 * selected index.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityUtilities;

namespace SiegeCastles
{
    /// <summary>
    /// This class should be on an instance of SelectPanel. 
    /// </summary>
    public class SkinSelectionController : BaseSelectPanelController
    {
        private bool _shouldUpdateUi;
        private int _lastIslandCount;

        /// <summary>
        /// If the current theme is not in the owned list, the loop ends without a match and
        /// _selectedIndex keeps its previous value.
        /// </summary>
        private void OnEnable()
        {
            //Restore selection to last value.
            for (int i = 0; i < GenericManager<PlayerManager>.Instance.PlayerData.OwnedIslandThemes.Count; i++)
            {
                var selected = GenericManager<PlayerManager>.Instance.PlayerData.CurrentIslandTheme;
                var unlocked = GenericManager<PlayerManager>.Instance.PlayerData.OwnedIslandThemes[i];
                
                if (selected == unlocked)
                {
                    _selectedIndex = i;
                    break;
                }
            }

            UpdateUI();
            GenericManager<TranslationService>.Instance.OnLanguageChanged += UpdateUI;
        }

        private void OnDisable()
        {
            GenericManager<TranslationService>.Instance.OnLanguageChanged -= UpdateUI;
        }

        private void Update()
        {
            if (!_shouldUpdateUi)
            {
                // _lastIslandCount starts at 0, so the first Update with any owned theme triggers
                // a redraw and stores the count.
                _shouldUpdateUi = GenericManager<PlayerManager>.Instance.PlayerData.OwnedIslandThemes.Count != _lastIslandCount;
            }

            if (!_shouldUpdateUi)
            {
                return;
            }

            _lastIslandCount = GenericManager<PlayerManager>.Instance.PlayerData.OwnedIslandThemes.Count;
            _shouldUpdateUi = false;
            UpdateUI();
        }

        protected override void UpdateUI()
        {
            // With zero or one owned theme there is nothing to page through, so the arrows are
            // hidden.
            var hasMoreThanOneToChooseFrom = GenericManager<PlayerManager>.Instance.PlayerData.OwnedIslandThemes.Count > 1;
            _selectionArrows.SetActive(hasMoreThanOneToChooseFrom);

            // If the index is out of range, for example because the owned list is empty, the image
            // and name keep whatever they showed before.
            if (_selectedIndex < GenericManager<PlayerManager>.Instance.PlayerData.OwnedIslandThemes.Count)
            {
                var islandThemeData = GenericManager<PlayerManager>.Instance.GetThemeData(GenericManager<PlayerManager>.Instance.PlayerData.OwnedIslandThemes[_selectedIndex]);

                _currentImage.sprite = islandThemeData.ThemeIconSprite;
                GenericManager<TranslationService>.Instance.Set(_nameText, islandThemeData.ThemeNameLocalizationKey);
            }
        }

        protected override void OnValueChanged()
        {
            var playerManager = GenericManager<PlayerManager>.Instance;
            var islandThemes = playerManager.PlayerData.OwnedIslandThemes;
            playerManager.ApplyIslandTheme(islandThemes[_selectedIndex]);
        }

        protected override int GetMaxLength()
        {
            // Reports the owned-theme count to the base class as the number of selectable entries.
            return GenericManager<PlayerManager>.Instance.PlayerData.OwnedIslandThemes.Count;
        }
    }
}
