/*
 * Fires the start event each time the component is enabled, waits a random number of seconds
 * between the two configured bounds, then fires the stop event, all in one coroutine started from
 * OnEnable.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace SiegeCastles
{
    public class RandomTimer : MonoBehaviour
    {
        #region Fields
        [Tooltip("time in seconds")]
        [SerializeField] private float _minTimeToWait;
        
        [Tooltip("time in seconds")]
        [SerializeField] private float _maxTimeToWait;
        
        [Space]
        [SerializeField] private UnityEvent _onStart;
        [SerializeField] private UnityEvent _onStop;
        #endregion Fields
        
        #region MonoBehaviour functions
        private void OnEnable()
        {
            StartCoroutine(Wait());
        }
        #endregion MonoBehaviour functions
        
        #region Functions
        private IEnumerator Wait()
        {
            if (_onStart != null)
            {
                _onStart.Invoke();
            }

            // The float overload of Random.Range includes both bounds, so bounds of 2 and 5 give a
            // wait anywhere from 2 to 5 seconds, and equal bounds give a fixed wait.
            float time = Random.Range(_minTimeToWait, _maxTimeToWait);
            yield return new WaitForSeconds(time);
            
            if (_onStop != null)
            {
                _onStop.Invoke();
            }
        }
        #endregion Functions
    }
}
