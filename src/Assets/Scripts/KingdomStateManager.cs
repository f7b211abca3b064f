/*
 * Drives the kingdom screen as one stage of the global state machine held by StateManager. Each
 * frame, Update reads the current GameState and calls BeginState on BeginKingdom, RunState on
 * Kingdom and ExitState on ExitKingdom. Most GoTo methods order a fade and set a NextGameState.
 * RunState sees that pending state and moves to ExitKingdom, where ExitState waits for the
 * transition to end before switching state, loading a scene where needed, and saving kingdom data.
 * Entering the kingdom rebuilds the theme, buildings, camera and popups, and the instance
 * publishes itself through the static Instance field.
 */
using System.Collections;
using UnityUtilities;
using TMPro;
using UnityEngine;

namespace SiegeCastles
{
    public class KingdomStateManager : MonoBehaviour, IStateManager
    {
        /// <summary>
        /// Assigned in Awake. KingdomController.IsBuilded reaches the kingdom through this field.
        /// </summary>
        public static KingdomStateManager Instance;
        
        [SerializeField] private GameState _state;
        [SerializeField] private GameObject _creditsManager;
        
        public Castle Castle;
        
        [SerializeField] private KingdomCanvasController _kingdomCanvas;
        [SerializeField] private Animator anim;
        [SerializeField] private TextMeshProUGUI _winStreakText;
        [SerializeField] protected TextMeshProUGUI _GamePointsText;
        [SerializeField] private OptionsPanelController _optionsPanel;
        [SerializeField] private GameObject _resourcesCanvas;
        [SerializeField] private Workshop _workshop;
        [SerializeField] private LeaderboardPanelController _leaderboard;
        
        public KingdomController KingdomController;
        
        /// <summary>
        /// True while AutobattleFetchOpponents runs, so further GoToAutoBattle calls return early.
        /// </summary>
        private bool _waitMatchmaking;
    

        private void Awake()
        {
            Instance = this;

            LoadCastle();

            // Opponents are requested as soon as this loads. GoToAutoBattle later waits on
            // FetchingOpponents if this request is still in progress.
            MatchmakingManager.Instance.FetchOpponents(null);
        }
        
        public void LoadCastle()
        {
            StartCoroutine(LoadCastleRoutine());
        }

        private IEnumerator LoadCastleRoutine()
        {
            // Particles and sounds stay off while the castle is rebuilt from the saved blueprint.
            // They are switched back on one frame later, after the yield.
            ParticleAndSoundTool.IsActive = false;
            
            int savedLoadout = PlayerManager.Instance.PlayerData.CurrentCastleBlueprint;
            CastleSaveLoader.Instance.LoadCastleFromPlayerManager(savedLoadout, Castle, false);
            
            yield return null;
            
            ParticleAndSoundTool.IsActive = true;
        }

        private void Update()
        {
            var spiritPoints = SaveLoadManager.Instance.CurrentPlayerResources.SpiritPoints;
            
            // Assigning inside the switch keeps the serialized _state field in step with
            // StateManager's current state.
            switch (_state = StateManager.Instance.CurrentState)
            {
                case GameState.BeginKingdom:
                    BeginState();
                    break;
                case GameState.Kingdom:
                    RunState();
                    break;
                case GameState.ExitKingdom:
                    ExitState();
                    break;
            }

            // Debug keys jump straight to the debug or gauntlet battle, using the same path as the
            // GoTo buttons.
            if (Utility.GetDebugKeyDown("d"))
            {
                GoToDebugBattle();
            }
            
            if (Utility.GetDebugKeyDown("g"))
            {
                GoToGauntletBattle();
            }
        }

        public void ShowResources(bool value)
        {
            _resourcesCanvas.SetActive(value);
        }
        
