/*
 * Runs Unity Social API authentication for the local user from a persistent singleton. Initialize
 * stores the caller's success and failure callbacks and starts authentication, and OnAuthenticated
 * records the result both in runtime flags and in two booleans kept in SaveLoadManager's key-value
 * store. Those two booleans are stored under keys built from the GameObject's name.
 * SaveLoadManager's Awake must therefore have run before IsDeclined or WasAuthenticated is read or
 * set.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityUtilities;

namespace SiegeCastles
{
    public class SocialManager : ImmortalSingletonBase<SocialManager>
    {
        public string AuthenticationId { get; private set; }
        public bool HasBeenInitialized { get; private set; }
        public bool IsAuthenticated { get; private set; }
        public string UserName => Social.localUser.userName;
        public string UserId => Social.localUser.id;

        /// <summary>
        /// The key is prefixed with the GameObject's name, so an object named "SocialManager"
        /// stores this flag under "SocialManager_is_declined".
        /// </summary>
        private string _isDeclinedKey => name + "_is_declined";

        public bool IsDeclined
        {
            get => GenericManager<SaveLoadManager>.Instance.GetValue(_isDeclinedKey, false);
            set => GenericManager<SaveLoadManager>.Instance.SetValue(_isDeclinedKey, value);
        }

        private string _wasAuthenticatedKey => name + "_was_authenticated";

        public bool WasAuthenticated
        {
            get => GenericManager<SaveLoadManager>.Instance.GetValue(_wasAuthenticatedKey, false);
            set => GenericManager<SaveLoadManager>.Instance.SetValue(_wasAuthenticatedKey, value);
        }

        /// <summary>
        /// Only the callbacks from the latest Initialize call are kept, because each call
        /// overwrites both, with null if none is passed.
        /// </summary>
        private Action<string> _onAutheticationSuccess;
        private Action _onAutheticationFail;

        private bool _platformIsInitialized;

        public void Initialize(Action<string> onSuccess = null, Action onFail = null)
        {
            _onAutheticationSuccess = onSuccess;
            _onAutheticationFail = onFail;

            // This flag only gates the log line, so authentication still starts on every call.
            if (!_platformIsInitialized)
            {
                Debug.Log("Initializing social platform library");
                _platformIsInitialized = true;
            }

            Debug.Log("Starting social authentication");
            Social.localUser.Authenticate(OnAuthenticated);
        }

        public void RequestNewAuthenticationId(Action<string> callback = null)
        {
        }

        private void Awake()
        {
            InitializeSingleton(this);
        }

        private string GetAuthenticationId()
        {
            return Social.localUser.id;
        }

        void OnAuthenticated(bool success, string message)
        {
            // This is set on either outcome, so it means a result has arrived, not that sign-in
            // succeeded.
            HasBeenInitialized = true;
            IsAuthenticated = success;
            if (success)
            {
                IsDeclined = false;
                WasAuthenticated = true;
                AuthenticationId = GetAuthenticationId();
                Debug.Log("Successfully authenticated social user " + AuthenticationId + " with name " +
                          Social.localUser.userName);
                _onAutheticationSuccess?.Invoke(AuthenticationId);
            }
            else
            {
                // A failure persists as declined, and only a later successful authentication
                // clears it.
                IsDeclined = true;
                Debug.Log("Couldn't authenticate social user: " + message);
                _onAutheticationFail?.Invoke();
            }
        }
    }
}
