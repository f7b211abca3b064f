/*
 * Lists the products that can be bought with hard currency, plus a serializable struct that
 * describes one offer for display and pricing.
 */
using System;
using UnityEngine;

namespace SiegeCastles
{
    /// <summary>
    /// Values are implicit, so None is 0 (the default) and WoodBlock5 is 1. Inserting an entry
    /// shifts every member after it.
    /// </summary>
    public enum HCPurchasableProduct
    {
        None,
        WoodBlock5,
        StoneBlock3,
        IronBlock1,
        CrystalBlock1,
        DecorationBanner1,
        DecorationBanner2,
        DecorationBanner3,
        DecorationBanner4,
        DecorationStatue1,
        DecorationStatue2,
        DecorationVines1,
        DecorationVines2,
        DecorationWindow1,
        DecorationWindow2,
        DecorationWindow3,
        DecorationWindow4,
        DecorationWindow5,
        DecorationWindow6,
        DecorationWindow7,
        DecorationWindow8,
        DecorationWindow9,
        DecorationWindow10,
        DecorationWindow11,
        DecorationHalloweenPumpkins1,
        DecorationHalloweenPumpkins2,
        DecorationHalloweenSpiderweb1,
        IslandAutumnTheme,
        AvatarHalloween1,
        AvatarHalloween2,
        IslandWinterTheme,
        DecorationChristmasBanner1,
        DecorationChristmasTorch,
        DecorationChristmasStar,
        DecorationStakes1,
        DecorationShields1,
        DecorationGoldGargoyle,
        DecorationTwinStatues1,
        DecorationWings1,
        DecorationWings2,
        DecorationCircleOrnament,
        AvatarHoodedQueen1,
        AvatarYoungKing1,
        AvatarViking1,
        DecorationChristmasBanner2,
        DecorationChristmasWreath,
    }

    [Serializable]
    public struct HardCurrencyProductInfo
    {
        #region Fields

        public HCPurchasableProduct Product;

        [LocalizationKey]
        public LocalizationKey LabelLocalizationKey;

        [LocalizationKey]
        public LocalizationKey NameLocalizationKey;

        public string SpecialOfferText;
        public int Tier;
        /// <summary>
        /// Tier, Amount and HardCurrencyCost are plain ints, and nothing here limits their range or
        /// sign.
        /// </summary>
        public int Amount;
        public int HardCurrencyCost;
        public bool UniquePurchase;
        public IAPProduct UniqueIAPProduct;
        /// <summary>
        /// Sprite is a Unity object reference, so copying the struct copies the reference, not the
        /// image.
        /// </summary>
        public Sprite Sprite;

        #endregion
    }
}
