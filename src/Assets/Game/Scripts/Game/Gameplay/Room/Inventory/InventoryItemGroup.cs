/*
 * Holds one category of inventory cells under its Group transform and keeps them ordered by power
 * score. Sort runs on the frame after enabling and whenever InventorySorting raises OnSort. It
 * detaches every cell, orders the cells by the stored Power sort order and reattaches them so that
 * sibling order matches. The owning InventoryItemView reads AnyActive to show or hide the group,
 * calls RebuildLayout after changes, and writes Index to remember the group's first position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace SiegeCastles
{
    public class InventoryItemGroup : MonoBehaviour
    {
        public ItemGroupType Type;
        public Transform Group;

        private ContentSizeFitter _fitter;
        private ContentSizeFitter Fitter
        {
            get
            {
                if(_fitter == null)
                {
                    _fitter = GetComponent<ContentSizeFitter>();
                }
                return _fitter;
            }
        }

        /// <summary>
        /// -1 means unset. The setter accepts a value only while _index is negative, so the first
        /// non-negative value written sticks and later writes are ignored.
        /// </summary>
        private int _index = -1;
        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                if(_index < 0)
                {
                    _index = value;
                }
            }
        }

        private void OnEnable()
        {
            InventorySorting.OnSort += Sort;
            StartCoroutine(Init());
        }
        private void OnDisable()
        {
            InventorySorting.OnSort -= Sort;
        }
        /// <summary>
        /// Delays the first sort by one frame, so it runs on the frame after enabling rather than
        /// inside OnEnable.
        /// </summary>
        private IEnumerator Init()
        {
            yield return null;
            Sort();
        }
        /// <summary>
        /// Turns the fitter off, forces an immediate layout rebuild of its RectTransform, then
        /// turns it back on. Does nothing if this object has no ContentSizeFitter.
        /// </summary>
        public void RebuildLayout()
        {
            if (Fitter != null)
            {
                Fitter.enabled = false;
                LayoutRebuilder.ForceRebuildLayoutImmediate(Fitter.transform as RectTransform);
                Fitter.enabled = true;
            }
        }
        public void Sort()
        {
            if (Group.childCount > 1)
            {
                List<InventoryCellController> temp = new List<InventoryCellController>();
                // Walks the children from last to first, so detaching one does not shift the
                // indices still to be visited. The Reverse afterwards restores the original
                // sibling order in the list.
                for (int i = Group.childCount - 1; i >= 0; i--)
                {
                    Transform child = Group.GetChild(i);
                    InventoryCellController buttonController = child.GetComponent<InventoryCellController>();
                    temp.Add(buttonController);
                    child.parent = null;
                }
                temp.Reverse();

                // Sorts only when some neighbouring pair is out of the wanted order; a list that
                // is already in order is left as it is. For Descend it sorts ascending by power
                // and then reverses.
                if (InventorySorting.GetSortOrder(SortType.Power) == SortOrder.Descend)
                {
                    for (int index = 0; index < temp.Count - 1; index++)
                    {
                        if (temp[index].GetPowerScoreCost() < temp[index + 1].GetPowerScoreCost())
                        {
                            temp.Sort((t1, t2) => t1.GetPowerScoreCost().CompareTo(t2.GetPowerScoreCost()));
                            temp.Reverse();
                            break;
                        }
                    }
                }
                else if (InventorySorting.GetSortOrder(SortType.Power) == SortOrder.Ascend)
                {
                    for (int index = 0; index < temp.Count - 1; index++)
                    {
                        if (temp[index].GetPowerScoreCost() > temp[index + 1].GetPowerScoreCost())
                        {
                            temp.Sort((t1, t2) => t1.GetPowerScoreCost().CompareTo(t2.GetPowerScoreCost()));
                            break;
                        }
                    }
                }

                // Reattaching in list order appends each cell as the last child, so the sibling
                // order becomes the list order.
                for (int i = 0; i < temp.Count; i++)
                {
                    temp[i].transform.parent = Group;
                }
            }
        }
        /// <summary>
        /// Checks activeSelf rather than activeInHierarchy, so it reports the cells' own flags even
        /// while this group object is inactive. Returns false when there are no children.
        /// </summary>
        public bool AnyActive()
        {
            for (int i = 0; i < Group.childCount; i++)
            {
                if (Group.GetChild(i).gameObject.activeSelf)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
