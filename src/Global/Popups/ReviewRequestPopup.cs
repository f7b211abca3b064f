/*
 * Review popup whose two buttons both mark the rating as given in behaviour data and save it.
 */
using UnityEngine;

using UnityUtilities;

namespace SiegeCastles
{
    public class ReviewRequestPopup : MonoBehaviour
    {
        public void ShowPopup()
        {
            gameObject.SetActive(true);
        }

        public void RatingPressed()
        {
            var behaviourData = GenericManager<SaveLoadManager>.Instance.CurrentBehaviourData;

            // Only the first rating press sends the analytics event and saves; later presses do
            // nothing.
            if (!behaviourData.HasGivenRating)
            {
                GenericManager<SaveLoadManager>.Instance.CurrentBehaviourData.HasGivenRating = true;
                GenericManager<AnalyticsManager>.Instance.SendRatingToAnalytics();
				GenericManager<SaveLoadManager>.Instance.Save();
            }
        }

        public void FeedbackPressed()
        {
            // Feedback skips analytics but saves on every press.
            GenericManager<SaveLoadManager>.Instance.CurrentBehaviourData.HasGivenRating = true;
            GenericManager<SaveLoadManager>.Instance.Save();
        }
    }
}
