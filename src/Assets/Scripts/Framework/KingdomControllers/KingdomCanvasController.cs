/*
 * Controls the kingdom HUD and is reached through a static Instance set in Awake. OnEnable shows
 * or hides the leaderboard and gauntlet buttons from PlayerManager and subscribes to deep links,
 * which OnDisable undoes. Every frame Update refreshes the notification icons, plays the master
 * group's Hide or Show trigger when panels open or close, and toggles the quest summary. The
 * button handlers open popups or hand off to KingdomStateManager. Opening the workshop also
 * registers it as a popup panel and listens for its static Disabled event, so the castle can
 * recheck its room surroundings when it closes.
 */
using UnityEngine;
using UnityUtilities;
using SiegeCastles;
using UnityEngine.UI;

namespace SiegeCastles
{
    public class KingdomCanvasController : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake with no guard, so the last instance to wake replaces any earlier one.
        /// </summary>
        public static KingdomCanvasController Instance;

        public KingdomBuildingsListController KingdomBuildingsListController;
        public KingdomTaskListController KingdomTaskListController;
        public GameObject ChestButtonNotificationIcon;
        public GameObject StoreButtonNotificationIcon;
        public GameObject SocialButtonNotificationIcon;
        public GameObject DiscordButtonNotificationIcon;
        public GameObject HalloweenGauntletButton;
        public GameObject HalloweenGauntletNotificationIcon;

        [SerializeField] Animator _masterGroupAnimator;
        [Header("Resource Animator maps")]
        [SerializeField] ResourceAnimator.ResourceAnimatorMap[] _resourceAnimatorMaps;
        [SerializeField] GameObject GauntletUIButton;
        [SerializeField] GameObject LeaderboardUIButton;
        [SerializeField] GauntletPopupController _gauntletPopupController;
        [SerializeField] QuestDetailPanel _questDetailPopup;
        [SerializeField] QuestSummaryPanel _questSummaryPanel;
        [SerializeField] GameObject _workshopButton;
        [SerializeField] Workshop _workshop;

        /// <summary>
        /// Remembers the last reported UI state so the animator triggers fire only on a change, not
        /// every frame.
        /// </summary>
        private bool _isPanelOrPanelsOpened;

        private void Awake()
        {
            Instance = this;
        }

        private void OnEnable()
        {
            bool shouldShowLeaderboard = GenericManager<PlayerManager>.Instance.ShouldShowLeaderboard();
            LeaderboardUIButton.SetActive(shouldShowLeaderboard);
            bool shouldShowGauntletMode = GenericManager<PlayerManager>.Instance.ShouldShowGauntletMode();
            GauntletUIButton.SetActive(shouldShowGauntletMode);
            bool canStartGauntletChallenge = GenericManager<PlayerManager>.Instance.CanStartGauntletChallenge();
            HalloweenGauntletNotificationIcon.SetActive(canStartGauntletChallenge);

            GenericManager<DeepLinkManager>.Instance.DeepLinkActivated += DeepLinkLActivated;
        }

        private void OnDisable()
        {
            // Resetting here means that if a panel is still open after re-enabling, Update fires
            // Hide again to match.
            _isPanelOrPanelsOpened = false;
            GenericManager<DeepLinkManager>.Instance.DeepLinkActivated -= DeepLinkLActivated;
        }

