/*
 * Runs the store screen by reading StateManager's current state every frame. In BeginStore it
 * waits for any transition to end, then enters the store (popup mode, analytics, music, store UI
 * on, kingdom off) and switches to Store. In Store it waits for a next-state request and moves to
 * ExitStore. ExitStore continues only once the next state is ToKingdom and no transition is
 * running; it then hides the store UI, runs the one-time OnExit hook or else starts BeginKingdom,
 * and re-enables the kingdom. BackToKingdom is the request that starts this exit.
 */
namespace SiegeCastles
{
    using UnityEngine;
    using UnityUtilities;

    public class StoreManager : MonoBehaviour, IStateManager
    {
        /// <summary>
        /// A one-time hook that is cleared after it runs; while set, it replaces the default switch
        /// to BeginKingdom. If the hook leaves the state at ExitStore, the next frame's ExitState
        /// finds it null and takes the default path.
        /// </summary>
        public static System.Action OnExit;

        [SerializeField]
        private GameState _state = GameState.None;
        public StoreUIController StoreUiController = default;
        [SerializeField]
        private GameObject _kingdomManager = default;

        private void Update()
        {
            // Overwritten every frame, so the serialized field only mirrors the state for the
            // inspector.
            _state = StateManager.Instance.CurrentState;

            switch (_state)
            {
                case GameState.BeginStore:
                    BeginState();
                    break;
                case GameState.Store:
                    RunState();
                    break;
                case GameState.ExitStore:
                    ExitState();
                    break;
            }
        }

        public void BeginState()
        {
            // Nothing happens during a transition; Update retries on each later frame until it has
            // ended.
            if (!TransitionManager.Instance.InTransition)
            {
                PopupManager.Instance.AlwaysOnlinePopup.ToggleAutoActive(FeatureManager.Instance.ShouldForceOnline(AlwaysOnlineLocation.Store));
                AnalyticsManager.Instance.SendAnalyticsStoreEntered();
                AudioManager.Instance.PlayMusic(MusicType.StoreMusic, 3);
                // The next state is reset before switching to Store, so RunState does not see an
                // old request and exit at once.
                StateManager.Instance.ChangeNextState(NextGameState.StayInCurrentState);
                StoreUiController.gameObject.SetActive(true);
                KingdomManager.Instance.gameObject.SetActive(false);
                StateManager.Instance.ChangeCurrentState(GameState.Store);
                TransitionManager.Instance.OrderTransition(0.5f, 0f);
                KingdomStateManager.Instance.ShowResources(true);
            }
        }

        public void ExitState()
        {
            if (!TransitionManager.Instance.InTransition && StateManager.Instance.NextState == NextGameState.ToKingdom)
            {
                AudioManager.Instance.PlayMusic(MusicType.StoreMusic, 3);
                StoreUiController.gameObject.SetActive(false);

                System.Action OnExitHook = StoreManager.OnExit;
                if (OnExitHook != null)
                {
                    OnExitHook.Invoke();
                    StoreManager.OnExit = null;
                }
                else
                {
                    StateManager.Instance.ChangeCurrentState(GameState.BeginKingdom);
                    StateManager.Instance.ChangeNextState(NextGameState.StayInCurrentState);
                    
                }
                KingdomManager.Instance.gameObject.SetActive(true);
            }
        }

        public void RunState()
        {
            // Any pending request other than StayInCurrentState moves to ExitStore, but ExitState
            // acts only on ToKingdom, so other requests leave the state at ExitStore.
            if (StateManager.Instance.NextState != NextGameState.StayInCurrentState)
            {
                StateManager.Instance.ChangeCurrentState(GameState.ExitStore);
            }
        }

        public void BackToKingdom()
        {
            StateManager.Instance.ChangeNextState(NextGameState.ToKingdom);
        }
    }
}
