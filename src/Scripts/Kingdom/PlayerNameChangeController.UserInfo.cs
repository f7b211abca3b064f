using System.Linq;
using UnityUtilities;

namespace SiegeCastles
{
	public partial class PlayerNameChangeController
	{
		/// <summary>
		/// Fills the profile's name field, the "#1234" name tag (the digits PlayFab appends to the display
		/// name) and the level text from the current player.
		/// </summary>
		private void UpdateUserInfo()
		{
			PlayFabManager playFab = GenericManager<PlayFabManager>.Instance;
			PlayerManager playerManager = GenericManager<PlayerManager>.Instance;

			// PlayFab's display name is the name followed by four digits.
			bool hasTaggedName = playFab != null
			                     && !string.IsNullOrEmpty(playFab.UserNameFull)
			                     && playFab.UserNameFull.Length > 4
			                     && playFab.UserDigits.All(char.IsDigit);

			string playerName = hasTaggedName
				? playFab.UserName
				: playerManager != null ? playerManager.PlayerData.PlayerName : string.Empty;

			_nameInputField.text = playerName ?? string.Empty;
			_nameTagField.text = hasTaggedName ? "#" + playFab.UserDigits : string.Empty;

			_level = playerManager != null ? playerManager.PlayerData.PlayerLevel : 0;
			RefreshLevelTranslation();
		}
	}
}