        void Update()
        {
            int chestPoints;
            GenericManager<ResourceManager>.Instance.GetResource(ResourceType.ChestPoints, out chestPoints);
            // The chest icon shows at 100 or more chest points.
            ChestButtonNotificationIcon.SetActive(chestPoints >= 100);

            StoreButtonNotificationIcon.SetActive(GenericManager<ProductManager>.Instance.HasUnseenSoftCurrencyOffer());

            if(SocialButtonNotificationIcon != null)
                SocialButtonNotificationIcon.SetActive(!GenericManager<SaveLoadManager>.Instance.CurrentBehaviourData.DiscordNotificationShown);

            DiscordButtonNotificationIcon.SetActive(!GenericManager<SaveLoadManager>.Instance.CurrentBehaviourData.DiscordNotificationShown);

            // This is edge detection: Hide fires once when panels open and Show fires once when
            // they close.
            if (UIMasterController.Instance.GetUIState() == UIState.PanelOrPanelsOpened && !_isPanelOrPanelsOpened)
            {
                _masterGroupAnimator.SetTrigger("Hide");
                _isPanelOrPanelsOpened = true;
            }
            else if (UIMasterController.Instance.GetUIState() != UIState.PanelOrPanelsOpened && _isPanelOrPanelsOpened)
            {
                _masterGroupAnimator.SetTrigger("Show");
                _isPanelOrPanelsOpened = false;
            }

            // The quest summary is hidden while ActivateFirstTutorial is 1 and shown for any other
            // value.
            bool showQuestSummary = GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial == 1;
            _questSummaryPanel.gameObject.SetActive(!showQuestSummary);
        }

        public void DeepLinkLActivated()
        {
            // While gauntlet mode is hidden the deep link is ignored and not reset, so its id
            // stays in DeepLinkManager.
            if (!GenericManager<PlayerManager>.Instance.ShouldShowGauntletMode())
            {
                return;
            }
            // Only the gauntlet id is handled. It is reset before the popup opens so the same link
            // is not acted on twice.
            if (GenericManager<DeepLinkManager>.Instance.DeepLinkID == "gauntlet")
            {
                Debug.Log("Open gauntlet from deep link!");
                GenericManager<DeepLinkManager>.Instance.Reset();
                GauntletButtonPressed();
            }
        }

        public void DiscordButtonPressed()
        {
            GenericManager<SaveLoadManager>.Instance.CurrentBehaviourData.DiscordNotificationShown = true;
        }

        public ResourceAnimator.ResourceAnimatorMap GetAnimatorMap(ResourceType resourceType)
        {
            // Returns the first map whose resourceType matches, or the default value when none
            // does.
            return System.Array.Find(_resourceAnimatorMaps, x => x.resourceType.Equals(resourceType));
        }

        public void CloseListPanels()
        {
            KingdomTaskListController.gameObject.SetActive(false);
            KingdomBuildingsListController.gameObject.SetActive(false);
        }

        public void GauntletButtonPressed()
        {
            _gauntletPopupController.OpenPopup();
        }

        public void OpenQuestDetailPanel(QuestIdentifier quest)
        {
            _questDetailPopup.OpenPopup(quest);
        }

        public void ShowWorkshopButton(bool value)
        {
            // A missing button is ignored. SetActive is only called when the requested visibility
            // differs from the current one.
            if (_workshopButton == null) 
            {
                return;
            }

            if (_workshopButton.activeSelf != value)
            {
                _workshopButton.SetActive(value);
            }
        }

        public void WorkshopButtonPressed()
        {
            // The handler removes itself when it runs, so the castle check happens once per
            // closing after this subscription.
            Workshop.Disabled += WorkshopDisabled;

            // The workshop is added to the popup panel list only once, however often the button is
            // pressed.
            if (!UIMasterController.Instance.PopupPanels.Contains(_workshop.gameObject))
            {
                UIMasterController.Instance.PopupPanels.Add(_workshop.gameObject);
            }

            _workshop.gameObject.SetActive(true);
        }

        private void WorkshopDisabled()
        {
            Workshop.Disabled -= WorkshopDisabled;
            KingdomStateManager.Instance.Castle.CheckRoomSurroundings();
        }

        public void CastleButtonPressed()
        {
            KingdomStateManager.Instance.GoToBuilding();
        }

        public void BattleButtonPressed()
        {
            KingdomStateManager.Instance.GoToAutoBattle();
        }
    }
}
