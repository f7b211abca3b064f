/*
 * One tab of the profile and settings panel. Opening it raises its canvas sorting order and shows
 * its content and decoration, and the tab's selection button is disabled while open. Where the
 * fields are assigned, it shows the PlayFab id and the matchmaking status. Initialize fixes the
 * base sorting order once, and the panel controller then calls Toggle.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace SiegeCastles
{
	public class ProfileAndSettingsTabController : MonoBehaviour
	{
		[SerializeField]
		private Canvas _tabCanvas;

		[SerializeField]
		private GameObject _developerCheats;

		[SerializeField]
		private GameObject _contentPanel;

		[SerializeField]
		private GameObject _decoration;

		[SerializeField]
		private TMP_Text _playerIdField;

		[SerializeField]
		private TMP_Text _matchmakingConnectedField;

		[SerializeField]
		private GameObject _redeemCodeButton;

		[SerializeField]
		private Button _menuSelectionTab;

		private int _defaultSortingOrder;

		/// <summary>
		/// True until the first Initialize, so later calls are ignored and the first caller's
		/// sorting order stays.
		/// </summary>
		private bool _initialize = true;

		private void OnEnable()
		{
			if (_developerCheats != null)
			{
				// Cheats are shown only to developers, checked again on each enable.
				_developerCheats.SetActive(GenericManager<PlayerManager>.Instance.PlayerData.IsDeveloper);
			}
		}

		public void Initialize(int defaultSortingOrder)
		{
			if (!_initialize)
			{
				return;
			}

			_initialize = false;
			_defaultSortingOrder = defaultSortingOrder;

			if (_playerIdField)
			{
				SetPlayFabId();
			}
		}

		public void Toggle(bool open)
		{
			// The open tab sits one above the closed ones. Example: default 10 gives 11 when open
			// and 10 when closed.
			_tabCanvas.sortingOrder = open ? _defaultSortingOrder + 1 : _tabCanvas.sortingOrder = _defaultSortingOrder;

			_contentPanel.SetActive(open);
			_decoration.SetActive(open);

			if (_menuSelectionTab != null)
			{
				_menuSelectionTab.enabled = !open;
			}

			// Matchmaking status refreshes only on toggle, not continuously.
			if (_matchmakingConnectedField)
			{
				UpdateMatchmakingConnectedIndicator();
			}
		}

		private LocalizationKey GetPlatformSpecificSocialServiceLocalizationKey()
		{

			return LocalizationKey.UnknownSocialPlatform;
		}

		/// <summary>
		/// Inserts the translated platform name into the translated login-fail text. The platform
		/// key is always UnknownSocialPlatform.
		/// </summary>
		private string GetLoginFailMessage()
		{
			string name = GenericManager<TranslationService>.Instance.Get(GetPlatformSpecificSocialServiceLocalizationKey());

			return string.Format(GenericManager<TranslationService>.Instance.Get(LocalizationKey.PlayerAccountLoginFail), name);
		}

		private void OnSocialPlatformAuthenticated(string id)
		{
			GenericManager<PlayFabManager>.Instance.TryLinkSocialAccountToCurrentUser(_ => { });
		}

		/// <summary>
		/// Shows "&lt;PlayerID text&gt; &lt;id&gt;" when logged in, otherwise the not-logged-in
		/// text. It is called only from Initialize.
		/// </summary>
		private void SetPlayFabId()
		{
			if (GenericManager<PlayFabManager>.Instance.IsLoggedIn)
			{
				string playerID = GenericManager<TranslationService>.Instance.Get(LocalizationKey.PlayerID);
				_playerIdField.text = string.Format("{0} {1}", playerID, GenericManager<PlayFabManager>.Instance.PlayFabId);
			}
			else
			{
				string playerNotLoggedIn = GenericManager<TranslationService>.Instance.Get(LocalizationKey.PlayerNotLoggedIn);
				_playerIdField.text = playerNotLoggedIn;
			}
		}

		/// <summary>
		/// Removes itself after the first successful login, then writes the id the same way
		/// SetPlayFabId does.
		/// </summary>
		private void OnPlayFabLogin(PlayFabResponse<PlayFab.ClientModels.LoginResult> result)
		{
			if (result.Success)
			{
				PlayFabManager.OnLogin -= OnPlayFabLogin;
				string playerID = GenericManager<TranslationService>.Instance.Get(LocalizationKey.PlayerID);
				_playerIdField.text = string.Format("{0} {1}", playerID, GenericManager<PlayFabManager>.Instance.PlayFabId);
			}
		}

		public void LinkAccount()
		{
		}

		/// <summary>
		/// Builds "&lt;Matchmaking&gt; &lt;Connected or UnableToConnect&gt;" from translations,
		/// using the matchmaking manager's current state.
		/// </summary>
		private void UpdateMatchmakingConnectedIndicator()
		{
			string connected = GenericManager<TranslationService>.Instance.Get(LocalizationKey.Connected);
			string unableToConnect = GenericManager<TranslationService>.Instance.Get(LocalizationKey.UnableToConnect);
			string connectedOrNot = GenericManager<MatchmakingManager>.Instance.Connected ? connected : unableToConnect;
			string matchmakingConnected = GenericManager<TranslationService>.Instance.Get(LocalizationKey.Matchmaking);
			_matchmakingConnectedField.text = string.Format("{0} {1}", matchmakingConnected, connectedOrNot);
		}

		public void GoToCredits()
		{
			// Orders the transition first and then requests the credits state.
			GenericManager<TransitionManager>.Instance.OrderTransition(0.5f, 1f);
			GenericManager<StateManager>.Instance.ChangeNextState(NextGameState.ToCredits);
		}
	}
}
