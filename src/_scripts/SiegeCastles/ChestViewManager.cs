/*
 * Runs the chest screen as part of the StateManager state machine. Each frame, Update reads the
 * current game state and calls BeginState, RunState or ExitState for BeginChest, Chest or
 * ExitChest. BeginState starts a transition, analytics and music, shows the view and moves to
 * Chest. RunState moves to ExitChest once a next state is requested. ExitState then fades out
 * according to that request and, after one second, hands over to the kingdom, the building flow or
 * the store. Awake sets the static Instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    public class ChestViewManager : MonoBehaviour
    {
        public static ChestViewManager Instance;
        [SerializeField] private GameObject _chestView;
        public Chest Chest;

        private GameState _state;

        void Awake()
        {
            Instance = this;
        }

        public void BeginState()
        {
            // Update calls this every frame while the state is BeginChest, so the early return
            // retries once the running transition ends.
            if (GenericManager<TransitionManager>.Instance.InTransition)
            {
                return;
            }

            if (GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial == 1)
            {
                GenericManager<AnalyticsManager>.Instance.SendTutorialProgressionEvent(GameAnalyticsProgression.FTEChestEnter);
            }

            GenericManager<TransitionManager>.Instance.OrderTransition(0.5f, 0);
            GenericManager<AnalyticsManager>.Instance.SendAnalyticsChestMenuOpen();
            GenericManager<AudioManager>.Instance.PlayMusic(MusicType.ChestMusic, 3);
            _chestView.SetActive(true);
            // Switching to Chest stops Update from calling BeginState again on the next frame.
            GenericManager<StateManager>.Instance.ChangeCurrentState(GameState.Chest);
            GenericManager<StateManager>.Instance.ChangeNextState(NextGameState.StayInCurrentState);

            KingdomStateManager.Instance.ShowResources(false);
        }

        public void ExitState()
        {
            if (GenericManager<TransitionManager>.Instance.InTransition)
            {
                return;
            }

            // Any next state other than the three handled below leaves ExitState doing nothing.
            if (GenericManager<StateManager>.Instance.NextState == NextGameState.ToKingdom)
            {
                if (GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial == 1)
                {
                    GenericManager<AnalyticsManager>.Instance.SendTutorialProgressionEvent(GameAnalyticsProgression.FTEChestExit);
                }

                // WaitForExit itself resets the chest view and starts the transition, so this
                // callback runs only after the one-second wait.
                StartCoroutine(WaitForExit(1, () =>
                {
                    GenericManager<StateManager>.Instance.ChangeCurrentState(GameState.BeginKingdom);
                    GenericManager<StateManager>.Instance.ChangeNextState(NextGameState.StayInCurrentState);
                    _chestView.SetActive(false);
                }));
            }
            else if (GenericManager<StateManager>.Instance.NextState == NextGameState.ToBuilding)
            {
                StartCoroutine(WaitForExit(1, () =>
                {
                    GenericManager<StateManager>.Instance.ChangeCurrentState(GameState.ExitKingdom);
                    GenericManager<StateManager>.Instance.ChangeNextState(NextGameState.ToBuilding);
                    Chest.ResetChestView(true);
                    _chestView.SetActive(false);
                }));
            }
            else if (GenericManager<StateManager>.Instance.NextState == NextGameState.ToStore)
            {
                // Registers a handler that returns to the chest screen when the store exits; +=
                // adds another handler on each pass through this branch.
                StoreManager.OnExit += () =>
                {
                    GenericManager<StateManager>.Instance.ChangeCurrentState(GameState.BeginChest);
                    GenericManager<StateManager>.Instance.ChangeNextState(NextGameState.StayInCurrentState);
                    GenericManager<TransitionManager>.Instance.OrderTransition(0.5f, 1);
                };
                StartCoroutine(WaitForExit(1, () =>
                {
                    GenericManager<StateManager>.Instance.ChangeCurrentState(GameState.BeginStore);
                    GenericManager<StateManager>.Instance.ChangeNextState(NextGameState.StayInCurrentState);
                    Chest.ResetChestView(true);
                    _chestView.SetActive(false);
                }));
            }
        }

        /// <summary>
        /// Resets the view and orders a transition with second argument 1 (BeginState passes 0),
        /// waits the given seconds, then runs the callback if one was supplied.
        /// </summary>
        IEnumerator WaitForExit(float wait, System.Action callback)
        {
            Chest.ResetChestView(true);
            GenericManager<TransitionManager>.Instance.OrderTransition(0.5f, 1);
            yield return new WaitForSeconds(wait);
            callback?.Invoke();
        }

        public void RunState()
        {
            // Leaving is requested by setting the next state; for example, GoToKingdom sets
            // ToKingdom.
            if (GenericManager<StateManager>.Instance.NextState != NextGameState.StayInCurrentState)
            {
                GenericManager<StateManager>.Instance.ChangeCurrentState(GameState.ExitChest);
            }
        }

        void Update()
        {
            _state = GenericManager<StateManager>.Instance.CurrentState;
            switch (_state)
            {
                case GameState.BeginChest:
                    BeginState();
                    break;
                case GameState.Chest:
                    RunState();
                    break;
                case GameState.ExitChest:
                    ExitState();
                    break;
            }
        }

        /// <summary>
        /// Only records the request; RunState and ExitState carry it out on later frames.
        /// </summary>
        public void GoToKingdom()
        {
            GenericManager<StateManager>.Instance.ChangeNextState(NextGameState.ToKingdom);
        }
    }
}
