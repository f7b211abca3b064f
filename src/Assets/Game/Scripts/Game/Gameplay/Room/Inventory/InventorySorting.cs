/*
 * Stores the inventory sort type, and one sort order per type, in PlayerPrefs. It raises the
 * static OnSort event after either value is changed through Sort. SortOrder reads and writes the
 * order kept for whichever SortType is stored, so switching type brings back that type's previous
 * order.
 */
using UnityEngine;
namespace SiegeCastles
{
    public class InventorySorting
    {
        public static System.Action OnSort;

        private const string SORT_TYPE = "sort_type";
        private const string SORT_ORDER_1 = "sort_order_1";
        private const string SORT_ORDER_2 = "sort_order_2";
        private const int DEFAULT_SORT_TYPE = 1;
        private const int DEFAULT_SORT_ORDER = 1;

        public static SortType SortType
        {
            get => (SortType)PlayerPrefs.GetInt(SORT_TYPE, DEFAULT_SORT_TYPE);
            set => PlayerPrefs.SetInt(SORT_TYPE, (int)value);
        }
        public static SortOrder SortOrder
        {
            get => GetSortOrder(SortType);
            set
            {
                // Sort types other than Type and Power have no key, so setting an order for them
                // stores nothing.
                switch(SortType)
                {
                    case SortType.Type:
                        PlayerPrefs.SetInt(SORT_ORDER_1, (int)value);
                        break;
                    case SortType.Power:
                        PlayerPrefs.SetInt(SORT_ORDER_2, (int)value);
                        break;
                }
            }
        }
        public static SortOrder GetSortOrder(SortType sortType)
        {
            switch (sortType)
            {
                case SortType.Type:
                    return (SortOrder)PlayerPrefs.GetInt(SORT_ORDER_1, DEFAULT_SORT_ORDER);
                case SortType.Power:
                    return (SortOrder)PlayerPrefs.GetInt(SORT_ORDER_2, DEFAULT_SORT_ORDER);
                // Unknown sort types report Ascend without reading PlayerPrefs.
                default:
                    return SortOrder.Ascend;
            }
        }
        /// <summary>
        /// Both overloads store the value first and invoke OnSort after it, so listeners read the
        /// new value.
        /// </summary>
        public static void Sort(SortType sortType)
        {
            SortType = sortType;
            OnSort?.Invoke();
        }
        public static void Sort(SortOrder sortOrder)
        {
            SortOrder = sortOrder;
            OnSort?.Invoke();
        }
    }
}
