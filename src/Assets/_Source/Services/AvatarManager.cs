/*
 * Lets the player cycle through owned avatars and stores the choice in
 * PlayerData.CurrentAvatarType, using BaseSelectPanelController's arrow handling. On enable, it
 * finds the current avatar's position in OwnedAvatars, draws the UI and follows language changes
 * until disabled. Update redraws whenever the number of owned avatars changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityUtilities;

namespace SiegeCastles
{
    public class AvatarSelectionController : BaseSelectPanelController
    {
        private bool _shouldUpdateUi = false;
        private int _lastCount = 0;

        private void OnEnable()
        {
            // If the current avatar is not in OwnedAvatars, _selectedIndex keeps its previous
            // value.
            for (int i = 0; i < GenericManager<PlayerManager>.Instance.PlayerData.OwnedAvatars.Count; i++)
            {
                AvatarType type = GenericManager<PlayerManager>.Instance.PlayerData.CurrentAvatarType;
                AvatarType avatarType = GenericManager<PlayerManager>.Instance.PlayerData.OwnedAvatars[i];
                if (type == avatarType)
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
            // Compares the owned count with the last count seen; _lastCount starts at 0, so the
            // first frame with any avatars triggers a redraw.
            if (!_shouldUpdateUi) _shouldUpdateUi = GenericManager<PlayerManager>.Instance.PlayerData.OwnedAvatars.Count != _lastCount;
            if (!_shouldUpdateUi) return;
            _lastCount = GenericManager<PlayerManager>.Instance.PlayerData.OwnedAvatars.Count;
            _shouldUpdateUi = false;
            UpdateUI();
        }

        protected override void UpdateUI()
        {
            // The arrows show only when there are at least two avatars to cycle through.
            bool moreThanOne = GenericManager<PlayerManager>.Instance.PlayerData.OwnedAvatars.Count > 1;
            _selectionArrows.SetActive(moreThanOne);

            // If the index is outside the list, the image and name stay unchanged.
            if (_selectedIndex < GenericManager<PlayerManager>.Instance.PlayerData.OwnedAvatars.Count)
            {
                AvatarData avatarData = KingdomDataStore.AvatarDataByType(GenericManager<PlayerManager>.Instance.PlayerData.OwnedAvatars[_selectedIndex]);
                _currentImage.sprite = avatarData.AvatarImageUI;

                GenericManager<TranslationService>.Instance.Set(_nameText, avatarData.AvatarNameLocalizationKey);
            }
        }

        protected override void OnValueChanged()
        {
            // Each arrow press writes the new choice to PlayerData at once.
            GenericManager<PlayerManager>.Instance.PlayerData.CurrentAvatarType = GenericManager<PlayerManager>.Instance.PlayerData.OwnedAvatars[_selectedIndex];
        }

        protected override int GetMaxLength()
        {
            return GenericManager<PlayerManager>.Instance.PlayerData.OwnedAvatars.Count;
        }
    }
}
