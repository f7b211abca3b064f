/*
 * Gives other code access to popups wired in the Inspector, reports whether any interactive popup
 * is open, decides when to show the review request popup and runs the AFK match reward flow. That
 * flow needs a successful PlayFab login, the Kingdom state and a finished first tutorial. Update
 * then asks MatchmakingManager for AFK rewards at most once per instance, only if 60 minutes have
 * passed since the stored fetch time. It shows the reward popup once a rewarded ad is available.
 * The login handler and Update share flags and a timer that limit the wait for login to 2.5
 * seconds of Kingdom time.
 */
namespace SiegeCastles
{
    using Assets.Scripts.SyraRix.SiegeCastlesUc.AnaltyicsModels;
    using Facebook.Unity;
    using Implementation.Central.UnityUtilities;
    using PlayFab;
    using PlayFab.ClientModels;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityUtilities;

	public class PopupManager : ImmortalSingletonBase<PopupManager>
    {
        #region Serialized Fields
        [SerializeField] private Canvas _popupCanvas;

        [SerializeField] private Camera _popupCamera;
        #endregion Serialized Fields

        public Camera PopupCamera
        {
            get { return _popupCamera; }
        }

        public Vector3 CanvasScale
        {
            // Local scale of the canvas transform.
            get { return _popupCanvas.transform.localScale; }
        }


        #region Fields
        /// <summary>
        /// Allows the AFK reward check to run once; it is cleared after the check runs or whenever
        /// the first-tutorial flag is 1, and it is never set again.
        /// </summary>
        bool _checkAFKRewards = true;
        /// <summary>
        /// Set by a successful PlayFab login; Update does not run the AFK check before that.
        /// </summary>
        bool _loggedInAFKRewards;

        /// <summary>
        /// Searched by EventID in GetEventPopup.
        /// </summary>
        [SerializeField] private EventPopup[] _eventPopups;
        /// <summary>
        /// PopupsOpen checks each GameObject's own active flag.
        /// </summary>
        [SerializeField] private List<GameObject> _interactablePopups;
        [SerializeField] private LevelUpPopup _levelUpPopup;
        [SerializeField] private ErrorMessagePopup _errorMessagePopup;
        [SerializeField] private AlwaysOnlinePopup _alwaysOnlinePopup;
        [SerializeField] private ScreenBlockingLoadingPopup _screenBlockingLoadingPopup;
        [SerializeField] private BundleOfferPopup bundleOfferPopup;
        [SerializeField] private WhatsNewPopup _whatsNewPopup;
        [SerializeField] private AFKMatchRewardPopup _afkMatchRewardPopup;
        [SerializeField] private PaymentConfirmationPopup paymentConfirmationPopup;
        [SerializeField] private OnRewindAdWatched onRewindAdWatchedPopup;
        [SerializeField] private SocialLoginOptionPopup _socialLoginOptionPopup;
        [SerializeField] private RedeemCodePopup _redeemCodePopup;
        [SerializeField] private GenericRewardsPopup _genericRewardsPopup;
        [SerializeField] private ReviewRequestPopup _reviewRequestPopup;
        [SerializeField] private ExitConfirmationPopup _exitConfirmationPopup;
        [SerializeField] private UnclaimedRewardsPopup _unclaimedRewardsPopup;
        [SerializeField] private ChallengePopup _challengePopup;
        public ResourceAnimator ResourceAnimator;
        public LoadingSpinnerController LoadingSpinnerController;

        /// <summary>
        /// Seconds spent in the Kingdom state waiting for login, capped at the threshold; it is
        /// never reset, so the 2.5-second window covers the whole lifetime of the instance.
        /// </summary>
        float _afkRewardPopupTimer;
        float _afkRewardPopupTimerThreshold = 2.5f;

        /// <summary>
        /// Set by a successful AFK fetch and cleared when the popup is shown, together with
        /// _afkRewardWins.
        /// </summary>
        bool _shouldShowAfkReward;

        int _afkRewardWins;
        #endregion Fields

