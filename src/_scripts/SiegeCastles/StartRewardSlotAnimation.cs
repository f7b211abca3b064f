/*
 * Sets the "ShowRewards" trigger on the reward slots Animator, and shows the open-chest button;
 * each is a single call with no checks.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SiegeCastles
{
    public class StartRewardSlotAnimation : MonoBehaviour
    {
        [SerializeField] private Animator _rewardSlotsAnimator;
        [SerializeField] private GameObject _chestButton;

        public void TriggerRewardSlotAnimation()
        {
            _rewardSlotsAnimator.SetTrigger("ShowRewards");
        }

        public void EnableOpenChestButton()
        {
            _chestButton.SetActive(true);
        }
    }
}
