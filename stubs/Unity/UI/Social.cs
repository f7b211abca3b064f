// Stands in for UnityEngine.Social and UnityEngine.SocialPlatforms: no platform is signed in here,
// so Authenticate answers "not authenticated" on a later frame, as a platform service would.
using System;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Social
    {
        static readonly LocalUser s_LocalUser = new LocalUser();

        public static ILocalUser localUser => s_LocalUser;
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool, string> callback);
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    public class LocalUser : ILocalUser
    {
        public string userName => "Uninitialized";
        public string id => "0";

        public void Authenticate(Action<bool, string> callback)
        {
            Debug.Log("Social: no social platform on this machine; authentication fails");
            Engine.Post(() => callback?.Invoke(false, "No social platform available"));
        }
    }
}
