/*
 * Keeps the latest deep link URL and an ID cut from it, and raises DeepLinkActivated for
 * subscribers. Awake subscribes to Unity's deepLinkActivated, and at cold start it handles
 * Application.absoluteURL right away; with no launch URL it falls back to the Reset state.
 */
using UnityEngine;

namespace SiegeCastles 
{
    public class DeepLinkManager : ImmortalSingletonBase<DeepLinkManager>
    {

        public string DeepLinkURL { get; private set; }
        public string DeepLinkID { get; private set; }
        public System.Action DeepLinkActivated;


        void Awake()
        {
            // When InitializeSingleton returns false, this instance skips subscribing and URL
            // handling.
            if (!InitializeSingleton(this))
            {
                return;
            }

            Application.deepLinkActivated += OnDeepLinkActivated;
            if (!string.IsNullOrEmpty(Application.absoluteURL))
            {
                // Cold start and Application.absoluteURL not null so process Deep Link.
                OnDeepLinkActivated(Application.absoluteURL);
            }
            else
            {
                Reset();
            }
        }

        private void OnDeepLinkActivated(string url)
        {
            DeepLinkURL = url;
            Debug.Log("Deeplink URL : " + DeepLinkURL);
            DeepLinkID = url.Contains("?") ? url.Split("?"[0])[1] : "NULL";
            Debug.Log("Deeplink ID : " + DeepLinkID);
            OnDeepLinkActivated();
        }

        private void OnDeepLinkActivated()
        {
            if (DeepLinkActivated != null)
            {
                DeepLinkActivated();
            }
        }

        public void Invoke()
        {
            // Reset's "NULL" is not blank, so the event is raised again after Reset too.
            if (!string.IsNullOrWhiteSpace(DeepLinkID))
            {
                OnDeepLinkActivated();
            }
        }

        public void Reset()
        {
            DeepLinkID = "NULL";
            DeepLinkURL = "";
        }
    }
}
