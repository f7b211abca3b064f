/*
 * Holds the game's current, previous and next state along with the shared configuration and prefab
 * references, and loads scenes. Awake sets the state to Starting with no pending move and
 * initializes the configuration preset; other code can read the prefabs through the static
 * PrefablistRef.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using UnityUtilities;

namespace SiegeCastles
{
    public class StateManager : ImmortalSingletonBase<StateManager>
    {
        public NextGameState NextState { get; set; }
        public GameState CurrentState { get; set; }
        public GameState PreviousState { get; set; }

        public bool MergeState;
        public ConfigurationPreset ConfigurationPreset;

        public PrefabList PrefabList;

        public static PrefabList PrefablistRef
        {
            get { return GenericManager<StateManager>.Instance.PrefabList; }
        }

        private void Awake()
            {
            if (!InitializeSingleton())
            {
                return;
            }

            ChangeNextState(NextGameState.StayInCurrentState);
            ChangeCurrentState(GameState.Starting);

            ConfigurationPreset.Initialize();

            Debug.Log($"StateManager: Using {ConfigurationPreset}, kingdom config: {KingdomDataStore.Reference}");
        }

        public void ChangeNextState(NextGameState nextState)
        {
            Debug.Log("Change next state : " + nextState.ToString());
            NextState = nextState;
        }

        public void ChangeCurrentState(GameState state)
        {
            Debug.Log("Change current state : " + state.ToString());
            // Only this method records PreviousState; assigning CurrentState through its setter
            // skips that.
            PreviousState = CurrentState;
            CurrentState = state;
        }

        public void SCLoadScene(string sceneName)
        {
            // Particle pools are cleared before every scene load made through this method.
            GenericManager<ParticleManager>.Instance.ClearPools();
            SceneManager.LoadScene(sceneName);
        }
    }
}
