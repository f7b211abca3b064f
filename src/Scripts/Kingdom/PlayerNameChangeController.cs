/*
 * Shows a localized level label and lets the player edit their name, which updates PlayerData and
 * PlayFab. UpdateUserInfo runs on enable, after each PlayFab login while enabled, and after the
 * server replies to a name change.
 */
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SiegeCastles
{
	public partial class PlayerNameChangeController : MonoBehaviour
	{
		[SerializeField]
		private TMP_InputField _nameInputField;

		[SerializeField]
		private TMP_Text _nameTagField;

		[SerializeField]
		private TMP_Text _playerLevelField;

		/// <summary>
		/// Together these form the level label. Example: prefix "Level" and _level 7 give "Level
		/// 7".
		/// </summary>
		private int _level;
		private string _prefix;

		private void OnEnable()
		{
			// The subscription exists only while the object is enabled, because OnDisable removes
			// it.
			PlayFabManager.OnLogin += OnPlayFabLogin;
			UpdateUserInfo();
		}

		private void OnDisable()
		{
			PlayFabManager.OnLogin -= OnPlayFabLogin;
		}

		private void OnPlayFabLogin(PlayFabResponse<LoginResult> result)
		{
			UpdateUserInfo();
		}

		public void RefreshLevelTranslation()
		{
			_prefix = GenericManager<TranslationService>.Instance.Get(LocalizationKey.ProfilePlayerLevel);
			_playerLevelField.text = string.Format("{0} {1}", _prefix, _level);
		}

		public void OnEditNameButtonPressed()
		{
			// Selects and focuses the field, then puts the caret at the end of the text.
			EventSystem.current.SetSelectedGameObject(_nameInputField.gameObject);
			_nameInputField.ActivateInputField();
			_nameInputField.MoveToEndOfLine(false, false);
		}

		public void OnEndEdit()
		{
			// Strips angle brackets, as the profile and battle panels do before display.
			_nameInputField.text = _nameInputField.text.Replace("<", "").Replace(">", "");

			// The local name changes before the server call, and the call is made only when the
			// name differs. The reply's result is ignored and UpdateUserInfo runs.
			if (GenericManager<PlayerManager>.Instance.PlayerData.PlayerName != _nameInputField.text)
			{
				GenericManager<PlayerManager>.Instance.PlayerData.PlayerName = _nameInputField.text;
				GenericManager<PlayFabManager>.Instance.SetPlayerName(_nameInputField.text, (result) => UpdateUserInfo());
			}
		}

		public void OnSelectInputField()
		{
			_nameInputField.MoveToEndOfLine(false, false);
		}
	}
}