        /// <summary>
        /// Moves the state to Kingdom almost at once, so this runs a single time per entry into the
        /// kingdom.
        /// </summary>
        public void BeginState()
        {
            UpdateKingdomCamera();
            QuestManager.Instance.RefreshQuests();
            
            // Read before the state changes below. When the player comes back from the store, the
            // event popup, offer and deep link are skipped at the end.
            bool openedStore = StateManager.Instance.PreviousState == GameState.ExitStore;
            
            StateManager.Instance.ChangeCurrentState(GameState.Kingdom);
            StateManager.Instance.ChangeNextState(NextGameState.StayInCurrentState);
            
            // Passes false because PlayMusic is called further down in this method.
            KingdomController.UpdateTheme(false);
            
            Castle.ActiveAvatar = PlayerManager.Instance.PlayerData.CurrentAvatarType;
            
            TransitionManager.Instance.OrderTransition(1f, 0f);

            // With a cached opponent, the challenge popup's pending state can send the player
            // straight to a building, which skips all remaining setup, or open the leaderboard and
            // then continue.
            if (MatchmakingManager.Instance.CachedOpponent != null)
            {
                if (PopupManager.Instance.ChallengePopup.State == NextGameState.ToBuilding)
                {
                    GoToBuilding();
                    return;
                }
                
                if (PopupManager.Instance.ChallengePopup.State == NextGameState.ToLeaderboard)
                {
                    GoToLeaderboard();
                }
            }
            // During the first tutorial, the chest and return-from-battle steps wait for a server
            // connection. Otherwise the always-online popup auto-shows according to the feature
            // setting for the kingdom.
            if(PlayerManager.Instance.PlayerData.ActivateFirstTutorial == 1) {
                if(TutorialManager.Instance.TutorialState == TutorialState.TapToBeginChest || TutorialManager.Instance.TutorialState == TutorialState.ReturnToKingdomFromBattle) {
                    StartCoroutine(TutorialKingdomHardCurrencyCheck());
                } else {
                    PopupManager.Instance.AlwaysOnlinePopup.ToggleAutoActive(FeatureManager.Instance.ShouldForceOnline(AlwaysOnlineLocation.Kingdom));
                }
            } else {
                PopupManager.Instance.AlwaysOnlinePopup.ToggleAutoActive(FeatureManager.Instance.ShouldForceOnline(AlwaysOnlineLocation.Kingdom));
            }

            AudioManager.Instance.PlayMusic(MusicType.KingdomMusic, 3f);
            
            
            // Buildings are re-read and redrawn even when UpdateTheme returned early for an
            // unchanged theme, so saved tiers are applied on every entry.
            KingdomController.ReadBuildingDataFromKingdomData();
            KingdomController.UpdateKingdomView();
            
            _kingdomCanvas.gameObject.SetActive(true);
            _resourcesCanvas.SetActive(true);
            _optionsPanel.SetOptionsButtonActive(true);
            
            // Pinch zoom is reset and disabled while in the kingdom.
            TransitionManager.Instance.PinchZoom.ZoomOut = false;
            TransitionManager.Instance.PinchZoom.enabled = false;
            
            // While the first tutorial is active, setup ends after starting the server check, so
            // no review, event, offer or what's-new popups appear.
            if (PlayerManager.Instance.PlayerData.ActivateFirstTutorial == 1)
            {
                StartCoroutine(TutorialKingdomHardCurrencyCheck());
                return;
            }
            
            // A review request that is shown ends setup for this entry, so the later popups are
            // skipped.
            if (PopupManager.Instance.TryShowReviewRequestPopup())
            {
                return;
            }
            
            if(!openedStore) {
                EventManager.Instance.ShowEventPopup();
                ProductManager.Instance.TryShowOffer();
                DeepLinkManager.Instance.Invoke();
            }
            
            PopupManager.Instance.WhatsNewPopup.Show();
        }

        /// <summary>
        /// Picks a vertical camera offset from the screen aspect and orders an off-screen camera
        /// shift with it.
        /// </summary>
        private void UpdateKingdomCamera()
        {
            Camera mainCamera = TransitionManager.Instance.MainCamera;

            float maxAspect = 2f;
            float minAspect = 4f / 3f;
            // The aspect is clamped to 4:3 through 2:1 and mapped to t between 0 and 1. For 16:9
            // (about 1.778), t is about 0.667 and the offset is about 88.3, between 95 and 85, so
            // wider screens get a smaller offset.
            float currentAspect = Mathf.Clamp(mainCamera.aspect, minAspect, maxAspect);
            float t = (currentAspect - minAspect) / (maxAspect - minAspect);
            
            int minY = 95;
            int maxY = 85;
            float lerpedYOffset = Mathf.Lerp(minY, maxY, t);
            TransitionManager.Instance.OrderOffScreenCameraShift(
                new Vector3(0, -7f, TransitionManager.Instance.MainCamera.transform.position.z),
                lerpedYOffset);
        }

