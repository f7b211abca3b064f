/*
 * Holds the tiles for one weapon type inside the popup, and Type is the key WorkshopItemPopup
 * files it under. Tiles are cloned from the _item template under _group and tracked in _items, and
 * each lookup matches by inventory Identifier. After an insert, Rebuild forces the layout to
 * resize. Sorting reorders the child transforms by power and then by tier, and SetActive hides the
 * group when _group has no children.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace SiegeCastles
{
    [RequireComponent(typeof(ContentSizeFitter))]
    public class WorkshopItemGroup : MonoBehaviour
    {
        [SerializeField] private WorkshopItem _item;
        public TowerTopArmStatus Type;
        [SerializeField] private Transform _group;
        
        public ContentSizeFitter SizeFitter
        {
            get
            {
                if (_sizeFitter == null)
                {
                    _sizeFitter = GetComponent<ContentSizeFitter>();
                }
                return _sizeFitter;
            }
        }
         
        List<WorkshopItem>  _items = new List<WorkshopItem>();
        private ContentSizeFitter _sizeFitter;

        public WorkshopItem Insert(WeaponInventoryItem inventoryItem, bool isLocked = false)
        {
            WorkshopItem item = Instantiate(_item);
            // worldPositionStays false keeps the template's local layout values under the new
            // parent.
            item.transform.SetParent(_group, false);
            item.SetData(inventoryItem, isLocked);

            _items.Add(item);
            
            return item;
        }

        public WorkshopItem GetItem(WeaponInventoryItem inventoryItem)
        {
            // Matches by Identifier rather than by reference, so a fresh data object for the same
            // weapon still finds its tile; the result is null when absent.
            return _items.Find(o => o.ItemData.Identifier.Equals(inventoryItem.Identifier));
        }

        public bool Exists(WeaponInventoryItem inventoryItem)
        {
            return _items.Exists(o => o.ItemData.Identifier.Equals(inventoryItem.Identifier));
        }
        
        public bool Remove(WeaponInventoryItem inventoryItem)
        {
            WorkshopItem item = _items.Find(o => o.ItemData.Identifier.Equals(inventoryItem.Identifier));
            if(item != null)
            {
                _items.Remove(item);
                // Destroy takes effect at the end of the frame, so _group.childCount still counts
                // this tile until then.
                Destroy(item.gameObject);
                return true;
            }
            return false;
        }
        
        public void Refresh(WeaponInventoryItem inventoryItem, bool isLocked = false)
        {
            WorkshopItem item = _items.Find(o => o.ItemData.Identifier.Equals(inventoryItem.Identifier));
            if(item != null)
            {
                item.Refresh(isLocked);
            }
        }
        
        public void Rebuild()
        {
            if (SizeFitter != null)
            {
                // Turning the fitter off, recomputing and forcing an immediate rebuild before
                // turning it back on makes the new size apply this frame rather than at the next
                // layout pass.
                SizeFitter.enabled = false;
                SizeFitter.SetLayoutVertical();
                LayoutRebuilder.ForceRebuildLayoutImmediate(SizeFitter.transform as RectTransform);
                SizeFitter.enabled = true;
            }
        }
        
        public void Sorting()
        {
            if (_group.childCount > 1)
            {
                List<WorkshopItem> items = new List<WorkshopItem>();
                // Children are detached from last to first so the indices stay valid, and Reverse
                // then restores their original order. Every child is expected to carry a
                // WorkshopItem.
                for (int i = _group.childCount - 1; i >= 0; i--)
                {
                    Transform child = _group.GetChild(i);
                    WorkshopItem item = child.GetComponent<WorkshopItem>();
                    items.Add(item);
                    child.parent = null;
                }
                items.Reverse();

                for (int i = 0; i < items.Count - 1; i++)
                {
                    // Sorts by ascending power only when some neighbouring pair is out of order;
                    // for example, powers 50 then 30 trigger it.
                    if (items[i].ItemData.GetPowerScore() > items[i + 1].ItemData.GetPowerScore())
                    {
                        items.Sort((t1, t2) => t1.ItemData.GetPowerScore().CompareTo(t2.ItemData.GetPowerScore()));
                        break;
                    }
                }
                
                for (int i = 0; i < items.Count - 1; i++)
                {
                    // Then sorts by ascending tier, again only if needed, so tier becomes the main
                    // order.
                    if (items[i].ItemData.Tier > items[i + 1].ItemData.Tier)
                    {
                        items.Sort((t1, t2) => t1.ItemData.Tier.CompareTo(t2.ItemData.Tier));
                        break;
                    }
                }

                for (int i = 0; i < items.Count; i++)
                {
                    // Reattaching appends each child last, so the sibling order follows the list.
                    items[i].transform.parent = _group;
                }
            }
        }

        public void SetActive()
        {
            if (_group.childCount > 0)
            {
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
