/*
 * Serializable container whose only content is one StoreProduct reference.
 */
using UnityUtilities.JSONParsing;
using System;
using UnityEngine;

namespace SiegeCastles
{
    [Serializable]
    public class IAPStoreProduct
    {
        public StoreProduct StoreProduct;
    }
}
