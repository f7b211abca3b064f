/*
 * Renders one dialogue portrait slot. Show fills it either from the player's own avatar and
 * account name or from AvatarController's table, and Hide turns the slot off. Dark dims the
 * portrait of the side that is not speaking and hides its name and frame.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityUtilities;

namespace SiegeCastles {
    public class DialogueAvatar : MonoBehaviour {
        [SerializeField] GameObject _frame;
        [SerializeField] Image _portrait;
        [SerializeField] TMP_Text _name;
        [SerializeField][Range(0, 1)] float _darken;

        public void Show(Avatar type)
        {
            // When neither branch finds data, nothing is touched, so the slot keeps whatever state
            // it already had.
            if (type != Avatar.PlayerAvatar)
            {
                var avatarSetting = AvatarController.Instance.GetDialogueAvatarDataOrDefault(type);
                if (avatarSetting != null)
                {
                    gameObject.SetActive(true);
                    _portrait.color = Color.white;
                    _portrait.sprite = avatarSetting.Image;
                    // The name label is hidden first and turned back on only when a localization
                    // key other than None is set.
                    _name.gameObject.SetActive(false);
                    if(avatarSetting.NameLocalizationKey != LocalizationKey.None)
                    {
                        _name.text = TranslationService.Instance.Get(avatarSetting.NameLocalizationKey);
                        _name.gameObject.SetActive(true);
                    }
                    _frame.SetActive(true);
                }
            }
            else
            {
                var playerAvatarData = KingdomDataStore.AvatarDataByType(PlayerManager.Instance.PlayerData.CurrentAvatarType);
                if(playerAvatarData != null)
                {
                    gameObject.SetActive(true);
                    _portrait.color = Color.white;
                    _portrait.sprite = playerAvatarData.AvatarImageUI;
                    _name.text = PlayFabManager.Instance.PlayerName;
                    _name.gameObject.SetActive(true);
                    _frame.SetActive(true);
                }
            }
        }
        public void Hide()
        {
            gameObject.SetActive(false);
            _name.gameObject.SetActive(false);
            _frame.SetActive(false);
        }
        public void Dark()
        {
            // Each color channel is scaled by 1 - _darken and alpha stays at 1; for example,
            // _darken 0.25 gives RGB 0.75.
            Color tmp = Color.white;
            tmp.r *= 1 - _darken;
            tmp.g *= 1 - _darken;
            tmp.b *= 1 - _darken;
            _portrait.color = tmp;

            _name.gameObject.SetActive(false);
            _frame.SetActive(false);
        }
    }
}