        /// <summary>
        /// Shows the always-online popup and polls every half second until PlayFabManager reports a
        /// server connection. It then closes the popup and fetches the virtual currency balance.
        /// The loop has no timeout.
        /// </summary>
        private IEnumerator TutorialKingdomHardCurrencyCheck() {
            PopupManager.Instance.AlwaysOnlinePopup.ForceShowPopup();
            while(!PlayFabManager.HasServerConnection) {
                yield return new WaitForSeconds(0.5f);
            }
            PopupManager.Instance.AlwaysOnlinePopup.ForceClosePopup();
            PlayFabManager.Instance.FetchVirtualCurrencyBalance(null);
        }

        /// <summary>
        /// Called every frame while in ExitKingdom. Each branch except ToChest waits until no
        /// transition is running, so the switch happens only after the fade ordered by the GoTo
        /// method has finished.
        /// </summary>
        public void ExitState()
        {
            if (StateManager.Instance.NextState == NextGameState.ToCredits && TransitionManager.Instance.InTransition == false)
            {
                _creditsManager.SetActive(true);
                
                StateManager.Instance.ChangeCurrentState(GameState.BeginCredits);
                StateManager.Instance.ChangeNextState(NextGameState.StayInCurrentState);
            } else if (StateManager.Instance.NextState == NextGameState.ToStore && TransitionManager.Instance.InTransition == false)
            {
                _kingdomCanvas.gameObject.SetActive(false);
                
                StateManager.Instance.ChangeCurrentState(GameState.BeginStore);
                StateManager.Instance.ChangeNextState(NextGameState.StayInCurrentState);
            } else if (StateManager.Instance.NextState == NextGameState.ToBuilding && TransitionManager.Instance.InTransition == false)
            {
                _kingdomCanvas.gameObject.SetActive(false);
                _resourcesCanvas.SetActive(false);
                
                StateManager.Instance.ChangeCurrentState(GameState.BeginBuilding);
                StateManager.Instance.ChangeNextState(NextGameState.StayInCurrentState);
                _optionsPanel.SetOptionsButtonActive(false);
            } else if (StateManager.Instance.NextState == NextGameState.ToBattle && TransitionManager.Instance.InTransition == false)
            {
                StateManager.Instance.ChangeCurrentState(GameState.BeginBattle);
                StateManager.Instance.ChangeNextState(NextGameState.StayInCurrentState);
                // Each battle variant switches to BeginBattle and loads its own scene. ToChallenge
                // loads the same scene as ToAutoBattle.
                StateManager.Instance.SCLoadScene("Battle");
            }
            else if (StateManager.Instance.NextState == NextGameState.ToAutoBattle && TransitionManager.Instance.InTransition == false)
            {
                StateManager.Instance.ChangeCurrentState(GameState.BeginBattle);
                StateManager.Instance.ChangeNextState(NextGameState.StayInCurrentState);
                StateManager.Instance.SCLoadScene("AutoBattle");
            }
            else if (StateManager.Instance.NextState == NextGameState.ToDebugBattle && TransitionManager.Instance.InTransition == false)
            {
                StateManager.Instance.ChangeCurrentState(GameState.BeginBattle);
                StateManager.Instance.ChangeNextState(NextGameState.StayInCurrentState);
                StateManager.Instance.SCLoadScene("DebugBattleNewAI");
            }
            else if (StateManager.Instance.NextState == NextGameState.ToGauntletBattle && TransitionManager.Instance.InTransition == false)
            {
                StateManager.Instance.ChangeCurrentState(GameState.BeginBattle);
                StateManager.Instance.ChangeNextState(NextGameState.StayInCurrentState);
                StateManager.Instance.SCLoadScene("GauntletBattle");
            }
            else if (StateManager.Instance.NextState == NextGameState.ToPvEBattle && TransitionManager.Instance.InTransition == false)
            {
                StateManager.Instance.ChangeCurrentState(GameState.BeginBattle);
                StateManager.Instance.ChangeNextState(NextGameState.StayInCurrentState);
                StateManager.Instance.SCLoadScene("PvEBattle");
            }  else if (StateManager.Instance.NextState == NextGameState.ToChest)
            {
                StateManager.Instance.ChangeCurrentState(GameState.BeginChest);
                
                StateManager.Instance.ChangeNextState(NextGameState.StayInCurrentState);
            }
            else if (StateManager.Instance.NextState == NextGameState.ToChallenge && TransitionManager.Instance.InTransition == false)
            {
                StateManager.Instance.ChangeCurrentState(GameState.BeginBattle);
                StateManager.Instance.ChangeNextState(NextGameState.StayInCurrentState);
                StateManager.Instance.SCLoadScene("AutoBattle");
            }
            else if (StateManager.Instance.NextState == NextGameState.ToLeaderboard && TransitionManager.Instance.InTransition == false)
            {
                // The leaderboard stays inside the kingdom, so the state goes straight back to
                // Kingdom with nothing pending.
                StateManager.Instance.ChangeCurrentState(GameState.Kingdom);
                StateManager.Instance.ChangeNextState(NextGameState.StayInCurrentState);
            }
            
            // This runs on any ExitState frame outside a transition, whatever the branch: kingdom
            // data is saved and the options button is hidden.
            if (!TransitionManager.Instance.InTransition)
            {
                _optionsPanel.SetOptionsButtonActive(false);
                KingdomManager.Instance.SaveKingdomData();
            }
        }

