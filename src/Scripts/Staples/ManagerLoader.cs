/*
 * Sets the scene's starting game state on Awake and creates the audio and particle managers. It
 * does this either at once or in a coroutine that reports progress through callbacks.
 */
using System.Collections;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles {
    public class ManagerLoader : MonoBehaviour {

        [SerializeField]
        private GameState _defaultStateInSceneStart;

        [SerializeField]
        private GameObject _audioManagerPrefab;

        [SerializeField]
        private GameObject _particleManagerPrefab;

        [Header("Load all managers instantly?")]
        public bool InstantLoad = false;

        void Awake() {
            GenericManager<StateManager>.Instance.CurrentState = _defaultStateInSceneStart;
            GenericManager<StateManager>.Instance.NextState = NextGameState.StayInCurrentState;

            if (InstantLoad) {
                // Instant loading creates both managers here, without the existence checks used on
                // the coroutine path.
                Instantiate(_audioManagerPrefab);
                Instantiate(_particleManagerPrefab);
            }
        }

        public void LoadAdditionalManagers(System.Action<int> progressCallback, System.Action callback) {
            progressCallback(0);
            StartCoroutine(LoadHeavyManagers(progressCallback, callback));
        }

        /// <summary>
        /// Each manager is created only if none exists yet. Progress then goes to 50 and to 100,
        /// with a frame yielded after each, and the completion callback runs last.
        /// </summary>
        private IEnumerator LoadHeavyManagers(System.Action<int> progressCallback, System.Action callback) {

            if (GenericManager<AudioManager>.Instance == null) {
                Instantiate(_audioManagerPrefab);
            }
            progressCallback(50);
            yield return null;

            if (GenericManager<ParticleManager>.Instance == null) {
                Instantiate(_particleManagerPrefab);
            }
            progressCallback(100);
            yield return null;

            callback();
        }
    }
}
