/*
 * Keeps the inventory grouping mode in PlayerPrefs under a fixed key. Group stores a new mode
 * first and then raises the static OnGroup event, so listeners read the new value.
 */
using UnityEngine;
namespace SiegeCastles
{
    public class InventoryGrouping : MonoBehaviour
    {
        public static System.Action OnGroup;

        private const string GROUP_TYPE = "group_type";
        private const int DEFAULT_GROUP_TYPE = 1;

        public static GroupType GroupType
        {
            get => (GroupType)PlayerPrefs.GetInt(GROUP_TYPE, DEFAULT_GROUP_TYPE);
            set => PlayerPrefs.SetInt(GROUP_TYPE, (int)value);
        }
        public static void Group(GroupType groupType)
        {
            GroupType = groupType;
            OnGroup?.Invoke();
        }
    }
}
