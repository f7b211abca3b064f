/*
 * Describes one decoration stack by decoration and tier, and answers every name, description,
 * merge and data query by looking up that pair in ItemDataStore.
 */
using UnityUtilities;
using UnityEngine;

namespace SiegeCastles {
    [System.Serializable]
    public class DecorationInventoryItem : InventoryItem {

        public Decoration Decoration;

        public DecorationInventoryItem(int quantity, int tier, Decoration decoration, CastleGridCell gridCell = null)
            : base(quantity, tier, InventoryItemType.DecorationItem, gridCell) {
            this.Decoration = decoration;
            this.Tier = tier;

            // Used-count tracking matches on this identifier, which pairs the tier with the
            // decoration's enum value.
            Identifier = new InventoryItemIdentifier { Tier = tier, Type = (int)Decoration };
        }

        public override LocalizationKey GetItemDescriptionKey() {
            return ItemDataStore.Reference.DecorationData(Decoration, Tier).DescriptionKey;
        }
        public override LocalizationKey GetItemNameKey() {
            return ItemDataStore.Reference.DecorationData(Decoration, Tier).ItemNameKey;
        }
        public override bool GetMergeable() {
            return ItemDataStore.Reference.DecorationData(Decoration, Tier).Mergeable;
        }
        public override int GetQuantityNeededForMerge() {
            return ItemDataStore.Reference.DecorationData(Decoration, Tier).QuantityNeededForMerge;
        }
        public DecorationInventoryItem GetMergeProduct() {
            return ItemDataStore.Reference.DecorationData(Decoration, Tier).MergeProduct;
        }
        public override int GetItemHashCode() {
            // Packs decoration and tier into one number: decoration value 3 at tier 2 gives 302.
            // Pairs stay distinct while tier is between 0 and 99.
            return ((int)Decoration * 100) + Tier;
        }

        public override BaseItemData GetItemData() {
            return ItemDataStore.Reference.DecorationData(Decoration, Tier);
        }
    }
}
