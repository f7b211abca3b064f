using System;
using UnityEngine;

namespace SiegeCastles
{
    /// <summary>
    /// The store's timed gold offer: which product, for how much gold, since when and for how long,
    /// and whether it has been bought. A default value means "no offer".
    /// </summary>
    public struct SoftCurrencyProductOffer
    {
        public SoftCurrencyProduct Product;
        public int SoftCurrencyCost;
        public Sprite Sprite;
        public DateTime StartTime;
        public TimeSpan Duration;
        public bool HasBeenPurchased;
    }
}
