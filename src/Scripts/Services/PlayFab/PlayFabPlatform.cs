/*
 * Base class for per-platform PlayFab login, account linking and receipt validation, which the
 * platform subclasses override. It holds the shared combined-info request parameters that subclass
 * logins send, so each LoginResult comes back with profile, account info, inventory, currency,
 * user data and statistics. Outcomes are reported by handing result, error and callback to the
 * PlayFabManager given at construction.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Purchasing;
using PlayFab.SharedModels;

namespace SiegeCastles
{
	public class PlayFabPlatform
	{
		protected GetPlayerCombinedInfoRequestParams _infoRequestParameters =
			new GetPlayerCombinedInfoRequestParams
			{
				GetPlayerProfile = true,
				GetTitleData = true,
				GetUserAccountInfo = true,
				GetUserInventory = true,
				GetUserVirtualCurrency = true,
				GetUserData = true,
				GetCharacterInventories = true,
				GetCharacterList = true,
				GetPlayerStatistics = true,
				GetUserReadOnlyData = true
			};

		protected PlayFabManager _manager;

		protected PlayerProfileViewConstraints _playerProfileViewConstraints = new PlayerProfileViewConstraints
		{
			ShowTags = true,
			ShowDisplayName = true,
			ShowLastLogin = true
		};

		protected PlayFabPlatform(PlayFabManager manager = null)
		{
			_manager = manager;
		}

		public virtual void Login(Action<PlayFabResponse<LoginResult>> callback = null)
		{
			Debug.LogError(string.Format("No device login defined for {0}", GetType()));
		}

		/// <summary>
		/// Returns true for the four codes that mean the identity is already tied to another
		/// account. Subclasses use it to tell a link conflict apart from other link failures.
		/// </summary>
		protected bool IsAlreadyLinked(PlayFabErrorCode code)
		{
			switch (code)
			{
				case PlayFabErrorCode.LinkedIdentifierAlreadyClaimed:
				case PlayFabErrorCode.LinkedAccountAlreadyClaimed:
				case PlayFabErrorCode.LinkedDeviceAlreadyClaimed:
				case PlayFabErrorCode.DeviceAlreadyLinked:
					return true;
				default:
					return false;
			}
		}

		public virtual void LinkSocial(Action<PlayFabResponse<PlayFabResultCommon>> callback = null,
			bool forceLink = false)
		{
		}

		/// <summary>
		/// The base makes no request. It only attaches _playerProfileViewConstraints to the shared
		/// info parameters, so later logins that use them get tags, display name and last login in
		/// the profile.
		/// </summary>
		public virtual void ValidateReceipt(Product product, Action<PlayFabResponse<bool>> callback = null)
		{
			_infoRequestParameters.ProfileConstraints = _playerProfileViewConstraints;
		}

		/// <summary>
		/// Platform outcomes pass through here to the PlayFabManager as the same result, error and
		/// callback.
		/// </summary>
		public void HandleResponse<T>(T result = default, PlayFabError error = null, Action<PlayFabResponse<T>> callback = null)
		{
			_manager.HandleResponse(result, error, callback);
		}
	}
}
