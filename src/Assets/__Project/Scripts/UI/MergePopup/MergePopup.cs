/*
 * Drives the merge window for the inventory item currently selected in the inventory controller.
 * Open checks that enough unused copies exist, flags the merge state and calls Load. Load shows
 * the merge product in the result slot, the source item in every merge slot, and the scrap
 * refunded for weapon upgrades. Merge spends the items, saves the castle, pays the refund and
 * fires the animator; while an animation runs, the same call instead skips or claims through
 * tagged animator states. Ready swaps in the final result art, and Close undoes what Open set.
 */
using DG.Tweening;
using SiegeCastles;
using UnityEngine;
using UnityEngine.Assertions;

namespace SiegeCastles
{
    public class MergePopup : MonoBehaviour
    {
        /// <summary>
        /// This is read again on every access, so the popup acts on whichever cell is selected now,
        /// not on the one selected when the popup opened.
        /// </summary>
        InventoryCellController CurrentlySelectedItem { get { return InventoryController.InvController.CurrentlySelectedItem; } } 
        /// <summary>
        /// Layer 0 must be in a state tagged Idle, so no merge starts mid-animation, and the stack
        /// must hold enough unused copies.
        /// </summary>
        public bool MergeIsPossible { get { return _animator.GetCurrentAnimatorStateInfo(0).IsTag("Idle") && MergeIsPossibleInStack(); } }

        /// <summary>
        /// Taken from this object in Awake. Open activates the object before using the animator,
        /// which makes sure Awake has run.
        /// </summary>
        Animator _animator;

        [SerializeField]
        ResultSlot _resultSlot;
        [SerializeField]
        MergeSlot[] _mergeSlots;
        [SerializeField]
        ScrapDisplay _scrapDisplay; // This one isn't activated in the inspector, so it's being activated when the item is loaded

        int _scrapRefund;                       // Used for archetype refund
        public bool IsReady;                    // Used to cancel if merge isn't ready and to update the result text

        void Awake()
        {
            _animator = GetComponent<Animator>();
        }

