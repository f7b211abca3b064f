/*
 * Flips the sort order of the current sort type between ascending and descending. Its index
 * mirrors InventorySorting.SortOrder, which holds the order stored for whichever SortType is
 * current. A click advances the index, shows the matching icon and passes the order to
 * InventorySorting.Sort, which stores it and raises OnSort. The button also listens to OnSort, so
 * a change of sort type, which brings in a different stored order, resyncs it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace SiegeCastles
{
    [RequireComponent(typeof(Button))]
    public class InventoryOrdersButton : MonoBehaviour
    {
        public SortOrder SortOrder => _sortOrders[index];

        private readonly SortOrder[] _sortOrders = { SortOrder.Ascend, SortOrder.Descend };
        private int index = 0;

        private Button _button;
        private void Awake()
        {
            _button = GetComponent<Button>();
        }
        private void OnEnable()
        {
            _button.onClick.AddListener(OnClick);

            InventorySorting.OnSort += Test;

            Init();
            Show();
        }
        private void OnDisable()
        {
            _button.onClick.RemoveListener(OnClick);

            InventorySorting.OnSort -= Test;
        }
        /// <summary>
        /// Stored values other than Ascend and Descend leave index unchanged.
        /// </summary>
        private void Init()
        {
            switch (InventorySorting.SortOrder)
            {
                case SortOrder.Ascend:
                    index = 0;
                    break;
                case SortOrder.Descend:
                    index = 1;
                    break;
            }
        }
        private void Next()
        {
            index++;
            if (index > _sortOrders.Length - 1)
            {
                index = 0;
            }
        }
        private void Sort()
        {
            InventorySorting.Sort(SortOrder);
        }
        /// <summary>
        /// Expects at least two children: child 0 is shown for Ascend and child 1 for Descend.
        /// </summary>
        private void Show()
        {
            switch (SortOrder)
            {
                case SortOrder.Ascend:
                    transform.GetChild(0).gameObject.SetActive(true);
                    transform.GetChild(1).gameObject.SetActive(false);
                    break;
                case SortOrder.Descend:
                    transform.GetChild(0).gameObject.SetActive(false);
                    transform.GetChild(1).gameObject.SetActive(true);
                    break;
            }
        }
        /// <summary>
        /// Runs on every OnSort, including the one this button's own click raises. In that case the
        /// stored order already equals SortOrder, so nothing happens.
        /// </summary>
        private void Test()
        {
            if(InventorySorting.SortOrder != SortOrder)
            {
                Init();
                Show();
            }
        }
        private void OnClick()
        {
            Next();
            Show();
            Sort();
        }
    }
}
