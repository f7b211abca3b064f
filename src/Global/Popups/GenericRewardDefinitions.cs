/*
 * Asset mapping each reward type to its UI prefab, plus the plain data entry that describes one
 * reward to display.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu(menuName = "SiegeCastles/ScriptableObjects/GenericRewards")]
    public class GenericRewards : ScriptableObject
    {
        [SerializeField] private List<GenericReward> _rewards;

        public GenericReward GetReward(GenericRewardType type)
        {
            // Returns the first prefab with a matching Type, or null when none is listed.
            return _rewards.Find(o => o.Type == type);
        }
    }

    public class GenericRewardItem
    {
        public GenericRewardType Type;
        public int Amount;
        public Sprite Icon;
        public string Name;
        public bool ShowAmount;

        public GenericRewardItem() { }

        /// <summary>
        /// The amount is hidden by default; icon and name may stay null to keep the prefab's own.
        /// </summary>
        public GenericRewardItem(GenericRewardType type, int amount, bool showAmount = false, Sprite icon = null, string name = null)
        {
            Type = type;
            Amount = amount;
            Icon = icon;
            Name = name;
            ShowAmount = showAmount;
        }
    }
}