        // This one updates the MergeButton interactiveness accordingly
        public bool MergeIsPossibleInStack()
        {
            if (CurrentlySelectedItem != null)
            {
                InventoryItem itemData = CurrentlySelectedItem.ItemData;
                // Only copies not already in use count. Example: Quantity 5 and UsedCount 2 leave
                // 3 copies, so a merge needing 3 is allowed and one needing 4 is not. Items that
                // are not mergeable always fail.
                if (itemData.GetMergeable() == false || (itemData.Quantity - CurrentlySelectedItem.UsedCount) < itemData.GetQuantityNeededForMerge())
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }

        // Opens the window and resets it
        public void Open()
        {
            // Reset even when the merge is not possible and the window stays closed.
            IsReady = false;

            // Updates the MergeButton interactiveness accordingly
            if (MergeIsPossibleInStack())
            {
                gameObject.SetActive(true);
                StateManager.Instance.MergeState = true;
                _animator.SetBool("CanMerge", true);
                // Puts the animator parameters back to their starting values for a fresh merge.
                _animator.SetInteger("GeneralIntOne", 0);

                // Room merge icons on the castle stay hidden while the window is open; Close shows
                // them again.
                CastleBuildManager.Instance.Castle.ToggleRoomMergeIcons(false);
                Load();
            }
        }

        // Loads the data and refreshes the window
        public void Load()
        {
            if (CurrentlySelectedItem != null)
            {
                // Handles the merge result
                switch (CurrentlySelectedItem.ItemData.ItemType)
                
                {
                    // For room blocks the result comes from the merge material rather than from a
                    // product item, so the score is that material's block cost.
                    case InventoryItemType.RoomBlockItem:
                        {
                            RoomBlockInventoryItem clicked = (RoomBlockInventoryItem)CurrentlySelectedItem.ItemData;
                            BlockMaterial material = clicked.GetMergeMaterial();
                            _resultSlot.SetIcon(ItemDataStore.Reference.RoomBlockSprite(material, true));
                            _resultSlot.SetScore(ItemDataStore.Reference.RoomBlockData(material).PowerScoreCost);
                            break;
                        }
                    case InventoryItemType.InteriorItem:
                        {
                            InteriorInventoryItem clicked = ((InteriorInventoryItem)CurrentlySelectedItem.ItemData).GetMergeProduct();
                            _resultSlot.SetIcon(ItemDataStore.Reference.InteriorSprite(clicked.Interior, clicked.Tier, true));
                            _resultSlot.SetScore(ItemDataStore.Reference.InteriorData(clicked.Interior, clicked.Tier).PowerScoreCost);
                            break;
                        }
                    case InventoryItemType.WeaponItem:
                        {
                            WeaponInventoryItem clicked = ((WeaponInventoryItem)CurrentlySelectedItem.ItemData).GetMergeProduct();
                            _resultSlot.SetIcon(ItemDataStore.Reference.WeaponSprite(clicked.WeaponType, clicked.Tier, true));
                            _resultSlot.SetScore(ItemDataStore.Reference.WeaponData(clicked.WeaponType, clicked.Tier).GetPowerScore(clicked.Upgrades));
                            break;
                        }
                }

                // When nothing is selected this whole block is skipped and the previous refund
                // value stays.
                _scrapRefund = 0;   // Initialized here since this is the only place unset

                // Handles the merge slots
                for(int i = 0; i < _mergeSlots.Length; i++)
                {
                    switch (CurrentlySelectedItem.ItemData.ItemType)
                    {
                        case InventoryItemType.RoomBlockItem:
                            {
                                RoomBlockInventoryItem clicked = (RoomBlockInventoryItem)CurrentlySelectedItem.ItemData;
                                _mergeSlots[i].SetIcon(ItemDataStore.Reference.RoomBlockSprite(clicked.Material, false));
                                _mergeSlots[i].SetScore(ItemDataStore.Reference.RoomBlockData(clicked.Material).PowerScoreCost);
                                // Room blocks and interiors have no upgrades to show, so the
                                // archetype display gets null.
                                _mergeSlots[i].SetArchetypes(null);
                                break;
                            }
                        case InventoryItemType.InteriorItem:
                            {
                                InteriorInventoryItem clicked = (InteriorInventoryItem)CurrentlySelectedItem.ItemData;
                                _mergeSlots[i].SetIcon(ItemDataStore.Reference.InteriorSprite(clicked.Interior, clicked.Tier, false));
                                _mergeSlots[i].SetScore(ItemDataStore.Reference.InteriorData(clicked.Interior, clicked.Tier).PowerScoreCost);
                                _mergeSlots[i].SetArchetypes(null);
                                break;
                            }
                        case InventoryItemType.WeaponItem:
                            {
                                WeaponInventoryItem clicked = (WeaponInventoryItem)CurrentlySelectedItem.ItemData;
                                _mergeSlots[i].SetIcon(ItemDataStore.Reference.WeaponSprite(clicked.WeaponType, clicked.Tier, false));
                                _mergeSlots[i].SetScore(ItemDataStore.Reference.WeaponData(clicked.WeaponType, clicked.Tier).GetPowerScore(clicked.Upgrades));
                                // The refund adds up once per slot. Example: with two slots and
                                // UpgradesToScrap returning 40 for the item's upgrades, the refund
                                // is 80.
                                _scrapRefund += UpgradeFormulas.UpgradesToScrap(clicked.GetItemData().BaseUpgradeCost, clicked.Upgrades);
                                _mergeSlots[i].SetArchetypes(clicked.Upgrades);
                                break;
                            }
                    }
                }

                // Visibility control based on whether refund is possible or not
                if (_scrapRefund > 0)
                {
                    // A refund of zero hides the scrap line, which is always the case for room
                    // block and interior merges.
                    _scrapDisplay.Show(_scrapRefund);
                }
                else
                {
                    _scrapDisplay.Hide();
                }
            }

            // Runs whether or not an item is selected.
            CastleBuildManager.Instance.Castle.UpdateGridStatus();
        }

        // Merges the items and saves the castle
        public void Merge()
        {
            // Repeats the MergeIsPossible check so that a click during an animation falls through
            // to the skip and claim handling below.
            if (_animator.GetCurrentAnimatorStateInfo(0).IsTag("Idle") && MergeIsPossibleInStack())
            {
                InventoryManager.Instance.MergeItems(CurrentlySelectedItem.ItemData);
                CastleSaveLoader.Instance.SaveCastleToPlayerManager(PlayerManager.Instance.PlayerData.CurrentCastleBlueprint,
                                                                    CastleBuildManager.Instance.Castle.Y_XRoomGrid,
                                                                    CastleBuildManager.Instance.Castle.CastleDirection);

                // The refund paid is the one computed by the last Load, so Load must have run for
                // this selection.
                if (_scrapRefund > 0)
                {
                    ResourceManager.Instance.AddResource(ResourceType.Scrap, _scrapRefund, "Purchase", "ScrapRefund");
                }

                // The trigger moves the animator out of Idle, which blocks further merges until it
                // returns.
                _animator.SetTrigger("Merge");
            }
            else
            {
                if(_animator.GetCurrentAnimatorStateInfo(0).IsTag("MergeActivated"))
                {
                    // A click while the merge animation plays skips it.
                    _animator.SetTrigger("Skip");
                    return;
                }
                if(_animator.GetCurrentAnimatorStateInfo(0).IsTag("Inspect"))
                {
                    // A click in the inspect state claims the result. CanMerge is refreshed from
                    // the now smaller stack so the animator knows whether another merge can
                    // follow. Any other state falls through with no effect.
                    _animator.SetTrigger("Claim");
                    _animator.SetBool("CanMerge", MergeIsPossibleInStack());
                    return;
                }
            }
        }

        // Sets the result slot to ready (for cancellation)
        public void Ready()
        {
            // Replaces the result icon with the variant drawn with false; room blocks also get a
            // glow chosen by the product's rarity number. IsReady is set only when an item is
            // selected.
            if (CurrentlySelectedItem != null)
            {
                switch (CurrentlySelectedItem.ItemData.ItemType)
                {
                    case InventoryItemType.RoomBlockItem:
                    {
                        RoomBlockInventoryItem clicked = (RoomBlockInventoryItem)CurrentlySelectedItem.ItemData;
                        BlockMaterial material = clicked.GetMergeMaterial();
                        _resultSlot.SetIcon(ItemDataStore.Reference.RoomBlockSprite(material, false));

                        RoomBlockItemData mergeData = CurrentlySelectedItem.ItemData.GetMergeProductRoomBlockItemData();
                        _resultSlot.SetGlow(ItemDataStore.Reference.GlowSprite((int)mergeData.Rarity));
                        break;
                    }
                    case InventoryItemType.InteriorItem:
                    {
                        InteriorInventoryItem clicked = ((InteriorInventoryItem)CurrentlySelectedItem.ItemData).GetMergeProduct();
                        _resultSlot.SetIcon(ItemDataStore.Reference.InteriorSprite(clicked.Interior, clicked.Tier, false));
                        break;
                    }
                    case InventoryItemType.WeaponItem:
                    {
                        WeaponInventoryItem clicked = ((WeaponInventoryItem)CurrentlySelectedItem.ItemData).GetMergeProduct();
                        _resultSlot.SetIcon(ItemDataStore.Reference.WeaponSprite(clicked.WeaponType, clicked.Tier, false));
                        break;
                    }
                }
                IsReady = true;
            }
            // The inventory cells are refreshed in either case so they show current counts.
            InventoryController.InvController.UpdateExistingCells();
        }

        // Closes the window and resets
        public void Close()
        {
            // Reverses Open: hides the window, clears the merge state, shows the room merge icons
            // again and refreshes the grid and the cells.
            gameObject.SetActive(false);
            StateManager.Instance.MergeState = false;

            CastleBuildManager.Instance.Castle.ToggleRoomMergeIcons(true);
            CastleBuildManager.Instance.Castle.UpdateGridStatus();
            InventoryController.InvController.UpdateExistingCells();
            IsReady =false;
        }
    }
}
