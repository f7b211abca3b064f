// Stand-in for the Apprien dynamic-pricing SDK (namespace Apprien; the game also names ApprienUnitySDK):
// products keep their base IAP ids, price fetches answer on a later frame with no price change.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Apprien
{
    public enum ApprienIntegrationType
    {
        GooglePlayStore
    }

    /// <summary>The Apprien connection settings asset (its OAuth token).</summary>
    public class ApprienConnection : ScriptableObject
    {
        public string Token;
    }

    public class ApprienProduct
    {
        public ApprienProduct(string baseIapId, ProductType productType)
        {
            BaseIAPId = baseIapId;
            ApprienVariantIAPId = baseIapId;
            ProductType = productType;
        }

        public string BaseIAPId;
        public string ApprienVariantIAPId;
        public ProductType ProductType;
    }

    public class ApprienManager
    {
        const string VariantSeparator = ".apprien_";

        public ApprienManager(string gamePackageName, ApprienIntegrationType integrationType, string token) { }

        /// <summary>Fetches the price variants; the stand-in has none, so every product keeps its base id.</summary>
        public IEnumerator FetchApprienPrices(ApprienProduct[] apprienProducts, Action callback = null)
        {
            yield return null;
            foreach (ApprienProduct product in apprienProducts)
            {
                product.ApprienVariantIAPId = product.BaseIAPId;
            }

            Debug.Log("[Apprien] no price changes");
            callback?.Invoke();
        }

        public void ProductsShown(ApprienProduct[] apprienProducts)
        {
            Debug.Log("[Apprien] " + apprienProducts.Length + " products shown");
        }

        /// <summary>The base IAP id of a variant id "z_base.apprien_..." (a base id is returned as it is).</summary>
        public static string GetBaseIAPId(string storeIapId)
        {
            int separator = storeIapId.IndexOf(VariantSeparator, StringComparison.Ordinal);
            if (separator <= 0)
            {
                return storeIapId;
            }

            string baseId = storeIapId.Substring(0, separator);
            return baseId.StartsWith("z_", StringComparison.Ordinal) ? baseId.Substring(2) : baseId;
        }
    }
}

namespace ApprienUnitySDK
{
    /// <summary>The game names this namespace by a using only.</summary>
    public static class ApprienUnitySDKInfo
    {
    }
}
