namespace SiegeCastles
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityUtilities;

    /// <summary>
    /// Controls specific item grouping in store. Keeps items (indexes) since last refresh.
    /// </summary>
    public class StoreItemGroup : MonoBehaviour
    {
        /// <summary>
        /// Number of items in this group
        /// </summary>
        [SerializeField]
        private int _count;

        /// <summary>
        /// Selection timer in hours. Every time timer is out - group will be randomized.
        /// </summary>
        [SerializeField]
        [Tooltip("value in hours")]
        private int _timer;

        [SerializeField]
        private List<GameObject> _items;

        /// <summary>
        /// Stored in the save data under one shared field, so every group reads and writes the same
        /// index list and start time.
        /// </summary>
        private List<int> Indexes
        {
            get
            {
                return SaveLoadManager.Instance.CurrentStoreData.DecorationItemIndexes;
            }

            set
            {
                SaveLoadManager.Instance.CurrentStoreData.DecorationItemIndexes = value;
            }
        }

        private void OnEnable()
        {
            // Refresh runs first so the items activated reflect a pick made on this enable.
            Reffresh();
            Activate();
        }

        /// <summary>
        /// checks if current timer has ended and picks new items
        /// </summary>
        public void Reffresh()
        {
            DateTime now = TimeManager.GetCurrentTime();
            DateTime lastPickTime = SaveLoadManager.Instance.CurrentStoreData.DecorationItemStartTime;
            // Time left until the pick is _timer hours old; zero or less means it has expired.
            // With a pick at 10:00 and _timer 24, a new pick happens from 10:00 the next day.
            TimeSpan timeDelta = lastPickTime.AddHours(_timer) - now;

            if (timeDelta <= TimeSpan.Zero)
            {
                // The new period starts now, not at the old expiry, so time spent away never
                // triggers more than one re-pick.
                SaveLoadManager.Instance.CurrentStoreData.DecorationItemStartTime = now;
                Randomize();
            }
        }

        /// <summary>
        /// Picks random indexes from items of that group
        /// </summary>
        public void Randomize()
        {
            List<int> pool = new List<int>();

            for (int i = 0; i < _items.Count; i++)
            {
                // Previously shown indexes are excluded, so consecutive picks never overlap. With
                // 5 items, _count 3 and {0,1,2} shown last, only {3,4} remain and just 2 items
                // appear.
                if (!Indexes.Contains(i))
                {
                    pool.Add(i);
                }
            }

            pool.Shuffle();

            Indexes = pool.GetRange(0, Mathf.Min(_count, pool.Count));
        }

        public void Activate()
        {
            for (int i = 0; i < _items.Count; i++)
            {
                if (Indexes.Contains(i))
                {
                    _items[i].SetActive(true);
                }
                else
                {
                    _items[i].SetActive(false);
                }
            }
        }
    }
}
