/*
 * Lays out the inventory as a column of InventoryItemGroup children, one per ItemGroupType.
 * AddItem places each cell under the group for its item's ItemGroup. Sort orders the groups by the
 * stored Type sort order, and Group shows or hides cells and groups for the current grouping mode.
 * UpdateActiveStates and RebuildLayout refresh visibility and layout. While enabled it listens to
 * InventorySorting.OnSort and InventoryGrouping.OnGroup, and on the frame after enabling it runs
 * Sort and then Group once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace SiegeCastles
{
    public class InventoryItemView : MonoBehaviour
    {
        private Dictionary<ItemGroupType, InventoryItemGroup> _groups;
        /// <summary>
        /// Built once, on first access, from the direct children that carry an InventoryItemGroup;
        /// groups added later are not picked up. Dictionary.Add throws if two children share a
        /// Type.
        /// </summary>
        public Dictionary<ItemGroupType, InventoryItemGroup> Groups
        {
            get
            {
                if(_groups == null)
                {
                    _groups = new Dictionary<ItemGroupType, InventoryItemGroup>();
                    foreach(Transform child in transform)
                    {
                        InventoryItemGroup group = child.GetComponent<InventoryItemGroup>();
                        if(group != null)
                        {
                            _groups.Add(group.Type, group);
                        }
                    }
                }
                return _groups;
            }
        }

        private ContentSizeFitter _fitter;
        private ContentSizeFitter Fitter
        {
            get
            {
                if (_fitter == null)
                {
                    _fitter = GetComponent<ContentSizeFitter>();
                }
                return _fitter;
            }
        }

        /// <summary>
        /// Holds the data of the last item passed to AddItem.
        /// </summary>
        private BaseItemData itemData;

        private void OnEnable()
        {
            InventorySorting.OnSort += Sort;
            InventoryGrouping.OnGroup += Group;
            StartCoroutine(Init());
        }
        private void OnDisable()
        {
            InventorySorting.OnSort -= Sort;
            InventoryGrouping.OnGroup -= Group;
        }
        private IEnumerator Init()
        {
            yield return null;
            Sort();
            Group();
        }
        /// <summary>
        /// A cell whose ItemGroup has no matching child group is left where it is. SetParent with
        /// false keeps the cell's local position, rotation and scale under the new parent.
        /// </summary>
        public void AddItem(InventoryCellController icc)
        {
            itemData = icc.ItemData.GetItemData();

            if (Groups.ContainsKey(itemData.ItemGroup))
            {
                icc.transform.SetParent(Groups[itemData.ItemGroup].Group, false);
            }
        }
        /// <summary>
        /// Runs only while this object's own active flag is set. A group is shown when at least one
        /// of its cells is active, and hidden when it is empty or all its cells are inactive. Each
        /// group is then rebuilt and re-sorted by power, and finally this view rebuilds and
        /// re-sorts the groups.
        /// </summary>
        public void UpdateActiveStates()
        {
            if (gameObject.activeSelf)
            {
                foreach (InventoryItemGroup group in Groups.Values)
                {
                    if (group.Group.childCount > 0)
                    {
                        if (group.AnyActive())
                        {
                            group.gameObject.SetActive(true);
                        }
                        else
                        {
                            group.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        group.gameObject.SetActive(false);
                    }
                    group.RebuildLayout();
                    group.Sort();
                }
                RebuildLayout();
                Sort();
            }
        }
        public void RebuildLayout()
        {
            if(Fitter != null)
            {
                Fitter.enabled = false;
                LayoutRebuilder.ForceRebuildLayoutImmediate(Fitter.transform as RectTransform);
                Fitter.enabled = true;
            }
        }
        public void Sort()
        {
            if (transform.childCount > 1)
            {
                List<InventoryItemGroup> temp = new List<InventoryItemGroup>();
                // Children are detached from last to first. Each group's Index records its sibling
                // position the first time this runs and keeps it afterwards, because the Index
                // setter accepts only the first value.
                for (int i = transform.childCount - 1; i >= 0; i--)
                {
                    Transform child = transform.GetChild(i);
                    InventoryItemGroup itemCell = child.GetComponent<InventoryItemGroup>();
                    temp.Add(itemCell);
                    child.SetParent(null);
                    itemCell.Index = i;
                }
                temp.Reverse();

                // Groups are only ever reversed, not sorted. If any neighbouring pair is out of
                // the wanted Index order, the whole list is flipped. For example, Indexes 0,1,2
                // with Descend: 0<1 is found, giving 2,1,0. Ascend on 2,1,0 gives 0,1,2 again.
                if (InventorySorting.GetSortOrder(SortType.Type) == SortOrder.Descend)
                {
                    for (int index = 0; index < temp.Count - 1; index++)
                    {
                        if (temp[index].Index < temp[index + 1].Index)
                        {
                            temp.Reverse();
                            break;
                        }
                    }
                }
                else if (InventorySorting.GetSortOrder(SortType.Type) == SortOrder.Ascend)
                {
                    for (int index = 0; index < temp.Count - 1; index++)
                    {
                        if (temp[index].Index > temp[index + 1].Index)
                        {
                            temp.Reverse();
                            break;
                        }
                    }
                }

                // SetParent appends each group as the last child, so sibling order follows the
                // list.
                for (int i = 0; i < temp.Count; i++)
                {
                    temp[i].transform.SetParent(transform);
                }
            }
        }
        /// <summary>
        /// In Upgraded mode, weapon cells whose item has no upgrade are hidden and those with an
        /// upgrade are shown; other cell types keep their current state. In any other mode every
        /// cell is shown.
        /// </summary>
        public void Group()
        {
            foreach (InventoryItemGroup group in Groups.Values)
            {
                for (int i = 0; i < group.Group.childCount; i++)
                {
                    Transform child = group.Group.GetChild(i);
                    if (InventoryGrouping.GroupType == GroupType.Upgraded)
                    {
                        InventoryCellController icc = child.GetComponent<InventoryCellController>();
                        if (icc.ItemData.ItemType == InventoryItemType.WeaponItem)
                        {
                            WeaponInventoryItem weapon = (WeaponInventoryItem)icc.ItemData;
                            if (!weapon.AnyUpgrade())
                            {
                                child.gameObject.SetActive(false);
                            }
                            else
                            {
                                child.gameObject.SetActive(true);
                            }
                        }
                    }
                    else
                    {
                        child.gameObject.SetActive(true);
                    }

                    // Group visibility and layout are recomputed after each cell, inside the loop,
                    // so a group with no cells is not touched here.
                    if (group.AnyActive())
                    {
                        group.gameObject.SetActive(true);
                    }
                    else
                    {
                        group.gameObject.SetActive(false);
                    }

                    group.RebuildLayout();
                }
            }
            // After the groups are done, this view and the whole inventory controller are rebuilt
            // so that their sizes follow the new visibility.
            RebuildLayout();
            InventoryController.InvController.RebuildLayout();
        }
    }
}
