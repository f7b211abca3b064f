using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    /// <summary>
    /// Base of the rewarded-ad buttons: <see cref="OnButtonClicked"/> (the button's click handler) shows a
    /// rewarded ad through the AdManager when <see cref="CanBeShown"/> allows it, and the subclass grants its
    /// reward in <see cref="OnRewardSuccess"/> once the ad has been watched.
    /// </summary>
    public abstract class PlayAd : MonoBehaviour
    {
        [SerializeField] protected RewardedAdSource _rewardedAdSource;

        /// <summary>Whether a rewarded ad can be shown now.</summary>
        protected virtual bool CanBeShown()
        {
            return GenericManager<AdManager>.Instance != null && GenericManager<AdManager>.Instance.RewardedAvailable;
        }

        /// <summary>Grants the reward for a watched ad.</summary>
        protected abstract void OnRewardSuccess();

        public void OnButtonClicked()
        {
            GenericManager<AnalyticsManager>.Instance?.SendAnalyticsRewardedAdButtonClicked(_rewardedAdSource);

            if (!CanBeShown())
            {
                Debug.Log($"{name}: rewarded ad cannot be shown now");
                return;
            }

            GenericManager<AdManager>.Instance.ShowRewardedAd(_rewardedAdSource,
                rewardedAdDidSucceed: OnRewardSuccess,
                rewardedAdDidFail: () => Debug.Log($"{name}: rewarded ad failed or was closed early, no reward"),
                rewardedAdIsNotAvailable: () => Debug.Log($"{name}: no rewarded ad available"));
        }
    }
}
