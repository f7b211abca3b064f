/*
 * Feature data carrying a store product, its variant id and the data source.
 */
using System;

namespace SiegeCastles
{
    public struct StoreProductFeatureData
    {
        public FeatureDataSource DataSource;
        public StoreProduct Product;
        public string VariantId;

        /// <summary>
        /// Product is printed through its own ToString, and this last line has no trailing comma.
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(StoreProductFeatureData)}:{Environment.NewLine}" +
                   $"{nameof(DataSource)}: {DataSource}," + Environment.NewLine +
                   $"{nameof(VariantId)}: {VariantId}," + Environment.NewLine +
                   $"{nameof(Product)}: {Product}{Environment.NewLine}";
        }
    }
}
