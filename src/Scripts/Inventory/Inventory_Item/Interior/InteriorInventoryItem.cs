/*
 * Describes one room-interior stack by interior type and tier, and looks up most answers for that
 * pair in ItemDataStore. Its description method fetches the translated template and fills the
 * placeholders with stats chosen per interior type. Garrison units draw their stats from trooper
 * data, and the other interiors draw theirs from the interior's own item data. Each template's
 * placeholder order must therefore match the argument order used here.
 */
using UnityUtilities;
using UnityEngine;

namespace SiegeCastles {
    [System.Serializable]
    public class InteriorInventoryItem : InventoryItem {

        public RoomInterior Interior;
        
        public InteriorInventoryItem(int quantity, int tier, RoomInterior interior, CastleGridCell gridCell = null)
            : base(quantity, tier, InventoryItemType.InteriorItem, gridCell) {
            this.Interior = interior;
            this.Tier = tier;

            // Used-count tracking matches on this identifier, which pairs the tier with the
            // interior's enum value.
            Identifier = new InventoryItemIdentifier { Tier = tier, Type = (int)this.Interior };
        }

        public override LocalizationKey GetItemDescriptionKey() {
            return ItemDataStore.Reference.InteriorData(Interior, this.Tier).DescriptionKey;
        }
        public override string GetLocalizedDescription() {
            // The translated text is a composite format string. Every branch below except NoClip,
            // BlackHole and unknown types fills its placeholders.
            string description = GenericManager<TranslationService>.Instance.Get(GetItemDescriptionKey());


            InteriorItemData interiorData = GetInteriorData();

            switch (Interior) {
                case RoomInterior.Footmen:
                    // Unit stats come from the trooper data cast to the exact unit class, and the
                    // troop cap comes from the interior data cast to GarrisonItemData. Either cast
                    // throws InvalidCastException if the stored data is of another type.
                    FootmanData footmanData = (FootmanData)ItemDataStore.Reference.TrooperData(Interior, Tier);

                    // Footmen fill six slots: {0} HP, {1} attack, {2} siege power, {3} movement
                    // speed, {4} ranged block and {5} max troops.
                    description = string.Format(
                        description,
                        footmanData.UnitHP,
                        footmanData.UnitAttackPower,
                        footmanData.UnitSiegePower,
                        footmanData.MovementSpeed,
                        footmanData.RangedBlock,
                        ((GarrisonItemData)interiorData).MaxTroopQuantity
                    );
                    break;
                case RoomInterior.Pikemen:
                    PikemanData pikemanData = (PikemanData)ItemDataStore.Reference.TrooperData(Interior, Tier);

                    // Pikemen have no ranged block, so max troops moves to {4}.
                    description = string.Format(
                        description,
                        pikemanData.UnitHP,
                        pikemanData.UnitAttackPower,
                        pikemanData.UnitSiegePower,
                        pikemanData.MovementSpeed,
                        ((GarrisonItemData)interiorData).MaxTroopQuantity
                    );
                    break;
                case RoomInterior.Archers:
                    ArcherData archerData = (ArcherData)ItemDataStore.Reference.TrooperData(Interior, Tier);

                    // Archers put projectile speed at {2} and the throne damage multiplier at {3},
                    // with movement speed at {4} and max troops at {5}.
                    description = string.Format(
                        description,
                        archerData.UnitHP,
                        archerData.UnitAttackPower,
                        archerData.ProjectileStartSpeed,
                        archerData.ArrowDamageMultiplierAgainstThrone,
                        archerData.MovementSpeed,
                        ((GarrisonItemData)interiorData).MaxTroopQuantity
                    );
                    break;
                case RoomInterior.ArcaneShield:
                    ArcaneBubbleItemData arcaneBubbleData = (ArcaneBubbleItemData)interiorData;

                    // Tier 1 templates take only cooldown and shield time.
                    if (Tier == 1) {
                        description = string.Format(
                        description,
                        arcaneBubbleData.CooldownTime,
                        arcaneBubbleData.ShieldTime);
                    }
                    else {
                        // Higher tiers add {2}, the bounciness above 1 as a percentage: 1.5 gives
                        // 50 and exactly 1 gives 0.
                        description = string.Format(
                        description,
                        arcaneBubbleData.CooldownTime,
                        arcaneBubbleData.ShieldTime,
                        (arcaneBubbleData.PhysicsMaterial.bounciness - 1) * 100);
                    }
                    break;
                case RoomInterior.StarCaller:
                    StarCallerItemData starCallerData = (StarCallerItemData)interiorData;

                    description = string.Format(
                        description,
                        starCallerData.CooldownTime,
                        starCallerData.NumberOfProjectiles,
                        starCallerData.Damage);
                    break;
                case RoomInterior.FireElement:
                    FireElementItemData fireElementData = (FireElementItemData)interiorData;

                    description = string.Format(
                        description,
                        fireElementData.FireDamage);
                    break;
                case RoomInterior.ArcaneElement:
                    ArcaneElementItemData arcaneElementData = (ArcaneElementItemData)interiorData;

                    description = string.Format(
                        description,
                        arcaneElementData.ArcaneBubbleDurationReduction,
                        arcaneElementData.ArcaneDamage);
                    break;
                case RoomInterior.ElectricElement:
                    ElectricElementItemData electricElementData = (ElectricElementItemData)interiorData;

                    description = string.Format(
                        description,
                        electricElementData.CooldownStunAddition,
                        electricElementData.ElectricDamage);
                    break;
                // NoClip and BlackHole return the translated text unformatted.
                case RoomInterior.NoClip:
                    break;
                case RoomInterior.BlackHole:
                    break;
                default:
                    // Any other interior also returns the unformatted text, with a warning logged.
                    Debug.LogWarning(string.Format("Unable to create description for {0}", Interior));
                    break;

            }

            return description;
        }

        private InteriorItemData GetInteriorData() {
            return (InteriorItemData)GetItemData();
        }
        
        public override LocalizationKey GetItemNameKey() {
            return ItemDataStore.Reference.InteriorData(Interior, Tier).ItemNameKey;
        }

        public override bool GetMergeable()
        {
            return ItemDataStore.Reference.InteriorData(Interior, Tier).Mergeable;
        }
        public override int GetQuantityNeededForMerge()
        {
            return ItemDataStore.Reference.InteriorData(Interior, Tier).QuantityNeededForMerge;
        }
        public InteriorInventoryItem GetMergeProduct()
        {
            return ItemDataStore.Reference.InteriorData(Interior, Tier).MergeProduct;
        }
        /// <summary>
        /// Packs interior and tier the same way as decorations: interior value 4 at tier 1 gives
        /// 401.
        /// </summary>
        public override int GetItemHashCode() {
            return ((int)Interior * 100) + Tier;
        }

        public override BaseItemData GetItemData() {
            return ItemDataStore.Reference.InteriorData(Interior, Tier);
        }
    }
}
