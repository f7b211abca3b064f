/*
 * Keeps the player's item stacks and a per-session tally of how many of each item are in use. The
 * four stack lists (room blocks, interiors, weapons, decorations) live in the save manager's
 * current inventory data. Every add and remove goes through two generic helpers that match stacks
 * with Equals, change quantities, refresh the inventory controller's cells when one exists, and
 * save. Merging removes the required count from a stack and adds one unit of its product through
 * those same helpers. Used counts sit in a separate dictionary of identifier lists:
 * IncrementUsedCount fills it, GetUsedCount and GetFirstAvailableBlockMaterial read it, and
 * ClearUsedCounts empties it.
 */
using UnityUtilities;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace SiegeCastles {
    public class InventoryManager : ImmortalSingletonBase<InventoryManager> {

        /// <summary>
        /// For each item type, the identifiers counted as in use, each carrying its own Used tally.
        /// Awake creates a list for four types, and the indexer throws KeyNotFoundException for any
        /// type without one.
        /// </summary>
        Dictionary<InventoryItemType, List<InventoryItemIdentifier>> _usedCounts;

        /// <summary>
        /// Ref to the inventory items in existence.
        /// </summary>
        [HideInInspector]
        public InventoryData InventoryData {
            get {
                // This is read on every access rather than cached, so every method here changes
                // whatever inventory data the save manager holds at that moment.
                return GenericManager<SaveLoadManager>.Instance.CurrentInventoryData;
            }
        }
        void Awake() {
            // A rejected duplicate instance returns here and never builds the used-count lists.
            if (!InitializeSingleton(this))
                return;

            _usedCounts = new Dictionary<InventoryItemType, List<InventoryItemIdentifier>>();
            _usedCounts[InventoryItemType.RoomBlockItem] = new List<InventoryItemIdentifier>();
            _usedCounts[InventoryItemType.InteriorItem] = new List<InventoryItemIdentifier>();
            _usedCounts[InventoryItemType.WeaponItem] = new List<InventoryItemIdentifier>();
            _usedCounts[InventoryItemType.DecorationItem] = new List<InventoryItemIdentifier>();
        }

        public int GetTotalItemCount() {
            int count = 0;

            // Sums raw stack quantities across all four lists without subtracting used counts, so
            // stacks of 3 and 2 give 5 however many are in use.
            count += InventoryData.Interiors.Sum(item => item.Quantity);
            count += InventoryData.Weapons.Sum(item => item.Quantity);
            count += InventoryData.RoomBlocks.Sum(item => item.Quantity);
            count += InventoryData.Decorations.Sum(item => item.Quantity);

            return count;
        }

        public void ClearUsedCounts() {
            // Empties each type's list but keeps the four keys, so later lookups still find a list
            // and report 0 until items are counted again.
            foreach (var item in _usedCounts) {
                item.Value.Clear();
            }
        }

        public int GetUsedCount(InventoryItemType type, InventoryItemIdentifier identifier) {
            // Identifiers are matched with Equals, not by reference, so an equal identifier from
            // another stack finds the same tallied entry.
            InventoryItemIdentifier usedItem = _usedCounts[type].Find(o => o.Equals(identifier));

            // Nothing recorded for this identifier means none of it is in use.
            if (usedItem == null) {
                return 0;
            }

            return usedItem.Used;
        }

        public void IncrementUsedCount(InventoryItemType type, InventoryItemIdentifier identifier) {
            InventoryItemIdentifier usedItem = _usedCounts[type].Find(o => o.Equals(identifier));

            // On first use, the caller's own identifier object is stored and its Used field
            // becomes the tally, so that instance is changed by this call and by later ones.
            if (usedItem == null) {
                _usedCounts[type].Add(identifier);
                usedItem = identifier;
            }

            usedItem.Used++;
        }

        public bool AnyUpgrades() {
            // True when at least one weapon stack reports an upgrade; false for an empty weapon
            // list.
            return InventoryData.Weapons.Exists(o => o.AnyUpgrade());
        }

        private void Update() {
            // Debug shortcuts that grant items through the normal add methods, so each grant also
            // sends analytics, refreshes cells and saves.
            if (Utility.GetDebugKeyDown("1")) {
                AddRoomBlock(1, BlockMaterial.WoodT1);
            }

            if (Utility.GetDebugKeyDown("2")) {
                AddRoomBlock(1, BlockMaterial.StoneT1);
            }

            if (Utility.GetDebugKeyDown("3")) {


                AddWeapon(1, 1, TowerTopArmStatus.Catapult);
                AddWeapon(1, 1, TowerTopArmStatus.Trebutchet);
                AddWeapon(1, 1, TowerTopArmStatus.Cannon);

                AddWeapon(10, 2, TowerTopArmStatus.Ballista);
                AddWeapon(10, 2, TowerTopArmStatus.Catapult);
                AddWeapon(10, 2, TowerTopArmStatus.Cannon);
                AddWeapon(10, 2, TowerTopArmStatus.Trebutchet);

            }

            if (Utility.GetDebugKeyDown("4")) {
                AddWeapon(1, 1, TowerTopArmStatus.Ballista);
            }

            if (Utility.GetDebugKeyDown("5")) {
                AddInterior(1, 1, RoomInterior.Footmen);
            }

            if (Utility.GetDebugKeyDown("6")) {
                AddInterior(1, 1, RoomInterior.ArcaneShield);
            }

            if (Utility.GetDebugKeyDown("7")) {
                AddRoomBlock(1, BlockMaterial.WoodT2);
            }

            if (Utility.GetDebugKeyDown("8")) {
                AddRoomBlock(1, BlockMaterial.StoneT2);
            }

            if (Utility.GetDebugKeyDown("9")) {
                AddRoomBlock(1, BlockMaterial.IronT1);
                AddRoomBlock(1, BlockMaterial.IronT2);
                AddRoomBlock(1, BlockMaterial.CrystalT1);
                AddRoomBlock(1, BlockMaterial.WoodT2);
            }

            if (Utility.GetDebugKeyDown("q")) {
                foreach (DecorationItemData item in ItemDataStore.Reference.DecorationItemData) {
                    AddDecoration(1, item.Tier, item.Decoration);
                }
            }
        }

        /// <summary>
        /// Only room block, interior and weapon stacks are merged, and other types skip the switch;
        /// the merge analytics call below runs for every stack.
        /// </summary>
        public void MergeItems(InventoryItem stack) {
            switch (stack.ItemType) {
                case InventoryItemType.RoomBlockItem:
                    RoomBlockInventoryItem blockStack = (RoomBlockInventoryItem)stack;
                    BlockMaterial newBlock = blockStack.GetMergeMaterial();
                    // The removal comes first, using the source stack's own merge count: a count
                    // of 3 takes 3 from the stack, dropping the stack if that empties it, before
                    // one unit of the product is added. Both steps pass false for cell refresh,
                    // though each still saves.
                    RemoveRoomBlock(blockStack.GetQuantityNeededForMerge(), blockStack.Material, false);
                    AddRoomBlock(1, newBlock, false);
                    break;
                case InventoryItemType.InteriorItem:
                    InteriorInventoryItem interiorStack = (InteriorInventoryItem)stack;
                    InteriorInventoryItem newInterior = interiorStack.GetMergeProduct();
                    RemoveInterior(interiorStack.GetQuantityNeededForMerge(), interiorStack, false);
                    AddInterior(1, newInterior.Tier, newInterior.Interior, false);
                    break;
                case InventoryItemType.WeaponItem:
                    WeaponInventoryItem weaponStack = (WeaponInventoryItem)stack;
                    WeaponInventoryItem newWeapon = weaponStack.GetMergeProduct();
                    RemoveWeapon(weaponStack.GetQuantityNeededForMerge(), weaponStack, false);
                    // The merged weapon is created with no upgrades and no name, whatever the
                    // source stack had.
                    AddWeapon(1, newWeapon.Tier, newWeapon.WeaponType, null, null, false);
                    break;
            }

            GenericManager<AnalyticsManager>.Instance.SendAnalyticsMerge(stack);
        }

        public void AddInteriorsUntilRequiredCount(RoomInterior interiorType, int tier, int count) {
            var existingInteriorItem = InventoryData.Interiors.FirstOrDefault(e => e.Interior == interiorType && e.Tier == tier);

            // With no existing stack, the null-conditional makes the subtraction null and ?? falls
            // back to the full count. A count of 5 with 3 held adds 2; with 6 held the result is
            // -1, so nothing is added.
            int actualMount = count - (existingInteriorItem?.Quantity) ?? count;

            if (actualMount > 0) {
                AddInterior(actualMount, tier, interiorType);
            }
        }

        public void AddDecorationsUntilRequiredCount(Decoration decoration, int tier, int count) {
            var existingDecorationItem = InventoryData.Decorations.FirstOrDefault(e => e.Decoration == decoration && e.Tier == tier);

            // Same top-up rule as for interiors, keyed on decoration and tier.
            int actualMount = count - (existingDecorationItem?.Quantity) ?? count;

            if (actualMount > 0) {
                AddDecoration(actualMount, tier, decoration);
            }
        }

        #region Adding and removing Inventory Items to and from the Inventory Data

        public void AddRoomBlock(int quantity, BlockMaterial material, bool updateExistingCells = true, bool save = true) {
            // Room blocks are always stored at tier 0, so their stacks differ only by material.
            RoomBlockInventoryItem item = new RoomBlockInventoryItem(quantity, 0, material);
            AddInventoryItem(item, InventoryData.RoomBlocks, updateExistingCells, save);
        }

        public void AddInterior(int quantity, int tier, RoomInterior interior, bool updateExistingCells = true, bool save = true) {
            InteriorInventoryItem item = new InteriorInventoryItem(quantity, tier, interior);
            AddInventoryItem(item, InventoryData.Interiors, updateExistingCells, save);
        }

        public WeaponInventoryItem AddWeapon(int quantity, int tier, TowerTopArmStatus weapon, int[] upgrades = null,
            string name = null, bool updateExistingCells = true, bool save = true) {
            WeaponInventoryItem item = new WeaponInventoryItem(quantity, tier, weapon, upgrades, name);

            // When the item merges into an existing stack, the returned item is the one passed in,
            // now carrying the stack's new total, not the stored stack itself.
            return AddInventoryItem(item, InventoryData.Weapons, updateExistingCells, save);
        }

        public void AddDecoration(int quantity, int tier, Decoration decoration, bool updateExistingCells = true, bool save = true) {
            DecorationInventoryItem item = new DecorationInventoryItem(quantity, tier, decoration);
            AddInventoryItem(item, InventoryData.Decorations, updateExistingCells, save);
        }

        public void RemoveRoomBlock(int quantity, BlockMaterial material, bool updateExistingCells = true) {
            // A throwaway item built only so that Equals can find the stored stack with this
            // material.
            RoomBlockInventoryItem item = new RoomBlockInventoryItem(quantity, 0, material);
            RemoveInventoryItem(item, quantity, InventoryData.RoomBlocks, updateExistingCells);
        }
        public void RemoveInterior(int quantity, InteriorInventoryItem item, bool updateExistingCells = true) {
            RemoveInventoryItem(item, quantity, InventoryData.Interiors, updateExistingCells);
        }
        public void RemoveWeapon(int quantity, WeaponInventoryItem item, bool updateExistingCells = true) {
            RemoveInventoryItem(item, quantity, InventoryData.Weapons, updateExistingCells);
        }
        public void RemoveDecoration(int quantity, int tier, Decoration decoration, bool updateExistingCells = true) {
            DecorationInventoryItem item = new DecorationInventoryItem(quantity, tier, decoration);
            RemoveInventoryItem(item, quantity, InventoryData.Decorations, updateExistingCells);
        }

        /// <summary>
        /// Scans stacks in list order and returns the first material whose quantity exceeds its
        /// used count, so 2 held with 2 used is skipped. Returns BlockMaterial.None when no stack
        /// has any free.
        /// </summary>
        public BlockMaterial GetFirstAvailableBlockMaterial() {
            foreach (RoomBlockInventoryItem room in InventoryData.RoomBlocks) {
                if (room.Quantity - GetUsedCount(InventoryItemType.RoomBlockItem, room.Identifier) > 0) {
                    return room.Material;
                }
            }

            return BlockMaterial.None;
        }

        private T AddInventoryItem<T>(T newItem, List<T> storedItems, bool updateExistingCells, bool save = true)
            where T : InventoryItem {

            // The gain is reported before any matching, so it is sent for merges into existing
            // stacks as well.
            GenericManager<AnalyticsManager>.Instance.SendAnalyticsInventoryItemGained(newItem.GetItemNameKey().ToString());

            foreach (T existingItem in storedItems) {
                // The first stored stack equal to the new item absorbs its quantity; the new item
                // itself is not stored.
                if (existingItem.Equals(newItem)) {
                    existingItem.Quantity += newItem.Quantity;

                    if (InventoryController.InvController && updateExistingCells) {
                        InventoryController.InvController.UpdateExistingCells();
                    }
                    if (save) {
                        GenericManager<SaveLoadManager>.Instance.Save();
                    }
                    // Writes the merged total back into the new item so the caller sees it: 3 held
                    // plus 2 added returns an item with quantity 5.
                    newItem.Quantity = existingItem.Quantity;
                    return newItem;
                }
            }

            // We didn't find a preexisting item with these settings in the player's inventory, so we add a new one

            storedItems.Add(newItem);

            // A brand-new stack always gets a new cell when a controller exists, regardless of
            // updateExistingCells.
            if (InventoryController.InvController) {
                InventoryController.InvController.AddNewCell(newItem, newItem.ItemType);
            }

            if (save) {
                GenericManager<SaveLoadManager>.Instance.Save();
            }

            return newItem;
        }

        private void RemoveInventoryItem<T>(T item, int quantity, List<T> storedItems, bool updateExistingCells)
            where T : InventoryItem {
            // Only the first equal stack is reduced; with no match nothing changes and no save
            // happens.
            foreach (T existingItem in storedItems) {

                if (existingItem.Equals(item)) {

                    // Quantity can go below zero here; a stack at or below zero is then dropped
                    // from the list.
                    existingItem.Quantity -= quantity;

                    if (existingItem.Quantity <= 0) {
                        // Removing inside the foreach only works because the method returns right
                        // after, before the enumerator moves on.
                        storedItems.Remove(existingItem);
                    }

                    if (InventoryController.InvController && updateExistingCells) {
                        InventoryController.InvController.UpdateExistingCells();
                    }

                    // Unlike adding, removal always saves.
                    GenericManager<SaveLoadManager>.Instance.Save();

                    return;
                }
            }

        }

        #endregion
    }
}
