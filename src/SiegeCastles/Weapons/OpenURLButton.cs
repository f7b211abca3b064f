/*
 * Opens a web page when a button calls OpenURL. RemoteResourceType decides which address is used.
 * Every listed type except Unspecified replaces the passed url with a fixed address. Unspecified
 * opens the caller's string unchanged. The Feedback and Forum types also send an analytics event
 * first.
 */
namespace SiegeCastles
{
    using PlayFab;
    using UnityEngine;
    using UnityUtilities;

    public class OpenURLButton : MonoBehaviour
    {
        public enum RemoteURLType
        {
            Unspecified,
            Feedback,
            Forum,
            Facebook,
            Twitter,
            TermsOfService,
            PrivacyPolicy,
            Discord,
            Reddit,
        }

        public RemoteURLType RemoteResourceType;

        public void OpenURL(string url)
        {
            switch (RemoteResourceType)
            {
                case RemoteURLType.Feedback:
                    GenericManager<AnalyticsManager>.Instance.SendAnalyticsFeedbackOpened();
                    // A logged-in player's PlayFab id is put into the feedback address as a query
                    // value. Otherwise the literal "Unknown" is used, so the form is still
                    // prefilled.
                    string playfabid = GenericManager<PlayFabManager>.Instance.IsLoggedIn ? GenericManager<PlayFabManager>.Instance.PlayFabId : "Unknown";
                    url = $"https://docs.google.com/forms/d/e/FEEDBACK_FORM_ID/viewform?usp=pp_url&entry.FEEDBACK_ENTRY_ID={playfabid}";
                    break;
                case RemoteURLType.Forum:
                    GenericManager<AnalyticsManager>.Instance.SendAnalyticsForumOpened();
                    url = "https://studio.example/forums/";
                    break;
                case RemoteURLType.Facebook:
                    url = "https://www.facebook.com/SiegeCastles";
                    break;
                case RemoteURLType.Twitter:
                    url = "https://twitter.com/SiegeCastles";
                    break;
                case RemoteURLType.TermsOfService:
                    url = "https://studio.example/terms-of-service/";
                    break;
                case RemoteURLType.PrivacyPolicy:
                    url = "https://studio.example/privacy-policy/";
                    break;
                case RemoteURLType.Discord:
                    url = "https://discord.gg/DISCORD_INVITE_CODE";
                    break;
                case RemoteURLType.Reddit:
                    url = "https://www.reddit.com/r/siegecastles/";
                    break;
            }
            // Reached for every type. For Unspecified, or any value without a case, the argument
            // passed in is what opens.
            Application.OpenURL(url);
        }
    }
}
