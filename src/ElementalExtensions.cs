/*
 * Returns ElementalModifier.Empty for null item data instead of throwing, otherwise the item's own
 * modifier.
 */
using SiegeCastles;

namespace SiegeCastles
{
    public static class ElementalExtensions
    {
        public static ElementalModifier GetModifier(this ElementItemData itemData)
        {
            if (itemData == null)
            {
                return ElementalModifier.Empty;
            }

            return itemData.ElementalModifier;
        }
    }
}
