/*
 * Drives the boot sequence from the first frame to the first gameplay scene. Awake makes the
 * screen black, and WaitSceneLoad fades it back in and spawns the manager loader. StartSequence
 * then waits in turn on the privacy policy, social login, the PlayFab connection, Facebook
 * activation and the server player data, and after that initializes analytics, ads, features and
 * products and runs migrations. The public MigrationsEnded shows the splash, grants the default
 * theme and avatars, and hands over to ContinueAfterSplashScreen, which picks the Kingdom or
 * Tutorial scene and leaves through LeaveScene. Update and OnAcceptPointerDown share
 * _holdForDeveloperTimestamp to switch on a developer mode.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityUtilities;

namespace SiegeCastles
{
    public class StartManager : ImmortalSingletonBase<StartManager>
    {
        /// <summary>
        /// Splash duration in seconds used when the saved PrivacyPolicyAccepted flag is not 1;
        /// MigrationsEnded picks between this and the returning-player time, which has a serialized
        /// default of 0.
        /// </summary>
        [SerializeField] protected float _firstTimeSplashScreenTime = 2.0f;
        [SerializeField] protected float _returningPlayerSplashScreenTime;
        /// <summary>
        /// Extra wait that TimeUntilTransition passes on to TimeUntilLevelLoad once the splash time
        /// has elapsed.
        /// </summary>
        [SerializeField] protected float _untilSceneLoadTime = 1.0f;

        [SerializeField] protected GameObject _privacyPolicyCanvas;
        [SerializeField] protected GameObject _splashCanvas;

        [SerializeField] private MigrationHandler _migrationHandler;
        [SerializeField] private GameObject _appsflyerObjectPrefab;

        private Animator _splashCanvasAnimator;

        /// <summary>
        /// Set only by AcceptPrivacyPolicy, so the privacy-policy tutorial event is sent in the
        /// session where the player tapped accept, not when the acceptance was already saved.
        /// </summary>
        private bool _privacyPolicyAcceptedThisSession = false;
        public Image AcceptPrivacyPolicyButton;

        /// <summary>
        /// Moment the accept button went down; Update clears it on any frame the left mouse button
        /// is up, so only an unbroken hold counts toward developer mode.
        /// </summary>
        private System.DateTime? _holdForDeveloperTimestamp;

        private bool _developerMode = false;
        public MigrationHandler MigrationHandler { get { return _migrationHandler; } }

        /// <summary>
        /// Polled by WaitForPrivacyPolicy; it starts from the saved acceptance and becomes true
        /// through AcceptPrivacyPolicy.
        /// </summary>
        private bool _termsAccepted;

        [SerializeField] private TextMeshProUGUI _loadingProgressText;
        [SerializeField] private TextMeshProUGUI _playfabIDText;

        [SerializeField] private GameObject _managerLoaderPrefab;
        private ManagerLoader _managerLoader;

        private AsyncOperation _loadSceneLoading;

        private void Awake()
        {
            // When InitializeSingleton returns false, the rest of Awake is skipped and this
            // instance starts no boot sequence.
            if (!InitializeSingleton())
            {
                return;
            }

            Input.multiTouchEnabled = false;
            
            _splashCanvasAnimator = _splashCanvas.GetComponent<Animator>();

            // A zero-length transition to alpha 1 makes the overlay opaque at once, hiding the
            // scene until WaitSceneLoad fades it out.
            GenericManager<TransitionManager>.Instance.OrderTransition(0.0f, 1.0f);

            StartCoroutine(WaitSceneLoad());
        }

        private IEnumerator WaitSceneLoad()
        {
            // Waits one frame before fading in, so the black overlay ordered in Awake is shown for
            // at least one frame.
            yield return null;

            GenericManager<TransitionManager>.Instance.OrderTransition(0.5f, 0.0f);

            // Lets the 0.5 second fade finish, then keeps the screen clear for another second
            // before the managers load.
            yield return new WaitForSeconds(1.5f);

            GameObject managerLoaderObject = Instantiate(_managerLoaderPrefab);

            _managerLoader = managerLoaderObject.GetComponent<ManagerLoader>();

            // With InstantLoad set, StartSequence begins at once; otherwise it begins in the
            // loader's completion callback, and each progress report updates the percentage text
            // in the meantime.
            if (!_managerLoader.InstantLoad)
            {
                _managerLoader.LoadAdditionalManagers((int progress) => { UpdateLoadingProgress(progress); }, () => { StartCoroutine(StartSequence()); });
            }
            else
            {
                StartCoroutine(StartSequence());
            }
        }

        private IEnumerator StartSequence()
        {
            // Started but not awaited: the percentage text is cleared half a second later while
            // the sequence below carries on.
            StartCoroutine(HideLoadingProgress());

            GenericManager<SaveLoadManager>.Instance.LoadData();

            // Read right after LoadData, because the saved acceptance decides whether the policy
            // canvas is shown.
            bool hasAcceptedPrivacyPolicy = GenericManager<SaveLoadManager>.Instance.IsPrivacyPolicyAccepted();

            // Timeout in seconds passed to FacebookManager.ActivateAsync below.
            float timeOut = 1.0f;

            // Every later step, including the analytics setup, waits until the policy is accepted.
            yield return StartCoroutine(WaitForPrivacyPolicy(hasAcceptedPrivacyPolicy));

            yield return StartCoroutine(WaitForSocialInitialization());

            // The always-online popup is pinned open while the server steps run and is
            // force-closed after products initialize.
            GenericManager<PopupManager>.Instance.AlwaysOnlinePopup.ToggleAutoActive(false);
            GenericManager<PopupManager>.Instance.AlwaysOnlinePopup.ForceShowPopup();

            yield return StartCoroutine(WaitForServerConnection());

            yield return StartCoroutine(GenericManager<FacebookManager>.Instance.ActivateAsync(timeOut));

            yield return StartCoroutine(WaitForServerPlayerData());

            // Runs after the player data step whether or not it succeeded, because
            // WaitForServerPlayerData gives up after three tries.
            GenericManager<SaveLoadManager>.Instance.SyncWithCloud();

            EnableAnalytics();
            GenericManager<AdManager>.Instance.Initialize();
            GenericManager<FeatureManager>.Instance.Initialize();
            GenericManager<ProductManager>.Instance.Initialize();

            if (_privacyPolicyAcceptedThisSession)
            {
                GenericManager<AnalyticsManager>.Instance.SendTutorialProgressionEvent(GameAnalyticsProgression.FTEPrivacyPolicyAccepted);
            }

            GenericManager<PopupManager>.Instance.AlwaysOnlinePopup.ForceClosePopup();

            // Migrations start before the wait for the server time stamp; the boot continues in
            // the public MigrationsEnded method, not in this coroutine.
            ProceedToMigrations();

            // GetIfFirstTimeFromServer turns true as soon as TimeManager has sent its first
            // request, so this waits for the request to go out, not for a reply.
            yield return StartCoroutine(WaitForFirstTimeStampFromPalyFabServer());
        }

        /// <summary>
        /// Polls once a second in three stages: a server connection, then PlayFabManager
        /// initialization, then tags, inventory and catalog all retrieved. None of the loops has a
        /// timeout, so the boot stays here until each condition holds.
        /// </summary>
        private IEnumerator WaitForServerConnection()
        {
            GenericManager<PlayFabManager>.Instance.Initialize();

            while (!PlayFabManager.HasServerConnection)
            {
                yield return new WaitForSeconds(1.0f);
            }

            // The PlayFab id is shown as soon as a connection exists, before initialization
            // finishes.
            _playfabIDText.text = GenericManager<PlayFabManager>.Instance.PlayFabId;

            while (!GenericManager<PlayFabManager>.Instance.IsInitialized)
            {
                yield return new WaitForSeconds(1.0f);
            }

            while (!PlayFabManager.TagsRetrieved || !PlayFabManager.InventoryRetrieved || !PlayFabManager.CatalogRetrieved)
            {
                yield return new WaitForSeconds(1.0f);
            }
        }

        /// <summary>
        /// Makes up to three attempts. A success sets retryCount to 0, which ends the loop; a
        /// failure or two seconds without a reply lowers the count and waits one second. Trace:
        /// fail, fail, success makes three attempts; three failures take the count 3 to 2 to 1 to 0
        /// and leave ServerPlayerData unset here.
        /// </summary>
        private IEnumerator WaitForServerPlayerData()
        {
            int retryCount = 3;

            while (retryCount > 0)
            {
                yield return StartCoroutine(WaitForServerPlayerDataCallback((bool success, ServerPlayerData player) =>
                {
                    if (success)
                    {
                        retryCount = 0;
                        GenericManager<PlayerManager>.Instance.ServerPlayerData = player;
                    }
                    else
                    {
                        Debug.Log("Getting serverplayerdata failed");
                    }
                }));

                if (retryCount == 0)
                {
                    break;
                }

                retryCount--;
                yield return new WaitForSeconds(1.0f);
            }
        }

        /// <summary>
        /// Returns after the reply or after two seconds of TimeManager time, whichever comes first.
        /// The callback stays attached, so a reply that arrives after the timeout still runs it and
        /// can still set ServerPlayerData.
        /// </summary>
        private IEnumerator WaitForServerPlayerDataCallback(System.Action<bool, ServerPlayerData> callback)
        {
            bool finished = false;

            System.DateTime startTime = TimeManager.GetCurrentTime();

            GenericManager<MatchmakingManager>.Instance.FetchPlayerData((bool success, ServerPlayerData player) =>
            {
                finished = true;
                callback(success, player);
            });

            // TimeManager's clock moves in steps of one to three seconds, and only after a server
            // time stamp has arrived, so this limit is coarse and ends the loop only once that
            // stamp exists.
            while ((TimeManager.GetCurrentTime() - startTime).TotalSeconds < 2.0)
            {
                if (finished)
                {
                    break;
                }

                yield return null;
            }
        }

        /// <summary>
        /// Starts SocialManager, then polls it once a second with no timeout.
        /// </summary>
        private IEnumerator WaitForSocialInitialization()
        {
            GenericManager<SocialManager>.Instance.Initialize();

            while (!GenericManager<SocialManager>.Instance.HasBeenInitialized)
            {
                yield return new WaitForSeconds(1.0f);
            }
        }

        private IEnumerator WaitForFirstTimeStampFromPalyFabServer()
        {
            while (!GenericManager<TimeManager>.Instance.GetIfFirstTimeFromServer())
            {
                yield return new WaitForSeconds(1.0f);
            }
        }

        /// <summary>
        /// Shows the policy canvas only when no saved acceptance exists, then polls every quarter
        /// second until AcceptPrivacyPolicy sets _termsAccepted.
        /// </summary>
        private IEnumerator WaitForPrivacyPolicy(bool hasAcceptedPrivacyPolicy)
        {
            _termsAccepted = hasAcceptedPrivacyPolicy;

            if (!_termsAccepted)
            {
                Debug.Log("Showing privacy policy");

                ShowPrivacyPolicy();
            }
            else
            {
                Debug.Log("Already accepted privacy policy");
            }

            while (!_termsAccepted)
            {
                yield return new WaitForSeconds(0.25f);
            }
        }

        private void UpdateLoadingProgress(int value)
        {
            // For example, a progress of 45 shows "45%".
            _loadingProgressText.text = $"{value}%";
        }

        private void ProceedToMigrations()
        {
            _migrationHandler.RunMigrations();
        }

        private IEnumerator HideLoadingProgress()
        {
            yield return new WaitForSeconds(0.5f);
            _loadingProgressText.text = string.Empty;
        }

        /// <summary>
        /// Shows the splash, keeps the screen from sleeping, makes sure the Grass theme and the
        /// King and Queen avatars are owned, and reapplies the saved island theme. It then goes
        /// straight on to ContinueAfterSplashScreen, so the TimeUntilTransition wait started here
        /// does not hold back the scene change.
        /// </summary>
        public void MigrationsEnded()
        {
            _splashCanvas.SetActive(true);
            GenericManager<PopupManager>.Instance.AlwaysOnlinePopup.ToggleAutoActive(false);

            // A saved PrivacyPolicyAccepted of 1 picks the returning-player time; any other value
            // picks the first-time time, 2 seconds by default.
            float waitTime = (GenericManager<PlayerManager>.Instance.PlayerData.PrivacyPolicyAccepted == 1) ? _returningPlayerSplashScreenTime : _firstTimeSplashScreenTime;

            Debug.Log("Migrations ended");

            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            // Fades the overlay out over half a second so the splash becomes visible.
            GenericManager<TransitionManager>.Instance.OrderTransition(0.5f, 0.0f);

            GenericManager<PlayerManager>.Instance.UniqueAddTheme(IslandTheme.Grass);
            GenericManager<PlayerManager>.Instance.ApplyIslandTheme(GenericManager<SaveLoadManager>.Instance.CurrentPlayerData.CurrentIslandTheme);
            GenericManager<PlayerManager>.Instance.UniqueAddAvatar(AvatarType.King);
            GenericManager<PlayerManager>.Instance.UniqueAddAvatar(AvatarType.Queen);

            StartCoroutine(TimeUntilTransition(waitTime));

            ContinueAfterSplashScreen();
        }

        private void Update()
        {
            // Developer check: user can hold down mouse left button for 15 seconds after accepting privacy policies
            if (!_developerMode)
            {
                // The hold is measured on TimeManager's clock, so it grows in that clock's one- to
                // three-second steps.
                bool hasBeenPressedFor15Seconds = (_holdForDeveloperTimestamp != null && (TimeManager.GetCurrentTime() - _holdForDeveloperTimestamp.Value).TotalSeconds > 15);
                bool developerKeyPressed = Utility.GetDebugKeyDown("d");

                // Once developer mode is on, this block is skipped for the rest of the session;
                // within this class its only visible effect is the yellow tint on the button.
                if (developerKeyPressed || hasBeenPressedFor15Seconds)
                {
                    AcceptPrivacyPolicyButton.color = Color.yellow;
                    _developerMode = true;
                }
            }

            // Releasing the button at any moment discards the hold.
            if (!Input.GetMouseButton(0))
            {
                _holdForDeveloperTimestamp = null;
            }
        }

        /// <summary>
        /// Waits the splash time and then starts TimeUntilLevelLoad, which itself only waits; no
        /// scene action follows either coroutine.
        /// </summary>
        protected IEnumerator TimeUntilTransition(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);

            StartCoroutine(TimeUntilLevelLoad(_untilSceneLoadTime));
        }
        protected IEnumerator TimeUntilLevelLoad(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
        }

        protected void ShowPrivacyPolicy()
        {
            _privacyPolicyCanvas.SetActive(true);
        }

        /// <summary>
        /// Ends the WaitForPrivacyPolicy poll at its next check and marks the acceptance as new
        /// this session for the analytics event.
        /// </summary>
        public void AcceptPrivacyPolicy()
        {
            Debug.Log("Accepted privacy policy");

            _termsAccepted = true;
            _privacyPolicyAcceptedThisSession = true;
            _privacyPolicyCanvas.SetActive(false);
        }

        /// <summary>
        /// Starts the developer-mode hold; Update measures the elapsed time from this moment.
        /// </summary>
        public void OnAcceptPointerDown()
        {
            _holdForDeveloperTimestamp = TimeManager.GetCurrentTime();
        }

        /// <summary>
        /// Called from StartSequence only after the privacy policy wait; the serialized prefab is
        /// spawned as a child of this object.
        /// </summary>
        private void EnableAnalytics()
        {
            Debug.Log("Enabling analytics");
            UnityEngine.Analytics.Analytics.ResumeInitialization();
            GameAnalyticsSDK.GameAnalytics.Initialize();
            Instantiate(_appsflyerObjectPrefab, transform);
        }

        /// <summary>
        /// Virtual, so a subclass can replace the routing. An ActivateFirstTutorial value of 0
        /// loads the castle and goes to Kingdom; any other value names the player and goes to
        /// Tutorial.
        /// </summary>
        protected virtual void ContinueAfterSplashScreen()
        {
            if (GenericManager<PlayerManager>.Instance.ServerPlayerData != null)
            {
                Debug.Log($"Player {GenericManager<PlayerManager>.Instance.ServerPlayerData.PlayerId}");
            }

            if (GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial == 0)
            {
                GenericManager<CastleSaveLoader>.Instance.Initialize();
                // CurrentState is assigned directly, so StateManager.PreviousState is not updated
                // the way ChangeCurrentState would update it.
                GenericManager<StateManager>.Instance.CurrentState = GameState.BeginKingdom;
                GenericManager<StateManager>.Instance.NextState = NextGameState.ToKingdom;
                StartCoroutine(LeaveScene("Kingdom"));
                return;
            }

            GenericManager<PopupManager>.Instance.WhatsNewPopup.Clear();

            // A generated random name is the fallback; when server player data exists it is
            // replaced by "Player " plus the id, so id 42 gives "Player 42".
            string playerName = GenericManager<StateManager>.Instance.ConfigurationPreset.PlayFabConfiguration.NameGenerator.GetRandomName();

            if (GenericManager<PlayerManager>.Instance.ServerPlayerData != null)
            {
                playerName = $"Player {GenericManager<PlayerManager>.Instance.ServerPlayerData.PlayerId}";
            }

            GenericManager<PlayFabManager>.Instance.SetPlayerName(playerName);
            GenericManager<PlayerManager>.Instance.PlayerData.PlayerName = playerName;

            Debug.Log("Player name set to: " + playerName);
            GenericManager<StateManager>.Instance.CurrentState = GameState.BeginTutorial;
            GenericManager<StateManager>.Instance.NextState = NextGameState.ToTutorial;
            StartCoroutine(LeaveScene("Tutorial"));
        }

        private IEnumerator LeaveScene(string sceneName)
        {
            // Timing: 1 second for the zoom, a 0.4 second fade to black, then 0.5 seconds more so
            // the screen is fully dark before the scene loads.
            _splashCanvasAnimator.SetTrigger("Zoom");
            yield return new WaitForSeconds(1.0f);

            GenericManager<TransitionManager>.Instance.OrderTransition(0.4f, 1.0f);

            yield return new WaitForSeconds(0.5f);

            GenericManager<StateManager>.Instance.SCLoadScene(sceneName);

            // SceneManager.LoadScene completes on the next frame, so these tutorial calls run
            // before the new scene is active.
            if (sceneName == "Tutorial")
            {
                GenericManager<TutorialManager>.Instance.ActivateFirstTimeExperience();
                _migrationHandler.ResetGame("Tutorial");
            }
        }
    }
}