        public void RunState()
        {
            // Any pending next state hands control to ExitState from the next frame on.
            if (StateManager.Instance.NextState != NextGameState.StayInCurrentState)
            {
                StateManager.Instance.ChangeCurrentState(GameState.ExitKingdom);
            }
        }

        public void ChallengeState()
        {
            StateManager.Instance.ChangeNextState(NextGameState.ToBuilding);
        }

        public void GoToCredits()
        {
            TransitionManager.Instance.OrderTransition(0.5f, 1f);
            StateManager.Instance.ChangeNextState(NextGameState.ToCredits);
        }
        
        /// <summary>
        /// No fade is ordered here. The call does nothing while already in the store.
        /// </summary>
        public void GoToStore()
        {
            if (StateManager.Instance.CurrentState != GameState.Store)
            {
                StateManager.Instance.ChangeNextState(NextGameState.ToStore);
            }
        }

        public void GoToChest()
        {
            TransitionManager.Instance.OrderTransition(0.5f, 1f);
            StateManager.Instance.ChangeNextState(NextGameState.ToChest);
        }

        public void GoToBuilding()
        {
            // Leaves only when no UI panel is open, as GoToLeaderboard also requires.
            if (UIMasterController.Instance.GetUIState() != UIState.Clear)
            {
                return;
            }
            
            TransitionManager.Instance.OrderTransition(0.5f, 1f);
            StateManager.Instance.ChangeNextState(NextGameState.ToBuilding);
        }

        public void GoToKingdom()
        {
            StateManager.Instance.ChangeNextState(NextGameState.ToKingdom);
        }
        
        public void GoToBattle()
        {
            TransitionManager.Instance.OrderTransition(0.5f, 1f);
            StateManager.Instance.ChangeNextState(NextGameState.ToBattle);
        }

        public void GoToAutoBattle()
        {
            // Castles above the maximum power score get an error popup and never leave the
            // kingdom. If opponents are still being fetched, the wait happens in
            // AutobattleFetchOpponents instead.
            int castlePowerLimit = ResourceManager.Instance.GetMaxPowerScore();
            if(Castle.GetPowerScore() > castlePowerLimit)
            {
                PopupManager.Instance.ErrorMessagePopup.ShowPopup(LocalizationKey.KingdomEnterBattleCastleInvalidPower, 3.5f);
                return;
            }
            if (_waitMatchmaking) { return; }

            if (MatchmakingManager.Instance.FetchingOpponents)
            {
                _waitMatchmaking = true;
                StartCoroutine(AutobattleFetchOpponents());
                return;
            }
            
            ChangeStateToAutoBattle();
        }

