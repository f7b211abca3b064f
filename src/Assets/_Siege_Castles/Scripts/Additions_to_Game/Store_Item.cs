/*
 * Describes one inventory item sold in the store: its id text, tier and type, a quantity per store
 * type, and a name key that is the enum name when set and the string otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SiegeCastles
{
    [Serializable]
    public struct StoreItem
    {
        public List<StoreQuantity> StoreSpecificData;
        public int Tier;
        
        public string ItemId;
        public InventoryItemType InventoryItemType;

        [LocalizationKey]
        public LocalizationKey StaticNameLocalizationKey;
        [HideInInspector]
        private string DynamicNameLocalizationKey;
        
        /// <summary>
        /// Parses ItemId as a member name of the requested enum; Enum.Parse throws when the text
        /// names no member of T.
        /// </summary>
        public T GetItemEnum<T>() where T : Enum
        {
            return (T) Enum.Parse(typeof(T), ItemId);
        }
        
        /// <summary>
        /// Returns the quantity of the first entry for this store type, or 0 when there is none; a
        /// matching entry equal to the default struct is logged as an error and also yields 0.
        /// </summary>
        public int GetQuantity(StoreType storeType)
        {
            if (StoreSpecificData.Exists(o => o.StoreType == storeType))
            {
                var storeSpecificData = StoreSpecificData.First(ssd => ssd.StoreType == storeType);

                if (!storeSpecificData.Equals(default(StoreQuantity)))
                {
                    return storeSpecificData.Quantity;
                }
                
                Debug.LogError($"You have not defined store quantity for item {ItemId} in store {storeType}");
            }

            return 0;
        }

        public string GetLocalizationKey()
        {
            if (StaticNameLocalizationKey != LocalizationKey.None)
            {
                return StaticNameLocalizationKey.ToString();
            }

            return DynamicNameLocalizationKey;
        }
    }
}
