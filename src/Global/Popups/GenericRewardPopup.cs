/*
 * Shows queued rewards one at a time. Each LoadReward call takes the next entry and swaps in a
 * fresh instance of that type's prefab; once the queue is empty, the popup hides and runs the
 * stored callback. SetRewards must come first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityUtilities;

namespace SiegeCastles
{
    public class GenericRewardsPopup : MonoBehaviour
    {
        [SerializeField] private GenericRewards _genericRewards;

        private GenericReward _rewardController;
        private Queue<GenericRewardItem> _rewards = new Queue<GenericRewardItem>();
        private System.Action _callback;

        /// <summary>
        /// Disabling destroys the shown instance, so the next display always starts from a new
        /// prefab copy.
        /// </summary>
        private void OnDisable()
        {
            if (_rewardController != null)
            {
                Destroy(_rewardController.gameObject);
            }
        }

        public void SetRewards(Queue<GenericRewardItem> rewards, System.Action callback = null)
        {
            // The caller's queue is kept by reference and consumed by LoadReward; a null queue
            // would fail at the next LoadReward.
            _rewards = rewards;
            _callback = callback;
        }

        private void LoadRewardData(GenericRewardType type, int amount, bool showAmount, Sprite icon = null, string name = null)
        {
            var data = _genericRewards.GetReward(type);

            if (data != null)
            {
                if (_rewardController != null)
                {
                    Destroy(_rewardController.gameObject);
                }

                _rewardController = Instantiate(data, transform);
                _rewardController.LoadReward(amount, showAmount, icon, name);
                return;
            }
            
            // An unknown type hides the popup without invoking the callback, leaving the remaining
            // entries queued.
            Debug.LogError($"Could not show generic reward type {type}");
            gameObject.SetActive(false);
        }

        private void LoadRewardItem(GenericRewardItem item)
        {
            LoadRewardData(item.Type, item.Amount, item.ShowAmount, item.Icon, item.Name);
        }

        public void LoadReward()
        {
            if (_rewards.Count > 0)
            {
                gameObject.SetActive(true);
                LoadRewardItem(_rewards.Dequeue());
            }
            else
            {
                gameObject.SetActive(false);
                _callback?.Invoke();
            }
        }
    }
}
