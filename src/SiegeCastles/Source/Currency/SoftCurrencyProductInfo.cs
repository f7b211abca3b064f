using System;
using UnityEngine;

namespace SiegeCastles
{
    /// <summary>
    /// A product sold for gold (soft currency) in the store or inside a bundle.
    /// </summary>
    [Serializable]
    public struct SoftCurrencyProductInfo
    {
        public SoftCurrencyProduct Product;

        [LocalizationKey]
        public LocalizationKey LabelLocalizationKey;

        [LocalizationKey]
        public LocalizationKey NameLocalizationKey;

        public string SpecialOfferText;
        public int Tier;
        public int Amount;
        public int SoftCurrencyCost;
        public Sprite Sprite;
    }

    /// <summary>
    /// A product that can come up as the store's timed gold offer, with the range its random price is drawn from.
    /// </summary>
    [Serializable]
    public struct SoftCurrencyProductMapping
    {
        public SoftCurrencyProduct Product;

        [LocalizationKey]
        public LocalizationKey NameLocalizationKey;

        public Sprite Sprite;
        public int MinimumPrice;
        public int MaximumPrice;
    }
}
