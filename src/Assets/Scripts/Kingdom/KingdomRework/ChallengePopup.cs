/*
 * Runs the challenge popup. The player enters an opponent name; the popup resolves that opponent
 * through a PlayFab account lookup and the matchmaking manager, then leaves the kingdom for the
 * challenge. Entering one's own name, or having an opponent already cached, skips the lookup.
 * While the lookup runs, WaitForOpponent shows a spinner, blocks input on this popup and Escape
 * handling, and waits up to ten seconds for a callback to set _isRequest. The static Disabled
 * action fires each time the popup is disabled.
 */
namespace SiegeCastles
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;
	using UnityUtilities;

	public class ChallengePopup : MonoBehaviour
	{
		public static System.Action Disabled;

		public NextGameState State = NextGameState.StayInCurrentState;
		public TMP_InputField InputField
		{
			get
			{
				return this._inputField;
			}
		}

		[SerializeField]
		private ToggleGroup _castleSelectionGroup = null;
		[SerializeField]
		private TMP_InputField _playerTag = null;
		[SerializeField]
		private TMP_InputField _inputField = null;
		[SerializeField]
		private GraphicRaycaster _raycaster = null;

		/// <summary>
		/// Set by the lookup callbacks to end WaitForOpponent's wait; StartLoading resets it.
		/// </summary>
		private bool _isRequest = false;
		private string _userNameFull = string.Empty;

		private void Awake()
		{
			UIMasterController.Instance.PopupPanels.Add(this.gameObject);
		}

		private void OnEnable()
		{
			// The localized tag format receives the full user name as its first argument.
			this._userNameFull = string.Format(GenericManager<TranslationService>.Instance.Get(LocalizationKey.ChallengePopupPlayerTag), GenericManager<PlayFabManager>.Instance.UserNameFull);
			this._playerTag.text = this._userNameFull;
			this._raycaster.enabled = true;
		}

		private void OnDisable()
		{
			// Disabling during a lookup stops the spinner and restores Escape handling, since the
			// coroutine stops with the object.
			this.StartLoading(false);
			this._inputField.interactable = true;

			if (Disabled != null)
			{
				Disabled();
			}
		}

		/// <summary>
		/// Resets the tag field to the stored tag text, discarding any change made to it.
		/// </summary>
		public void FixTag()
		{
			this._playerTag.text = this._userNameFull;
		}

		public void ShowPopup()
		{
			this.gameObject.SetActive(true);

			// Set toggle to current castle
			int currentCastle = GenericManager<PlayerManager>.Instance.PlayerData.CurrentCastleBlueprint;
			// The castle blueprint index doubles as a toggle child index; an out-of-range index
			// leaves the toggles unchanged.
			if (this._castleSelectionGroup.transform.childCount > currentCastle)
			{
				this._castleSelectionGroup.transform.GetChild(currentCastle).GetComponent<Toggle>().isOn = true;
			}

			if (GenericManager<MatchmakingManager>.Instance.CachedOpponent != null)
			{
				this._inputField.text = GenericManager<MatchmakingManager>.Instance.CachedOpponent.ThirdPartyName;
			}
		}

		public void LoadCastle(int number)
		{
			if (InventoryController.InvController.gameObject.activeSelf)
			{
				// The inventory toggles are 0-based while number is 1-based: number 1 selects
				// toggle 0, and 0 or a negative value clamps to 0.
				int castleNr = Mathf.Clamp(number - 1, 0, int.MaxValue);
				InventoryController.InvController.SetCastleToggleIsOn(castleNr);
			}
			else
			{
				InventoryController.InvController.LoadPlayerCastle(number);
			}
		}

		public void LoadBattle()
		{
            // Blank or whitespace-only input does nothing.
            if (!string.IsNullOrWhiteSpace(this._inputField.text))
            {
                if (GenericManager<PlayFabManager>.Instance.UserNameFull.Equals(this._inputField.text))
                {
                    // Entering one's own name turns the player into the opponent and starts the
                    // challenge at once.
                    GenericManager<MatchmakingManager>.Instance.CachedOpponent = GenericManager<MatchmakingManager>.Instance.PlayerToOpponent();
                    GenericManager<MatchmakingManager>.Instance.CachedOpponent.ThirdPartyName = this._inputField.text;
                    this.LoadChallenge();
                    return;
                }
                if (GenericManager<MatchmakingManager>.Instance.CachedOpponent == null)
                {
                    // The coroutine is started first because it resets _isRequest synchronously
                    // before its first yield; otherwise that reset would wipe out a callback that
                    // completed earlier.
                    this.StartCoroutine(WaitForOpponent(10));
                    GenericManager<PlayFabManager>.Instance.GetAccountInfo(string.Empty, this._inputField.text, (infoResult) => {
                        if (infoResult.Success)
                        {
                            GenericManager<MatchmakingManager>.Instance.GetOpponent(infoResult.Data.AccountInfo.PlayFabId, (result) =>
                            {
                                // If GetOpponent reports false, _isRequest stays false and the
                                // wait ends by timeout.
                                if (result)
                                {
                                    GenericManager<MatchmakingManager>.Instance.CachedOpponent.ThirdPartyName = _inputField.text;
                                    _isRequest = true;
                                }
                            });
                        }
                        else
                        {
                            // A failed account lookup ends the wait early, which WaitForOpponent
                            // reports as player not found.
                            _isRequest = true;
                        }
                    });
                }
                else
                {
                    // A cached opponent, such as the one ShowPopup prefilled, is used without a
                    // new lookup.
                    this.LoadChallenge();
                }
            }          
		}

		private void StartLoading(bool state)
		{
			this._isRequest = false;
			this._raycaster.enabled = !state;
			EscapeButton.IsPressable = !state;
			if (state)
			{
				GenericManager<PopupManager>.Instance.LoadingSpinnerController.StartLoading();
			}
			else
			{
				GenericManager<PopupManager>.Instance.LoadingSpinnerController.StopLoading();
			}
		}

		private IEnumerator WaitForOpponent(int delay)
		{
			this.StartLoading(true);

			float time = 0;
			while (!this._isRequest)
			{
				// delay is in seconds of accumulated frame time; with 10, the loop gives up once
				// about ten seconds of frames have passed.
				time += Time.deltaTime;
				if (time >= delay)
				{
					break;
				}
				yield return null;
			}

			this.StartLoading(false);

			if (GenericManager<MatchmakingManager>.Instance.CachedOpponent != null)
			{
				this.LoadChallenge();
			}
			else
			{
				// Reaching the delay means no callback arrived; otherwise a callback ended the
				// wait without an opponent.
				if (time >= delay)
				{
					GenericManager<PopupManager>.Instance.ErrorMessagePopup.ShowPopup(LocalizationKey.ChallengeRequestTimeout, 2.5f);
				}
				else
				{
					GenericManager<PopupManager>.Instance.ErrorMessagePopup.ShowPopup(LocalizationKey.ChallengePlayerNotFound, 2.5f);
				}
			}
		}

		private void LoadChallenge()
		{
			// The state change comes before GoToChallenge; hiding the popup last triggers
			// OnDisable and the Disabled action.
			GenericManager<StateManager>.Instance.ChangeCurrentState(GameState.ExitKingdom);

			KingdomStateManager.Instance.GoToChallenge();
			this.gameObject.SetActive(false);
		}

		public void Close()
		{
			GenericManager<PopupManager>.Instance.ChallengePopup.State = NextGameState.StayInCurrentState;
			this.gameObject.SetActive(false);
		}
	}
}
