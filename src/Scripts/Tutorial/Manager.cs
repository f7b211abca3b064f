/*
 * Drives the tutorial through the global state machine: each frame, Update reads the current state
 * and runs the matching step. BeginTutorial waits until no transition is running, then enters
 * Tutorial. Tutorial moves to ExitTutorial once a next state is set. ExitTutorial loads the
 * Kingdom scene only when the next state is ToKingdom and no transition is running.
 * ContinueToKingdom starts that chain by ordering a transition and setting the next state.
 */
using UnityEngine;
using UnityUtilities;
using UnityEngine.SceneManagement;


namespace SiegeCastles {
    public class Manager : MonoBehaviour, IStateManager {

        [SerializeField]
        private GameState _state;


        void Update() {


            // Copying the state into the serialized field shows it in the inspector; the switch
            // acts on this copy.
            _state = GenericManager<StateManager>.Instance.CurrentState;

            switch (_state) {

                case GameState.BeginTutorial:
                    BeginState();
                    break;

                case GameState.Tutorial:
                    RunState();
                    break;


                case GameState.ExitTutorial:
                    ExitState();
                    break;

                default:
                    break;

            }

        }

        public void BeginState() {
            // This step repeats each frame until no transition is running, then runs once because
            // the state leaves BeginTutorial.
            if (!GenericManager<TransitionManager>.Instance.InTransition) {
                GenericManager<StateManager>.Instance.ChangeCurrentState(GameState.Tutorial);
                GenericManager<StateManager>.Instance.ChangeNextState(NextGameState.StayInCurrentState);
                GenericManager<TransitionManager>.Instance.OrderTransition(0.5f, 0f);
                // Shifts the camera to x and y of 0 while keeping its current z.
                GenericManager<TransitionManager>.Instance.OrderOffScreenCameraShift(new Vector3(0, 0, GenericManager<TransitionManager>.Instance.MainCamera.transform.position.z), 5f);
            }
        }
        public void ExitState() {
            // Any next state other than ToKingdom leaves the tutorial sitting in ExitTutorial,
            // doing nothing.
            if (GenericManager<StateManager>.Instance.NextState == NextGameState.ToKingdom) {
                if (!GenericManager<TransitionManager>.Instance.InTransition) {
                    GenericManager<StateManager>.Instance.ChangeCurrentState(GameState.BeginKingdom);
                    GenericManager<StateManager>.Instance.ChangeNextState(NextGameState.StayInCurrentState);
                    GenericManager<StateManager>.Instance.SCLoadScene("Kingdom");
                }
                
            }
        }
        public void RunState() {
            if (GenericManager<StateManager>.Instance.NextState != NextGameState.StayInCurrentState) {
                GenericManager<StateManager>.Instance.ChangeCurrentState(GameState.ExitTutorial);
            }
        }

        public void ContinueToKingdom() {
            GenericManager<TransitionManager>.Instance.OrderTransition(0.5f, 1f);
            // Setting ToKingdom makes RunState move to ExitTutorial, and ExitState then waits
            // until InTransition is false before loading the scene.
            GenericManager<StateManager>.Instance.ChangeNextState(NextGameState.ToKingdom);
        }
    }
}
