/*
 * Pairs an element with the damage multiplier RoomBlockItemData returns for it.
 */
using System;

namespace SiegeCastles
{
    [Serializable]
    public class ElementalResistance 
    {
        public ElementType ElementType;
        public float DamageMultiplier;
    }
}