        #region Properties
        public bool PopupsOpen
        {
            get
            {
                // The static EventPopup flag is checked before the list.
                if (EventPopup.Active)
                {
                    return true;
                }

                foreach (GameObject voltagePopup in _interactablePopups)
                {
                    // activeSelf ignores parents, so a popup under an inactive parent still counts
                    // as open.
                    if (voltagePopup.activeSelf)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public LevelUpPopup LevelUpPopup
        {
            get
            {
                return _levelUpPopup;
            }
        }

        public ErrorMessagePopup ErrorMessagePopup
        {
            get
            {
                return _errorMessagePopup;
            }
        }

        public AlwaysOnlinePopup AlwaysOnlinePopup
        {
            get
            {
                return _alwaysOnlinePopup;
            }
        }

        public ScreenBlockingLoadingPopup ScreenBlockingLoadingPopup
        {
            get
            {
                return _screenBlockingLoadingPopup;
            }
        }

        public BundleOfferPopup BundleOfferPopup
        {
            get
            {
                return bundleOfferPopup;
            }
        }

        public WhatsNewPopup WhatsNewPopup
        {
            get
            {
                return _whatsNewPopup;
            }
        }

        public AFKMatchRewardPopup AFKMatchRewardPopup
        {
            get
            {
                return _afkMatchRewardPopup;
            }
        }

        public PaymentConfirmationPopup PaymentConfirmationPopup
        {
            get
            {
                return paymentConfirmationPopup;
            }
        }

        public OnRewindAdWatched OnRewindAdWatchedPopup
        {
            get 
            { 
                return onRewindAdWatchedPopup; 
            }
        }

        public SocialLoginOptionPopup SocialLoginOptionPopup
        {
            get
            {
                return _socialLoginOptionPopup;
            }
        }

        public RedeemCodePopup RedeemCodePopup
        {
            get
            {
                return _redeemCodePopup;
            }
        }

        public GenericRewardsPopup GenericRewardsPopup
        {
            get
            {
                return _genericRewardsPopup;
            }
        }

        public ReviewRequestPopup ReviewRequestPopup
        {
            get
            {
                return _reviewRequestPopup;
            }
        }

        public ExitConfirmationPopup ExitConfirmationPopup
        {
            get
            {
                return _exitConfirmationPopup;
            }
        }

        public UnclaimedRewardsPopup UnclaimedRewardsPopup
        {
            get
            {
                return _unclaimedRewardsPopup;
            }
        }

        public ChallengePopup ChallengePopup
        {
            get
            {
                return _challengePopup;
            }
        }
        #endregion Properties

        public EventPopup GetEventPopup(string eventID)
        {
            // Linear search returning the first exact EventID match, or null when there is none.
            foreach (EventPopup eventPopup in _eventPopups)
            {
                if (eventPopup.EventID == eventID)
                {
                    return eventPopup;
                }
            }

            return null;
        }

        public bool TryShowReviewRequestPopup()
        {
            // Never shown while the first tutorial is active.
            if (PlayerManager.Instance.PlayerData.ActivateFirstTutorial == 1)
            {
                return false;
            }

            var reviewRequest = FeatureManager.Instance.GetReviewRequestFeature();
            var currentTime = TimeManager.GetCurrentTime();

            // All four gates must pass: the feature is not default, the player battled this
            // session, the win streak has reached the minimum and the interval since the last
            // showing has elapsed; with IntervalToShow of 3 days and a last showing 2 days ago,
            // this returns false.
            if (reviewRequest.IsDefault() || 
                !SaveLoadManager.Instance.CurrentBehaviourData.HasBattledInThisSession || 
                SaveLoadManager.Instance.CurrentPlayerData.WinStreak < reviewRequest.MinimumCurrentWinStreakToShow ||
                SaveLoadManager.Instance.CurrentBehaviourData.LastRatingPopupShown.Add(reviewRequest.IntervalToShow) > currentTime)
            {
                return false;
            }

            // After the gates, any one of these is enough: the time since first login is past the
            // duration, or the match count or level has reached its minimum.
            if (SaveLoadManager.Instance.CurrentBehaviourData.FirstLoginTimestamp.Add(reviewRequest.DurationFromFirstLoginToShow) < currentTime ||
                SaveLoadManager.Instance.CurrentPlayerData.MatchesPlayed >= reviewRequest.MinimumMatchCountToShow ||
                SaveLoadManager.Instance.CurrentPlayerData.PlayerLevel >= reviewRequest.MinimumLevelToShow)
            {
                ReviewRequestPopup.ShowPopup();
                // Storing the time restarts the interval checked above.
                SaveLoadManager.Instance.CurrentBehaviourData.LastRatingPopupShown = currentTime;
                return true;
            }

            return false;
        }

        private void Awake()
        {
            InitializeSingleton(this);
        }

        void OnEnable()
        {
            PlayFabManager.OnLogin += OnPlayFabLogin;
        }

        void OnDisable()
        {
            PlayFabManager.OnLogin -= OnPlayFabLogin;
        }

        void OnPlayFabLogin(PlayFabResponse<LoginResult> result)
        {
            if (result.Success)
            {
                _loggedInAFKRewards = true;

                // A stored fetch time later than now is pulled back to now, so the 60-minute wait
                // in Update counts from login; a timestamp 3 hours ahead allows a fetch 60 minutes
                // after login.
                if (PlayerManager.Instance.PlayerData.LastTimeFetchedAFKRewardsTimestamp > TimeManager.GetCurrentTime())
                {
                    PlayerManager.Instance.PlayerData.LastTimeFetchedAFKRewardsTimestamp =
                        TimeManager.GetCurrentTime();
                }
            }
        }

        private void Update()
        {
            // if first time playing - never show afk reward
            if (PlayerManager.Instance.PlayerData.ActivateFirstTutorial == 1)
            {
                // Clearing the flag blocks the AFK check for the rest of this instance, even after
                // the tutorial ends.
                _checkAFKRewards = false;
                return;
            }

            // A pending reward waits across frames until a rewarded ad is available in the Kingdom
            // state; it is then shown once and cleared.
            if (_shouldShowAfkReward && AdManager.Instance.RewardedAvailable &&
                StateManager.Instance.CurrentState == GameState.Kingdom)
            {
                _afkMatchRewardPopup.LoadPopup(_afkRewardWins);
                _shouldShowAfkReward = false;
                _afkRewardWins = 0;
            }

            var shouldCheckAfkReward =
                StateManager.Instance.CurrentState == GameState.Kingdom
                && _checkAFKRewards
                && PlayerManager.Instance.PlayerData.ActivateFirstTutorial == 0;

            // The timer grows only in the Kingdom state while checking is still allowed and login
            // has not happened, and it stops at the threshold.
            if (shouldCheckAfkReward && !_loggedInAFKRewards && _afkRewardPopupTimer < _afkRewardPopupTimerThreshold)
            {
                _afkRewardPopupTimer += Time.deltaTime;                
            }

            // Example: a login 1.0 second into Kingdom time lets the check run, while a login
            // after 2.5 seconds finds the window closed and the check never runs; a login before
            // entering Kingdom leaves the timer at 0, so the check runs on the first Kingdom
            // frame.
            var shouldWaitForServerSync = _afkRewardPopupTimer < _afkRewardPopupTimerThreshold;
            if (shouldCheckAfkReward && _loggedInAFKRewards && shouldWaitForServerSync)
            {
                // Cleared before the request so it is not sent again on later frames; a failed
                // fetch is not retried.
                _checkAFKRewards = false;
                // Requests only when more than 60 minutes have passed since
                // LastTimeFetchedAFKRewardsTimestamp, which this class changes only in the login
                // clamp.
                if (PlayerManager.Instance.PlayerData.LastTimeFetchedAFKRewardsTimestamp.AddMinutes(60) < TimeManager.GetCurrentTime())
                {
                    MatchmakingManager.Instance.FetchAFKRewards((success, reward) =>
                    {
                        // A failed fetch leaves no reward pending.
                        if (success)
                        {
                            Debug.Log("AFK rewards for " + reward.Wins + " wins");
                            _shouldShowAfkReward = true;
                            _afkRewardWins = reward.Wins;
                        }
                    });
                }
            }
        }
    }
}
