using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SiegeCastles
{
    /// <summary>
    /// Abstract Class with shared settings to determine the base settings of the Slots UI
    /// </summary>
    public abstract class SlotCardControllerBase : MonoBehaviour
    {
        [SerializeField] protected TextMeshProUGUI _cardName;
        
        [SerializeField] protected TextMeshProUGUI _description;
        
        [SerializeField] protected Image _cardIcon;
        
        [SerializeField] protected StarBarController _starBar;
        
        [SerializeField] protected Transform _stateBase;
        
        [SerializeField] protected Image _stateIcon;
        
        /// <summary>
        /// IsRestricted on this class reports whether this icon is enabled. TaskSlotCardController
        /// hides IsRestricted with new, so a call through a base-typed reference reads this icon,
        /// while a derived-typed call checks the job directly.
        /// </summary>
        [SerializeField] protected Image _restrictedIcon;
        
        [SerializeField] protected Animator _stateAnimator;
        
        [SerializeField] protected TimeDisplayController _timeDisplay;
        
        [SerializeField] protected Image _greenFill;
        

        public RectTransform CardTop;
        public RectTransform CardBottom;
        public HardCurrencyTimeSkip HardCurrencyTimeSkip;

        /// <summary>
        /// Assigned by subclasses such as TaskSlotCardController in Initialize.
        /// GetBuildingController returns null until then.
        /// </summary>
        protected BuildingController _buildingController;

        protected PanelControllerBase _panelController;
        
        /// <summary>
        /// Updates the time remaining depending of the job duration
        /// </summary>
        public abstract void UpdateRemainingUpgradeTime();
        
        /// <summary>
        /// Update the restricted icon state depending the if the Building is occupied by one Worker
        /// </summary>
        public abstract void UpdateRestrictedIconState();
        
        /// <summary>
        /// Updates all the content of the card
        /// </summary>
        public abstract void UpdateCard();
        
        /// <summary>
        /// On click event handler
        /// </summary>
        public abstract void OnClick();

        public BuildingController GetBuildingController()
        {
            return _buildingController;
        }

        /// <summary>
        /// If the card cannot interact by player click this property is true
        /// </summary>
        public bool IsRestricted => _restrictedIcon.enabled;
    }
}
