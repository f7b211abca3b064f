/*
 * In the Editor, Login signs in with a custom ID equal to SystemInfo.deviceUniqueIdentifier,
 * creating the account on first run, and ValidateReceipt reports true without contacting PlayFab.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Purchasing;

namespace SiegeCastles
{
	public class PlayFabPlatformEditor : PlayFabPlatform
	{
		public override void Login(Action<PlayFabResponse<LoginResult>> callback)
		{
			PlayFabClientAPI.LoginWithCustomID(
				new LoginWithCustomIDRequest
				{
					CustomId = SystemInfo.deviceUniqueIdentifier,
					CreateAccount = true,
					InfoRequestParameters = _infoRequestParameters
				},
				result =>
				{
					HandleResponse(result, null, callback);
				},
				error =>
				{
					HandleResponse<LoginResult>(null, error, callback);
				});
		}

		/// <summary>
		/// Every product passes: the callback gets true and a null error, so purchase flows
		/// complete in the Editor.
		/// </summary>
		public override void ValidateReceipt(Product product, Action<PlayFabResponse<bool>> callback = null)
		{
			Debug.Log("Receipt validation not supported on Editor platform, all purchases will succeed.");
			HandleResponse(true, null, callback);
		}

		public PlayFabPlatformEditor(PlayFabManager manager = null)
		{
			_manager = manager;
		}
	}
}
