/*
 * Item data for a room block material: hit points, mass, joint break limits, rarity, merge result,
 * effects, inventory sprites, prefabs and elemental resistances. It picks the prefab for a block
 * type and the damage multiplier for an element.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu]
    public class RoomBlockItemData : BaseItemData
    {
        public BlockMaterial Material;

        public float HitPoints;

        public float MaterialMass;

        /// <summary>
        /// The 1,000,000 defaults apply only when an asset is created; saved assets keep their
        /// serialized values.
        /// </summary>
        public float VerticalJointBreakForce = 1000000f;
        public float VerticalJointBreakTorque = 1000000f;
        public float HorizontalJointBreakForce = 1000000f;
        public float HorizontalJointBreakTorque = 1000000f;

        public Rarity Rarity;
        public BlockMaterial MergeProductMaterial;
        public bool ArrowPenetrable;

        public Effects LocalEffects;
        public Effects GlobalEffects;

        public Sprite InventoryGraphic;
        public Sprite InventoryGraphicGrey;

        public GameObject RoomPrefab;
        public GameObject TowerTopPrefab;

        public bool ElectricConductive;

        public List<ElementalResistance> Resistances;

        public GameObject GetRoomPrefab(RoomBlockType type)
        {
            // Normal and TowerTop each return their own prefab; any other block type returns null.
            switch (type)
            {
                case RoomBlockType.Normal: return RoomPrefab;
                case RoomBlockType.TowerTop: return TowerTopPrefab;
            }

            return null;
        }

        public float GetElementalResistance(ElementType other)
        {
            // The first matching entry wins. With no match the multiplier is 1; an entry of 0.5
            // for that element returns 0.5.
            var resistance = Resistances.FirstOrDefault(r => r.ElementType == other);
            if (resistance == null)
            {
                return 1;
            }

            return resistance.DamageMultiplier;
        }
    }
}
