/*
 * Describes a currency amount sold in the store, with a quantity per store type and a name key
 * that is the enum name when set and the string otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SiegeCastles
{
    [Serializable]
    public struct StoreResource
    {
        public ResourceType CurrencyType;
        public List<StoreQuantity> StoreSpecificData;

        [LocalizationKey]
        public LocalizationKey StaticNameLocalizationKey;
        [HideInInspector]
        public string DynamicNameLocalizationKey;
        
        /// <summary>
        /// When no entry matches the store, FirstOrDefault yields the default struct, the miss is
        /// logged as an error and the first entry's quantity is returned; that throws if the list
        /// is empty.
        /// </summary>
        public int GetQuantity(StoreType storeType)
        {
            var storeSpecificData = StoreSpecificData.FirstOrDefault(ssd => ssd.StoreType == storeType);

            if (!storeSpecificData.Equals(default(StoreQuantity)))
            {
                return storeSpecificData.Quantity;
            }
            
            Debug.LogError($"You have not defined store quantity for currency {CurrencyType} in store {storeType}");

            return StoreSpecificData.First().Quantity;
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
