/*
 * Data model for the player's inventory: four category lists, and InventoryItem subclasses for
 * room blocks and weapons. Each item reads its static stats from ItemDataStore by material, or by
 * weapon type and tier, and formats its localized description from them. Equality goes through
 * InventoryItemIdentifier, which compares type, tier, upgrades and name. Hash codes combine the
 * item category with the material or weapon type and tier. Weapon upgrades are stored per
 * archetype index, and each archetype can be upgraded while its value is below 10.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using UnityEngine;
using UnityUtilities;
using Random = UnityEngine.Random;
using UnityEngine.Assertions;

namespace SiegeCastles
{
    /// <summary>
    /// Serializable container with one list per item category.
    /// </summary>
    [Serializable]
    public class InventoryData
    {
        public List<RoomBlockInventoryItem> RoomBlocks = new List<RoomBlockInventoryItem>();
        public List<WeaponInventoryItem> Weapons = new List<WeaponInventoryItem>();
        public List<InteriorInventoryItem> Interiors = new List<InteriorInventoryItem>();
        public List<DecorationInventoryItem> Decorations = new List<DecorationInventoryItem>();

        /// <summary>
        /// Assigns new lists instead of clearing the old ones, so any code still holding an old
        /// list keeps its contents.
        /// </summary>
        public void Clear()
        {
            RoomBlocks = new List<RoomBlockInventoryItem>();
            Weapons = new List<WeaponInventoryItem>();
            Interiors = new List<InteriorInventoryItem>();
            Decorations = new List<DecorationInventoryItem>();
        }
    }

    /// <summary>
    /// Identity used by InventoryItem.Equals. Type holds the block material or weapon type as an
    /// int.
    /// </summary>
    public class InventoryItemIdentifier
    {
        public int Type;
        public int Tier;
        private int[] _upgrades;

        public int[] Upgrades
        {
            get { return _upgrades; }
            set { _upgrades = value; }
        }
        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Used takes no part in equality or hashing.
        /// </summary>
        public int Used;

        /// <summary>
        /// Requires the same runtime type, equal Type and Tier, and matching upgrades and names
        /// under the lenient rules below.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            InventoryItemIdentifier other = (InventoryItemIdentifier)obj;

            return other.Type.Equals(Type) &&
                other.Tier.Equals(Tier) &&
                Equals(other.Upgrades) &&
                Equals(other.Name);
        }

        /// <summary>
        /// A null array and an array summing to zero both count as empty, and two empties are
        /// equal; for example, null equals {0,0,0,0,0}, and {1,-1} also counts as empty. Non-empty
        /// arrays must match element by element, so {1,0} differs from {1,0,0}.
        /// </summary>
        private bool Equals(int[] upgrades)
        {
            if (upgrades == null || upgrades.Sum() == 0)
            {
                return _upgrades == null || _upgrades.Sum() == 0;
            }
            else
            {
                // Here the other array has a nonzero sum, so an empty array of ours compares
                // unequal.
                if (_upgrades == null || _upgrades.Sum() == 0)
                {
                    return upgrades == null || upgrades.Sum() == 0;
                }
                else
                {
                    return _upgrades.SequenceEqual(upgrades);
                }
            }
        }

        /// <summary>
        /// Null, empty and whitespace names all match each other. Other names compare ordinally,
        /// ignoring case.
        /// </summary>
        private bool Equals(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return string.IsNullOrWhiteSpace(_name);
            }
            else
            {
                if (string.IsNullOrWhiteSpace(_name))
                {
                    return string.IsNullOrWhiteSpace(name);
                }
                else
                {
                    return _name.Equals(name, StringComparison.OrdinalIgnoreCase);
                }
            }
        }

        /// <summary>
        /// Uses only Type and Tier, which identifiers that compare equal always share.
        /// </summary>
        public override int GetHashCode()
        {
            return Type.GetHashCode() ^ Tier.GetHashCode();
        }
    }

    /// <summary>
    /// Common base for inventory entries. Subclasses supply their item data, merge rules,
    /// localization keys and per-item hash.
    /// </summary>
    [Serializable]
    public abstract class InventoryItem
    {
        public int Quantity;
        public InventoryItemType ItemType;
        public int Tier;

        /// <summary>
        /// Left out of JSON along with Identifier.
        /// </summary>
        [JsonIgnoreAttribute]
        public CastleGridCell GridCell;
        [JsonIgnoreAttribute]
        public InventoryItemIdentifier Identifier;

        public abstract bool GetMergeable();
        public abstract BaseItemData GetItemData();
        public abstract int GetQuantityNeededForMerge();

        /// <summary>
        /// Casts this to RoomBlockInventoryItem, so calling it on any other item type throws
        /// InvalidCastException. It looks up the merge product material from this block's data,
        /// then returns that material's data.
        /// </summary>
        public RoomBlockItemData GetMergeProductRoomBlockItemData()
        {
            BlockMaterial mergeProductMaterial = ItemDataStore.Reference.RoomBlockData(((RoomBlockInventoryItem)this).Material).MergeProductMaterial;
            return ItemDataStore.Reference.RoomBlockData(mergeProductMaterial);
        }

        /// <summary>
        /// Localization key for item name
        /// </summary>
        /// <returns></returns>
        public abstract LocalizationKey GetItemNameKey();

        /// <summary>
        /// Localization key for description
        /// </summary>
        /// <returns></returns>
        public abstract LocalizationKey GetItemDescriptionKey();

        public virtual string GetLocalizedName()
        {
            // Passes the key's ToString() to the translation service; both subclasses override
            // this and pass the key itself instead.
            return GenericManager<TranslationService>.Instance.Get(GetItemNameKey().ToString());
        }

        public virtual string GetLocalizedDescription()
        {
            return GenericManager<TranslationService>.Instance.Get(GetItemDescriptionKey().ToString());
        }

        public InventoryItem(int quantity, int tier, InventoryItemType itemType, CastleGridCell gridCell)
        {
            Quantity = quantity;
            ItemType = itemType;
            GridCell = gridCell;
            Tier = tier;
        }

        /// <summary>
        /// Compares the Identifier only, so the item must already have one.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            InventoryItem other = (InventoryItem)obj;

            return Identifier.Equals(other.Identifier);
        }

        /// <summary>
        /// Example: a weapon of type 3 and tier 2 has item hash 302 and hashes to (int)ItemType *
        /// 10000 + 302.
        /// </summary>
        public override int GetHashCode()
        {
            // there should not be more than 9999 different items in an item type so I think times 10000 is fine since material and tier are also pretty low but playfab catalog id could be rather high in the future.
            return ((int)ItemType * 10000) + GetItemHashCode();
        }

        public abstract int GetItemHashCode();
    }

    [Serializable]
    public class RoomBlockInventoryItem : InventoryItem
    {
        public BlockMaterial Material;
        public BlockMaterial MergeProductMaterial;

        /// <summary>
        /// Identifier is built from tier and material only; the base constructor sets Tier, and it
        /// is set again here.
        /// </summary>
        public RoomBlockInventoryItem(int quantity, int tier, BlockMaterial material, CastleGridCell gridCell = null) : base(quantity, tier, InventoryItemType.RoomBlockItem, gridCell)
        {
            Material = material;
            Tier = tier;
            Identifier = new InventoryItemIdentifier()
            {
                Tier = tier,
                Type = (int)material
            };
        }

        public override LocalizationKey GetItemDescriptionKey()
        {
            return ItemDataStore.Reference.RoomBlockData(Material).DescriptionKey;
        }

        public override LocalizationKey GetItemNameKey()
        {
            return ItemDataStore.Reference.RoomBlockData(Material).ItemNameKey;
        }

        private RoomBlockItemData GetRoomData()
        {
           return (RoomBlockItemData)GetItemData();
        }

        /// <summary>
        /// Each material group fills placeholders in a fixed order: {0} is hit points, {1} is mass,
        /// then local and global effect modifiers, then physical, arcane, fire and electric
        /// resistance. Modifiers and resistances are multiplied by 100 to turn fractions into
        /// percentages. The translated text must use matching indices, since string.Format throws
        /// when a placeholder index exceeds the argument count. Materials not listed log a warning
        /// and return the text unformatted.
        /// </summary>
        public override string GetLocalizedDescription()
        {
            string str = GenericManager<TranslationService>.Instance.Get(GetItemDescriptionKey());
            RoomBlockItemData data = GetRoomData();
            switch (Material)
            {
                case BlockMaterial.WoodT1:
                    str = string.Format(str,
                        data.HitPoints, 
                        data.MaterialMass, 
                        data.GetElementalResistance(ElementType.Physical) * 100,
                        data.GetElementalResistance(ElementType.Arcane) * 100,
                        data.GetElementalResistance(ElementType.Fire) * 100,
                        data.GetElementalResistance(ElementType.Electric) * 100
                        );
                    break;
                case BlockMaterial.StoneT1:
                    str = string.Format(str,
                        data.HitPoints, 
                        data.MaterialMass,
                        data.GetElementalResistance(ElementType.Physical) * 100,
                        data.GetElementalResistance(ElementType.Arcane) * 100,
                        data.GetElementalResistance(ElementType.Fire) * 100,
                        data.GetElementalResistance(ElementType.Electric) * 100
                        );
                    break;
                case BlockMaterial.IronT1:
                    str = string.Format(str,
                        data.HitPoints, 
                        data.MaterialMass, 
                        data.LocalEffects.GetEffect(EffectType.WeaponHealth).Modifier * 100,
                        data.GetElementalResistance(ElementType.Physical) * 100,
                        data.GetElementalResistance(ElementType.Arcane) * 100,
                        data.GetElementalResistance(ElementType.Fire) * 100,
                        data.GetElementalResistance(ElementType.Electric) * 100
                        );
                    break;
                case BlockMaterial.CrystalT1:
                case BlockMaterial.CrystalT2:
                case BlockMaterial.CrystalT3:
                case BlockMaterial.CrystalT4:
                case BlockMaterial.CrystalT5:
                    str = string.Format(str,
                        data.HitPoints, 
                        data.MaterialMass, 
                        data.LocalEffects.GetEffect(EffectType.SpellCooldown).Modifier * 100,
                        data.GlobalEffects.GetEffect(EffectType.SpellCooldown).Modifier * 100,
                        data.GetElementalResistance(ElementType.Physical) * 100,
                        data.GetElementalResistance(ElementType.Arcane) * 100,
                        data.GetElementalResistance(ElementType.Fire) * 100,
                        data.GetElementalResistance(ElementType.Electric) * 100
                        );
                    break;
                case BlockMaterial.WoodT2:
                case BlockMaterial.WoodT3:
                case BlockMaterial.WoodT4:
                case BlockMaterial.WoodT5:
                    str = string.Format(str,
                        data.HitPoints,
                        data.MaterialMass, 
                        data.LocalEffects.GetEffect(EffectType.TroopHealth).Modifier * 100,
                        data.GlobalEffects.GetEffect(EffectType.TroopHealth).Modifier * 100,
                        data.GetElementalResistance(ElementType.Physical) * 100,
                        data.GetElementalResistance(ElementType.Arcane) * 100,
                        data.GetElementalResistance(ElementType.Fire) * 100,
                        data.GetElementalResistance(ElementType.Electric) * 100
                        );
                    break;
                case BlockMaterial.StoneT2:
                case BlockMaterial.StoneT3:
                case BlockMaterial.StoneT4:
                case BlockMaterial.StoneT5:
                    str = string.Format(str,
                        data.HitPoints,
                        data.MaterialMass, 
                        data.LocalEffects.GetEffect(EffectType.WeaponImpactDamage).Modifier * 100,
                        data.GlobalEffects.GetEffect(EffectType.WeaponImpactDamage).Modifier * 100,
                        data.LocalEffects.GetEffect(EffectType.WeaponCooldown).Modifier * 100,
                        data.GlobalEffects.GetEffect(EffectType.WeaponCooldown).Modifier * 100,
                        data.GetElementalResistance(ElementType.Physical) * 100,
                        data.GetElementalResistance(ElementType.Arcane) * 100,
                        data.GetElementalResistance(ElementType.Fire) * 100,
                        data.GetElementalResistance(ElementType.Electric) * 100
                        );
                    break;
                case BlockMaterial.IronT2:
                case BlockMaterial.IronT3:
                case BlockMaterial.IronT4:
                case BlockMaterial.IronT5:
                    str = string.Format(str,
                        data.HitPoints,
                        data.MaterialMass, 
                        data.LocalEffects.GetEffect(EffectType.WeaponHealth).Modifier * 100,
                        data.GlobalEffects.GetEffect(EffectType.WeaponHealth).Modifier * 100,
                        data.LocalEffects.GetEffect(EffectType.TroopHealth).Modifier * 100,
                        data.GlobalEffects.GetEffect(EffectType.TroopHealth).Modifier * 100,
                        data.LocalEffects.GetEffect(EffectType.TroopMovementSpeed).Modifier * 100,
                        data.GetElementalResistance(ElementType.Physical) * 100,
                        data.GetElementalResistance(ElementType.Arcane) * 100,
                        data.GetElementalResistance(ElementType.Fire) * 100,
                        data.GetElementalResistance(ElementType.Electric) * 100
                        );
                    break;

                default:
                    UnityEngine.Debug.LogWarning($"Trying get translation for block with material {Material}");
                    break;
            }

            return str;
        }

        public override bool GetMergeable()
        {
            return ItemDataStore.Reference.RoomBlockData(Material).Mergeable;
        }

        public override int GetQuantityNeededForMerge()
        {
            return ItemDataStore.Reference.RoomBlockData(Material).QuantityNeededForMerge;
        }

        public BlockMaterial GetMergeMaterial()
        {
            return ItemDataStore.Reference.RoomBlockData(Material).MergeProductMaterial;
        }

        public RoomBlockInventoryItem GetMergeProduct()
        {
            // The product always has quantity 1, tier 0 and no grid cell.
            return new RoomBlockInventoryItem(1, 0, GetMergeMaterial());
        }

        /// <summary>
        /// Tier is not part of the block hash; equal identifiers still share the same material.
        /// </summary>
        public override int GetItemHashCode()
        {
            return (int)Material;
        }

        public override BaseItemData GetItemData()
        {
            return ItemDataStore.Reference.RoomBlockData(Material);
        }
    }

    [Serializable]
    public class WeaponInventoryItem : InventoryItem
    {
        public TowerTopArmStatus WeaponType;
        public int[] Upgrades;
        public string Name;

        /// <summary>
        /// Identifier.Upgrades and the Upgrades field start as the same array reference, or both as
        /// null.
        /// </summary>
        public WeaponInventoryItem(int quantity, int tier, TowerTopArmStatus weaponType, int[] upgrades = null, string name = null, CastleGridCell gridCell = null) : base(quantity, tier, InventoryItemType.WeaponItem, gridCell)
        {
            WeaponType = weaponType;
            Tier = tier;
            Identifier = new InventoryItemIdentifier()
            {
                Tier = tier,
                Type = (int)weaponType,
                Upgrades = upgrades,
                Name = name
            };

            Upgrades = upgrades;
            Name = name;
        }

        /// <summary>
        /// A null array, or one too short for the index, is replaced by five zeros and earlier
        /// values are dropped. For example, {2,3} read at index 4 becomes {0,0,0,0,0} and returns
        /// 0. Identifier.Upgrades is not updated here.
        /// </summary>
        public int GetUpgrade(ArcheType type)
        {
            int number = (int)type;

            if (Upgrades == null)
            {
                Upgrades = new int[5];
            }

            if (Upgrades.Length <= number)
            {
                Upgrades = new int[5];
            }

            return Upgrades[number];
        }

        public void AddUpgrade(ArcheType type, int value)
        {
            int number = (int)type;

            if (Upgrades == null)
            {
                Upgrades = new int[5];
            }

            if (Upgrades.Length <= number)
            {
                Upgrades = new int[5];
            }

            // Identifier is updated afterwards so that equality sees the new value, even when the
            // array was replaced above.
            Upgrades[number] = Upgrades[number] + value;
            Identifier.Upgrades = Upgrades;
        }

        /// <summary>
        /// 10 is the per-archetype cap.
        /// </summary>
        public bool CanUpgrade(ArcheType type)
        {
            return GetUpgrade(type) < 10;
        }

        /// <summary>
        /// A null or empty array means nothing is upgraded yet, so it returns true. Otherwise it
        /// scans from index (int)ArcheType.Beast onward for any value below 10.
        /// </summary>
        public bool CanUpgrade()
        {
            if (Upgrades == null || Upgrades.Length == 0)
            {
                return true;
            }

            for (int type = (int)ArcheType.Beast; type < Upgrades.Length; type++)
            {
                if (Upgrades[type] < 10)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when any archetype has a positive upgrade; a null or empty array gives false.
        /// </summary>
        public bool AnyUpgrade()
        {
            if (Upgrades == null || Upgrades.Length == 0)
            {
                return false;
            }

            foreach (int number in Upgrades)
            {
                if (number > 0)
                {
                    return true;
                }
            }

            return false;
        }

        public override LocalizationKey GetItemDescriptionKey()
        {
            return ItemDataStore.Reference.WeaponData(WeaponType, Tier).DescriptionKey;
        }

        public WeaponItemData GetWeaponItemData()
        {
            return (WeaponItemData)GetItemData(); 
        }

        /// <summary>
        /// All four listed weapon types fill five placeholders in order: cooldown, impact damage
        /// multiplier, HP, projectile start speed and ammo mass, each computed with this item's
        /// upgrades. Other weapon types log a warning and return the text unformatted.
        /// </summary>
        public override string GetLocalizedDescription()
        {
            string str = GenericManager<TranslationService>.Instance.Get(GetItemDescriptionKey());
            WeaponItemData data = GetWeaponItemData();

            switch (WeaponType)
            {
                case TowerTopArmStatus.Launcher:
                case TowerTopArmStatus.Hook:
                case TowerTopArmStatus.Cannon:
                case TowerTopArmStatus.MachineGun:
                    str = string.Format(str,
                        data.GetCoolDownTime(Upgrades),
                        data.GetAmmoImpactDamageMultiplier(Upgrades),
                        data.GetHP(Upgrades),
                        data.GetProjectileStartSpeed(Upgrades),
                        data.GetAmmoMass(Upgrades)
                        );
                    break;

                default:
                    Debug.LogWarning($"No translation for weapon type {WeaponType}");
                    break;
            }

            return str;
        }

        public override LocalizationKey GetItemNameKey()
        {
            return ItemDataStore.Reference.WeaponData(WeaponType, Tier).ItemNameKey;
        }

        public override bool GetMergeable()
        {
            return ItemDataStore.Reference.WeaponData(WeaponType, Tier).Mergeable;
        }

        public override int GetQuantityNeededForMerge()
        {
            return ItemDataStore.Reference.WeaponData(WeaponType, Tier).QuantityNeededForMerge;
        }

        /// <summary>
        /// Taken from the data entry for this weapon type and tier.
        /// </summary>
        public WeaponInventoryItem GetMergeProduct()
        {
            return ItemDataStore.Reference.WeaponData(WeaponType, Tier).MergeProduct;
        }

        public int GetPowerScore()
        {
            return ((WeaponItemData)GetItemData()).GetPowerScore(Upgrades);
        }

        /// <summary>
        /// Example: type 3 at tier 2 gives 302. Values stay distinct while Tier is below 100;
        /// upgrades and name are left out of the hash.
        /// </summary>
        public override int GetItemHashCode()
        {
            return ((int)WeaponType * 100) + Tier;
        }

        public override BaseItemData GetItemData()
        {
            return ItemDataStore.Reference.WeaponData(WeaponType, Tier);
        }
    }

}
