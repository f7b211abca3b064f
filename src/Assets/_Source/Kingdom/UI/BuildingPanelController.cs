/*
 * Fills one building confirmation or completion panel from a target building controller and a
 * display status. BuildingPanelMasterController hands both in before it activates the panel's
 * GameObject. Activation runs OnEnable, which registers the panel with UIMasterController, may
 * point the tutorial finger at the accept button, and calls UpdateContent. UpdateContent reads the
 * building type's settings tiers and the building's saved data to choose the name, icon, stars,
 * reward text, price and time, and it enables the accept button only when there is enough gold.
 * Because content is built on enable, ReceiveTargetBuilding and ChangeDisplayStatus have to run
 * before SetActive(true).
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityUtilities;

namespace SiegeCastles
{
    public class BuildingPanelController : PanelControllerBase
    {
        [SerializeField] private TextMeshProUGUI _targetBuildingName = null;
        [SerializeField] private TextMeshProUGUI _targetBuildingDescription = null;
        [SerializeField] private TextMeshProUGUI _targetBuildingRewardText = null;
        [SerializeField] private TextMeshProUGUI _targetBuildingUpgradePriceText = null;
        [SerializeField] private TextMeshProUGUI _targetBuildingUpgradeTimeText = null;
        [SerializeField] private StarBarController _starBar = null;
        [SerializeField] private Image _targetBuildingIcon = null;
        /// <summary>
        /// Target state set together by ReceiveTargetBuilding: the settings are looked up by the
        /// controller's BuildingType and the data is the controller's own BuildingData, so all
        /// three describe the same building.
        /// </summary>
        private BuildingController _targetBuildingController;
        private BuildingSettings _targetBuildingSettings;
        private BuildingData _targetBuildingData;
        /// <summary>
        /// Selects the branch UpdateContent takes and is set only by ChangeDisplayStatus.
        /// </summary>
        private BuildingMasterPanelStatus _status;

        private void OnEnable()
        {
            // The registration lasts only while the panel is enabled, because OnDisable removes
            // it, so each enable and disable adds and removes one entry.
            UIMasterController.Instance.PanelControllers.Add(this);

            // While the first tutorial flag equals 1, the tutorial finger is placed on the
            // inherited accept button's RectTransform with the ActivateTap animation name.
            if (GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial == 1)
            {
                GenericManager<TutorialKingdomManagerFirstTime>.Instance.ActivateTutorialFinger(_acceptButton.GetComponent<RectTransform>(), AnimationParameters.ActivateTap.ToString());
            }

            // Builds content at once, so the target and status must already be set; if no target
            // was received, UpdateContent returns and leaves the panel as it was.
            UpdateContent();
        }

        private void OnDisable()
        {
            UIMasterController.Instance.PanelControllers.Remove(this);
        }

        /// <summary>
        /// Only caches the target; the panel shows it on the next UpdateContent, which OnEnable
        /// triggers.
        /// </summary>
        public void ReceiveTargetBuilding(BuildingController targetBuildingController)
        {
            _targetBuildingController = targetBuildingController;
            _targetBuildingSettings = KingdomDataStore.BuildingSettingsByType(targetBuildingController.BuildingType);
            _targetBuildingData = targetBuildingController.BuildingData;
        }

        public void ChangeDisplayStatus(BuildingMasterPanelStatus newStatus)
        {
            // Stores the status without refreshing; the change is seen on the next UpdateContent.
            _status = newStatus;
        }

        private void UpdateTargetBuildingName(LocalizationKey localizationKey)
        {
            // The name, description, icon, reward, price and time helpers each do nothing when
            // their serialized target is unassigned, so a panel variant can leave fields out.
            if (_targetBuildingName != null)
            {
                GenericManager<TranslationService>.Instance.Set(_targetBuildingName, localizationKey);
            }
        }

        private void UpdateTargetBuildingDescription(LocalizationKey localizationKey)
        {
            if (_targetBuildingDescription != null)
            {
                GenericManager<TranslationService>.Instance.Set(_targetBuildingDescription, localizationKey);
            }
        }

        private void UpdateTargetBuildingIcon(Sprite icon)
        {
            if (_targetBuildingIcon != null)
            {
                _targetBuildingIcon.sprite = icon;
            }
        }

        private void UpdateTargetBuildingUpgradePrice(int price)
        {
            if (_targetBuildingUpgradePriceText == null) return;
            // The localized KingdomBuildCost text is used as a format pattern, and the price
            // string fills its argument 0, so a price of 250 is inserted as "250".
            var translation = string.Format(GenericManager<TranslationService>.Instance.Get(LocalizationKey.KingdomBuildCost), price.ToString());
            _targetBuildingUpgradePriceText.text = translation;
        }

        private void UpdateTargetBuildingUpgradeTime(int time)
        {
            if (_targetBuildingUpgradeTimeText == null) return;

            if (_targetBuildingController.BuildingData.Tier == 0)
            {
                // The time appears after a TextMesh Pro inline sprite tag and is formatted by
                // Utility.DisplayTime from the duration and the current time from TimeManager.
                _targetBuildingUpgradeTimeText.text = "<sprite=38> " + Utility.DisplayTime(time, TimeManager.GetCurrentTime());
            }
            else
            {
                _targetBuildingUpgradeTimeText.text = "<sprite=38> " + Utility.DisplayTime(time, TimeManager.GetCurrentTime());
            }
        }

        private void UpdateTargetBuildingUpgradeRewardDescription(LocalizationKey localizationKey)
        {
            if (_targetBuildingRewardText != null)
            {
                GenericManager<TranslationService>.Instance.Set(_targetBuildingRewardText, localizationKey);
            }
        }

        private void UpdateStarBar(int stars, StarType starType)
        {
            // Hides the star bar when a next tier exists with a level requirement of 0, or when
            // the building is on its last tier and that tier's requirement is 0; otherwise it
            // shows. With 3 tiers, Tier 1 gives 3 > 2 and checks Tiers[2], and Tier 2 gives 3 == 3
            // and also checks Tiers[2].
            if (_targetBuildingSettings.Tiers.Count > (_targetBuildingData.Tier + 1)
                && _targetBuildingSettings.Tiers[_targetBuildingData.Tier + 1].TierUpgradeLevelRequirement == 0)
            {
                _starBar.gameObject.SetActive(false);
            }
            else if (_targetBuildingSettings.Tiers.Count == (_targetBuildingData.Tier + 1)
                && _targetBuildingSettings.Tiers[_targetBuildingData.Tier].TierUpgradeLevelRequirement == 0)
            {
                _starBar.gameObject.SetActive(false);
            }
            else
            {
                _starBar.gameObject.SetActive(true);
            }

            if (_starBar != null)
            {
                // The caller chooses the star count and the star type, which is usually derived
                // from a tier index through GetCorrectStarType.
                _starBar.DisplayStars(stars, starType);
            }
        }

        /// <summary>
        /// This panel has nothing to refresh each second, so the override is empty.
        /// </summary>
        public override void UpdateEverySecond()
        {

        }

        public override void UpdateContent()
        {
            if (_targetBuildingController == null) return;

            var translationService = GenericManager<TranslationService>.Instance;

            // ConfirmBuildOrder previews what the next job would produce, and BuildingCompleted
            // shows the state a finished job leads to; any other status only refreshes the
            // description below.
            switch (_status)
            {
                case BuildingMasterPanelStatus.ConfirmBuildOrder:
                    // A tier upgrade previews the next tier (Tier + 1) with one star. The reward
                    // text comes from the current tier: from its own key at tier 0, and from its
                    // SubTierSettings key above tier 0.
                    if (_targetBuildingController.ValidateUpgradeOperationType() == UpradeOperationType.TierUpgrade)
                    {
                        UpdateTargetBuildingName(_targetBuildingSettings.Tiers[_targetBuildingData.Tier + 1].BuildingNameInCurrentTierKey);
                        UpdateTargetBuildingIcon(_targetBuildingSettings.Tiers[_targetBuildingData.Tier + 1].IconInCurrentTier);
                        UpdateStarBar(1, _starBar.GetCorrectStarType(_targetBuildingData.Tier + 1));
                        UpdateTargetBuildingUpgradeTime(_targetBuildingController.GetBuildingUpgradeTime());

                        if (_targetBuildingData.Tier == 0)
                        {
                            UpdateTargetBuildingUpgradeRewardDescription(_targetBuildingSettings.Tiers[_targetBuildingData.Tier].UpgradeRewardDescriptionKey);

                            //Special block just to change the building time text for farm
                            if (_targetBuildingData.BuildingType == BuildingType.Farm)
                            {
                                // This overwrites the time text set a few lines above, so a tier-0
                                // Farm shows DisplayTime of 5 in place of the controller's upgrade
                                // time.
                                UpdateTargetBuildingUpgradeTime(5);
                            }
                        }
                        else
                        {
                            UpdateTargetBuildingUpgradeRewardDescription(_targetBuildingSettings.Tiers[_targetBuildingData.Tier].SubTierSettings.UpgradeRewardDescriptionKey);
                        }

                        UpdateTargetBuildingUpgradePrice(_targetBuildingController.GetTierUpgradeJobGoldCost());
                        // The accept button is enabled only when ResourceManager reports enough
                        // gold for the same cost that is displayed.
                        UpdateAcceptButtonStatus(GenericManager<ResourceManager>.Instance.HasEnoughResource(ResourceType.Gold, _targetBuildingController.GetTierUpgradeJobGoldCost()));
                    }
                    else if (_targetBuildingController.ValidateUpgradeOperationType() == UpradeOperationType.SubTierUpgrade)
                    {
                        // A sub-tier upgrade stays on the current tier and shows UpgradeLevel + 1
                        // stars, the level the job would reach; for example, level 2 shows 3
                        // stars.
                        UpdateTargetBuildingName(_targetBuildingSettings.Tiers[_targetBuildingData.Tier].BuildingNameInCurrentTierKey);
                        UpdateTargetBuildingIcon(_targetBuildingSettings.Tiers[_targetBuildingData.Tier].IconInCurrentTier);
                        UpdateStarBar(_targetBuildingData.UpgradeLevel + 1, _starBar.GetCorrectStarType(_targetBuildingData.Tier));
                        UpdateTargetBuildingUpgradeRewardDescription(_targetBuildingSettings.Tiers[_targetBuildingData.Tier].SubTierSettings.UpgradeRewardDescriptionKey);
                        UpdateTargetBuildingUpgradePrice(_targetBuildingController.GetSubTierUpgradeJobGoldCost());
                        UpdateTargetBuildingUpgradeTime(_targetBuildingController.GetBuildingUpgradeTime());
                        UpdateAcceptButtonStatus(GenericManager<ResourceManager>.Instance.HasEnoughResource(ResourceType.Gold, _targetBuildingController.GetSubTierUpgradeJobGoldCost()));
                    }
                    else
                    {
                        // With no upgrade operation, only the icon changes, and the name, stars,
                        // price and time keep whatever earlier content set.
                        UpdateTargetBuildingIcon(_targetBuildingSettings.Tiers[_targetBuildingData.Tier].IconInCurrentTier);
                    }
                    break;
                case BuildingMasterPanelStatus.BuildingCompleted:
                    // The type of the finished job selects the view, and both branches show
                    // KingdomUpgradeReady as the reward text.
                    if (_targetBuildingController.GetUpgradeResultType() == JobType.BuildingTierUpgrade)
                    {
                        if (_targetBuildingSettings.Tiers.Count > _targetBuildingData.Tier)
                        {
                            // After a tier upgrade, the view shows the name, icon and first star
                            // of tier Tier + 1.
                            UpdateTargetBuildingName(_targetBuildingSettings.Tiers[_targetBuildingData.Tier + 1].BuildingNameInCurrentTierKey);
                            UpdateTargetBuildingIcon(_targetBuildingSettings.Tiers[_targetBuildingData.Tier + 1].IconInCurrentTier);
                            UpdateStarBar(1, _starBar.GetCorrectStarType(_targetBuildingData.Tier + 1));
                            UpdateTargetBuildingUpgradeRewardDescription(LocalizationKey.KingdomUpgradeReady);
                        }
                    }
                    else if (_targetBuildingController.GetUpgradeResultType() == JobType.BuildingSubTierUpgrade)
                    {
                        UpdateTargetBuildingName(_targetBuildingSettings.Tiers[_targetBuildingData.Tier].BuildingNameInCurrentTierKey);
                        UpdateTargetBuildingIcon(_targetBuildingSettings.Tiers[_targetBuildingData.Tier].IconInCurrentTier);
                        UpdateStarBar(_targetBuildingData.UpgradeLevel + 1, _starBar.GetCorrectStarType(_targetBuildingData.Tier));
                        UpdateTargetBuildingUpgradeRewardDescription(LocalizationKey.KingdomUpgradeReady);
                    }
                    break;
            }

            // Runs after every status branch; the description key belongs to the building type as
            // a whole, not to a tier.
            UpdateTargetBuildingDescription(_targetBuildingSettings.DescriptionKey);
        }
    }
}
