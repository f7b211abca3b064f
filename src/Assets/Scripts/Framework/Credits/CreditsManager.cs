/*
 * Runs the credits screen as a small state machine that it polls every frame. Update reads the
 * shared current state from StateManager and hands off to the begin, run or exit step. BeginState
 * waits for any transition to finish, shows the credits canvas, hides the kingdom object, advances
 * to Credits and orders a fade and a camera shift. BackToKingdom requests ToKingdom as the next
 * state. RunState reacts to that request by moving to ExitCredits. ExitState then restores the
 * kingdom object, moves to BeginKingdom and deactivates this object.
 */
using TMPro;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    public class CreditsManager : MonoBehaviour, IStateManager
    {
        /// <summary>
        /// Overwritten from StateManager at the start of every Update, so a value set in the
        /// inspector only mirrors the shared state.
        /// </summary>
        [SerializeField] private GameState _state;
        [SerializeField] private TextMeshProUGUI _gameVersionText;
        [SerializeField] private GameObject _creditsCanvas;
        [SerializeField] private GameObject _kingdomManager;

        private void Update()
        {
            _state = GenericManager<StateManager>.Instance.CurrentState;

            switch (_state)
            {
                case GameState.BeginCredits:
                    BeginState();
                    break;
                case GameState.Credits:
                    RunState();
                    break;
                case GameState.ExitCredits:
                    ExitState();
                    break;
                default:
                    break;
            }
        }

        public void BeginState()
        {

            _gameVersionText.text = "Game version " + Application.version;

            // While a transition is still playing, BeginState does nothing past the label and is
            // retried on the next frame.
            if (!GenericManager<TransitionManager>.Instance.InTransition)
            {
                GenericManager<AnalyticsManager>.Instance.SendAnalyticsCreditsOpened();
                // Clearing the next state before entering Credits stops RunState from acting on an
                // older request and leaving at once.
                GenericManager<StateManager>.Instance.ChangeNextState(NextGameState.StayInCurrentState);

                _creditsCanvas.SetActive(true);
                _kingdomManager.SetActive(false);
                // Once the state is Credits, Update stops calling BeginState, so the analytics
                // event and the transition orders fire once per visit.
                GenericManager<StateManager>.Instance.ChangeCurrentState(GameState.Credits);

                GenericManager<TransitionManager>.Instance.OrderTransition(0.5f, 0f);
                GenericManager<TransitionManager>.Instance.OrderOffScreenCameraShift(new Vector3(0f, 0f, GenericManager<TransitionManager>.Instance.MainCamera.transform.position.z), 5f);
            }
        }

        public void ExitState()
        {
            // RunState enters ExitCredits for any next state other than StayInCurrentState, but
            // only ToKingdom is handled here. Any other request keeps this check failing on every
            // frame.
            if (GenericManager<StateManager>.Instance.NextState == NextGameState.ToKingdom && !GenericManager<TransitionManager>.Instance.InTransition)
            {
                _kingdomManager.SetActive(true);
                _creditsCanvas.SetActive(false);

                GenericManager<StateManager>.Instance.ChangeCurrentState(GameState.BeginKingdom);
                GenericManager<StateManager>.Instance.ChangeNextState(NextGameState.StayInCurrentState);
                // Deactivating the object stops Update, so this manager stops polling until
                // something enables it again.
                this.gameObject.SetActive(false);
            }
        }

        public void RunState()
        {
            if (GenericManager<StateManager>.Instance.NextState != NextGameState.StayInCurrentState)
            {
                GenericManager<StateManager>.Instance.ChangeCurrentState(GameState.ExitCredits);
            }
        }

        public void BackToKingdom()
        {
            // Only orders the fade and the request. RunState sees the new next state on a later
            // frame and starts the exit.
            GenericManager<TransitionManager>.Instance.OrderTransition(0.5f, 1f);
            GenericManager<StateManager>.Instance.ChangeNextState(NextGameState.ToKingdom);
        }
    }
}
