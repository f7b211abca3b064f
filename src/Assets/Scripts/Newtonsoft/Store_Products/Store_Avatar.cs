/*
 * Holds an avatar sold in the store, its quantity per store type and its name key;
 * GetLocalizationKey returns the enum key's name when it is not None, and otherwise the string
 * key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SiegeCastles
{
    [Serializable]
    public struct StoreAvatar
    {
        public List<StoreQuantity> StoreSpecificData;
        public AvatarType Avatar;

        [LocalizationKey]
        public LocalizationKey StaticNameLocalizationKey;
        [HideInInspector]
        public string DynamicNameLocalizationKey;
        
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
