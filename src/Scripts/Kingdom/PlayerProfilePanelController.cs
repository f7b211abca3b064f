/*
 * Keeps the profile panel in step with player data by polling every frame. Cached last values
 * limit UI writes to the elements whose source changed. OnEnable refreshes all four elements
 * unconditionally.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SiegeCastles
{
	public class PlayerProfilePanelController : MonoBehaviour
	{
		[Tooltip("Give reference")]
		[SerializeField] private Image _experienceMeter;
		[Tooltip("Give reference")]
		[SerializeField] private TextMeshProUGUI _playerLevelText;

		[SerializeField] private Image _playerAvatarImage;
		[SerializeField] private Image _portraitBackground;
		private AvatarType _lastAvatar;
		[SerializeField] private TextMeshProUGUI _playerNameText;

		private float _lastLevelValue;
		private float _lastExperience;

		private string _lastPlayerName;

		/// <summary>
		/// Sentinel values that cannot match real data until the first refresh stores the actual
		/// ones.
		/// </summary>
		private void Awake()
		{
			_lastExperience = -1;
			_lastLevelValue = -1;
			_lastPlayerName = "Default Profile";
		}

		private void OnEnable()
		{
			UpdateFillBar();
			UpdateLevel();
			UpdateAvatarImage();
			UpdatePlayerName();
		}

		private void Update()
		{
			// Refresh fillbar only when values are different
			if (_lastExperience != GenericManager<SaveLoadManager>.Instance.CurrentPlayerResources.Experience || _lastLevelValue != GenericManager<PlayerManager>.Instance.PlayerData.PlayerLevel)
			{
				UpdateFillBar();
			}

			if (_lastLevelValue != GenericManager<PlayerManager>.Instance.PlayerData.PlayerLevel)
			{
				UpdateLevel();
			}

			// _lastAvatar starts at the enum's default value.
			if (_lastAvatar != GenericManager<PlayerManager>.Instance.PlayerData.CurrentAvatarType)
			{
				UpdateAvatarImage();
			}

			if (_lastPlayerName != GenericManager<PlayerManager>.Instance.PlayerData.PlayerName)
			{
				UpdatePlayerName();
			}
		}

		/// <summary>
		/// Fill is current XP divided by the XP required for the next level, clamped to 0–1.
		/// Example: 150 of 300 gives 0.5, and 400 of 300 gives 1. Only the experience cache is set
		/// here; UpdateLevel caches the level.
		/// </summary>
		private void UpdateFillBar()
		{
			PlayerData playerDataRef = GenericManager<PlayerManager>.Instance.PlayerData;

			int currentXP = GenericManager<SaveLoadManager>.Instance.CurrentPlayerResources.Experience;

			int requiredXPForNextLvl = GenericManager<ResourceManager>.Instance.RequiredExperienceForNextLevel(playerDataRef.PlayerLevel);

			float levelCompletionPercentage = Mathf.Clamp(currentXP / (float)requiredXPForNextLvl, 0, 1);

			_experienceMeter.fillAmount = levelCompletionPercentage;

			_lastExperience = currentXP;
		}

		private void UpdateLevel()
		{
			PlayerData playerDataRef = GenericManager<PlayerManager>.Instance.PlayerData;

			_playerLevelText.text = FloatStringCache.Get(playerDataRef.PlayerLevel, 0);

			_lastLevelValue = playerDataRef.PlayerLevel;
		}

		private void UpdateAvatarImage()
		{
			// The sprite lookup is initialized before avatar data is read from it.
			KingdomDataStore.Reference.InitializeAvatarSpriteLookup();

			AvatarData avatarData = KingdomDataStore.AvatarDataByType(GenericManager<PlayerManager>.Instance.PlayerData.CurrentAvatarType);

			_playerAvatarImage.sprite = avatarData.AvatarImageUI;
			_portraitBackground.sprite = avatarData.AvatarImageBG;
			_lastAvatar = GenericManager<PlayerManager>.Instance.PlayerData.CurrentAvatarType;
		}

		private void UpdatePlayerName()
		{
			string playerName = GenericManager<PlayerManager>.Instance.PlayerData.PlayerName;
			// The name is cached before the empty check, so an empty name is not retried every
			// frame and the text keeps its previous value.
			_lastPlayerName = playerName;

			if (string.IsNullOrEmpty(playerName))
			{
				return;
			}

			string playerNameWithoutTags = playerName.Replace("<", "").Replace(">", "");
			_playerNameText.text = "<noparse>" + playerNameWithoutTags + "</noparse>";
		}
	}
}
