/*
 * Fills a battle avatar panel with a player's level, avatar sprites and name, and hides the level
 * depending on a feature setting.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SiegeCastles
{
	public class PlayerBattleAvatarController : MonoBehaviour
	{
		[Tooltip("Give reference")]
		[SerializeField] private TextMeshProUGUI _playerLevelText;

		[Tooltip("Give reference")]
		[SerializeField] private Image _playerAvatarImage;

		[SerializeField] private Image _portraitBackground;

		[Tooltip("Give reference")]
		[SerializeField] private TextMeshProUGUI _playerNameText;

		[SerializeField] private GameObject _playerLevelObject;

		public void UpdateContent(int level, AvatarData avatarData, string profileName, int powerScore)
		{
			_playerLevelText.text = level.ToString();
			_playerAvatarImage.sprite = avatarData.AvatarImageUI;
			_portraitBackground.sprite = avatarData.AvatarImageBG;

			// Angle brackets are removed and the name is wrapped in noparse, so TextMeshPro shows
			// it literally instead of reading rich-text tags. Example: "<b>Bob</b>" becomes
			// "bBob/b".
			string playerNameWithoutTags = profileName.Replace("<", "").Replace(">", "");
			_playerNameText.text = "<noparse>" + playerNameWithoutTags + "</noparse>";

			// Values 1 and 2 both hide the level text and 0 leaves it as is. No case here turns it
			// back on.
			switch (GenericManager<FeatureManager>.Instance.GetHidePlayerLevel())
			{
				case 0:
					break;
				case 1:
					_playerLevelText.gameObject.SetActive(false);
					break;
				case 2:
					_playerLevelText.gameObject.SetActive(false);
					break;
			}
		}
	}
}