        public void GoToChallenge()
        {
            int castlePowerLimit = ResourceManager.Instance.GetMaxPowerScore();
            if(Castle.GetPowerScore() > castlePowerLimit)
            {
                PopupManager.Instance.ErrorMessagePopup.ShowPopup(LocalizationKey.KingdomEnterBattleCastleInvalidPower, 3.5f);
                return;
            }
            // Without a cached opponent, the call does nothing.
            if (MatchmakingManager.Instance.CachedOpponent != null)
            {
                ChangeStateToChallenge();
            }
        }
        
        /// <summary>
        /// Waits while opponents are fetched, for at most 5 seconds counted in frame time. If
        /// fetching ended in under a second, it waits one more second, so a fetch done after 0.3
        /// seconds keeps the blocking popup up for about 1.3 seconds. It then leaves for auto
        /// battle even if fetching timed out.
        /// </summary>
        IEnumerator AutobattleFetchOpponents()
        {
            PopupManager.Instance.ScreenBlockingLoadingPopup.ShowPopup(LocalizationKey.KingdomEnterBattleWaitingForOpponents);

            float timer = 0;
            float maxWaitTime = 5f;
            while (MatchmakingManager.Instance.FetchingOpponents)
            {
                timer += Time.deltaTime;
                if (timer > maxWaitTime) { break; }
                
                yield return null;
            }

            if (timer < 1)
            {
                yield return new WaitForSeconds(1f);
            }

            _waitMatchmaking = false;
            PopupManager.Instance.ScreenBlockingLoadingPopup.ClosePopup();
            ChangeStateToAutoBattle();
        }

        void ChangeStateToAutoBattle()
        {
            // Unlike the other GoTo paths, this sets ExitKingdom itself instead of waiting for
            // RunState to notice the pending state.
            StateManager.Instance.ChangeCurrentState(GameState.ExitKingdom);
            TransitionManager.Instance.OrderTransition(0.5f, 1f);
            StateManager.Instance.ChangeNextState(NextGameState.ToAutoBattle);
        }

        void ChangeStateToChallenge()
        {
            TransitionManager.Instance.OrderTransition(0.5f, 1f);
            StateManager.Instance.ChangeNextState(NextGameState.ToChallenge);
        }
        
        public void GoToPvEBattle()
        {
            TransitionManager.Instance.OrderTransition(0.5f, 1f);
            StateManager.Instance.ChangeNextState(NextGameState.ToPvEBattle);
        }

        public void GoToOptions()
        {
            _optionsPanel.ToggleOptionsPanel(false);
        }

        public void GoToWorkshop()
        {
            // Subscribes to the static Workshop.Disabled event. WorkshopDisabled unsubscribes
            // itself, so the handler runs once after this opening. The workshop is added to
            // PopupPanels only if it is not already listed.
            Workshop.Disabled += WorkshopDisabled;
            if (UIMasterController.Instance.PopupPanels.Contains(_workshop.gameObject) == false)
            {
                UIMasterController.Instance.PopupPanels.Add(_workshop.gameObject);
            }
            _workshop.gameObject.SetActive(true);
        }

        private void WorkshopDisabled()
        {
            Workshop.Disabled -= WorkshopDisabled;
            // Room surroundings are rechecked once the workshop has closed.
            Castle.CheckRoomSurroundings();
        }

        public void GoToLeaderboard()
        {
            if (UIMasterController.Instance.GetUIState() != UIState.Clear)
            {
                return;
            }
            
            // Opens the leaderboard panel in place, without any state change or transition.
            _leaderboard.gameObject.SetActive(true);
        }
        
        public void GoToDebugBattle()
        {
            // Debug and gauntlet battles use the same fade-then-pending-state path as the other
            // battles.
            TransitionManager.Instance.OrderTransition(0.5f, 1f);
            StateManager.Instance.ChangeNextState(NextGameState.ToDebugBattle);
        }
        
        public void GoToGauntletBattle()
        {
            TransitionManager.Instance.OrderTransition(0.5f, 1f);
            StateManager.Instance.ChangeNextState(NextGameState.ToGauntletBattle);
        }
    }
}
