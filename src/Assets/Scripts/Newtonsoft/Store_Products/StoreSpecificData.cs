using System;

namespace SiegeCastles
{
    /// <summary>
    /// A product's id in one app store.
    /// </summary>
    [Serializable]
    public struct StoreSpecificData
    {
        public StoreType StoreType;
        public string StoreSpecificId;
    }

    /// <summary>
    /// How many of something a product gives in one app store.
    /// </summary>
    [Serializable]
    public struct StoreQuantity
    {
        public StoreType StoreType;
        public int Quantity;
    }
}
