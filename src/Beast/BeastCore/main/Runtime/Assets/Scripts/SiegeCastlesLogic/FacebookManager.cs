/*
 * Starts the Facebook SDK when needed and reports app activation; ActivateAsync lets a coroutine
 * wait for that with a timeout, and LogAppEvent sends an event with three fixed parameter names.
 */
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SiegeCastles {
	public class FacebookManager : ImmortalSingletonBase<FacebookManager>{

		bool _waitingActivation;

		private void Awake(){
			InitializeSingleton(this);
		}

		public void Activate(){

            if (FB.IsInitialized)
            {
                ActivateAdapter();
                return;
            }

            // Raised before FB.Init so ActivateAsync waits; the init callback clears it after
            // activating.
            _waitingActivation = true;
            FB.Init(onInitComplete: () => {
                ActivateAdapter();
                _waitingActivation = false;
            });
        }

        void ActivateAdapter()
        {
            FB.ActivateApp();
        }

		/// <summary>
		/// Yields false each frame while init is pending, then true, even after a timeout or at
		/// once if the SDK was already initialised.
		/// </summary>
		public IEnumerator ActivateAsync(float timeout) {
			Activate();

			while(_waitingActivation){
				yield return false;
				timeout -= Time.deltaTime;
				if(timeout <= 0){Debug.LogError("FB init timeout");break;}
			}
			yield return true;
		}

		public static void LogAppEvent(string logEventName, string progressionStatus, string scene, string playerAction){

			var eventMap = new Dictionary<string, object>();
			eventMap["ProgressionStatus"] = progressionStatus;
			eventMap["Scene"] = scene;
			eventMap["PlayerAction"] = playerAction;

			FB.LogAppEvent(logEventName, null, eventMap);
		}
	}
}
