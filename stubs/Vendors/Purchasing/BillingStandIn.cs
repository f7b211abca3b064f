// Stand-in for the app store behind Unity IAP (Google Play / App Store billing). It answers unpaid: a purchase
// fails with PaymentDeclined unless a test's own call has set the next purchase of that product paid.
// A paid purchase gets a signed receipt {"Store","TransactionID","Payload"} that only this stand-in issues.
// While the program runs (in memory only, as is the signing key), the store remembers per data folder, i.e. per
// player account, the non-consumables owned and the purchases not yet confirmed, which it hands to the game again
// at the next initialisation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using UnityEngine.StandIn;

namespace UnityEngine.Purchasing
{
    public static class BillingStandIn
    {
        public const string StoreName = "StandInBilling";

        class PendingPurchase
        {
            public string ProductId;
            public string TransactionId;
            public string Receipt;
        }

        class Account
        {
            public readonly Dictionary<string, string> OwnedReceipts = new Dictionary<string, string>();
            public readonly List<PendingPurchase> Pending = new List<PendingPurchase>();
        }

        static readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
        static readonly HashSet<string> PaidNext = new HashSet<string>();
        static readonly Dictionary<string, string> IssuedReceipts = new Dictionary<string, string>();
        static readonly byte[] SigningKey = RandomNumberGenerator.GetBytes(32);

        /// <summary>Raised with the transaction id of every receipt issued (for a server stand-in that validates receipts).</summary>
        public static event Action<string> ReceiptIssued;

        /// <summary>Test-only: the next purchase of this product is paid (one shot).</summary>
        public static void SetNextPurchasePaid(string productId)
        {
            PaidNext.Add(productId);
        }

        static Account CurrentAccount
        {
            get
            {
                string key = Engine.DataFolder ?? string.Empty;
                if (!Accounts.TryGetValue(key, out Account account))
                {
                    account = new Account();
                    Accounts[key] = account;
                }

                return account;
            }
        }

        internal static void Initialize(IStoreListener listener, List<ProductDefinition> definitions)
        {
            Engine.Post(() =>
            {
                if (definitions.Count == 0)
                {
                    Debug.LogWarning("[Billing] no products to initialise");
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }

                Account account = CurrentAccount;
                Product[] products = definitions.Select(CreateProduct).ToArray();
                foreach (Product product in products)
                {
                    if (account.OwnedReceipts.TryGetValue(product.definition.id, out string receipt))
                    {
                        SetReceipt(product, receipt);
                    }
                }

                var controller = new StoreController(listener, new ProductCollection(products));
                Debug.Log($"[Billing] store initialised with {products.Length} products");
                listener.OnInitialized(controller, new StoreExtensions());

                // Purchases the game left pending are handed to it again, as the stores do at every start.
                foreach (PendingPurchase pending in account.Pending.ToList())
                {
                    Product product = controller.products.WithID(pending.ProductId);
                    if (product != null)
                    {
                        SetReceipt(product, pending.Receipt);
                        controller.Deliver(product);
                    }
                }
            });
        }

        static Product CreateProduct(ProductDefinition definition)
        {
            // The stand-in store has no price list; it prices every product as Unity's own fake store does.
            var metadata = new ProductMetadata("$0.01", "Fake title for " + definition.id,
                "Fake description for " + definition.id, "USD", 0.01m);
            return new Product(definition, metadata);
        }

        static void SetReceipt(Product product, string receipt)
        {
            product.receipt = receipt;
            product.transactionID = ReadReceipt(receipt).TransactionID;
        }

        static bool ConsumePaidFlag(Product product)
        {
            return PaidNext.Remove(product.definition.id) || PaidNext.Remove(product.definition.storeSpecificId);
        }

        static string IssueReceipt(Product product)
        {
            string transactionId = "SIB." + Guid.NewGuid().ToString("N");
            var purchase = new Dictionary<string, object>
            {
                { "orderId", transactionId },
                { "packageName", Application.identifier },
                { "productId", product.definition.storeSpecificId },
                { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                { "purchaseState", 0 },
                { "purchaseToken", transactionId }
            };
            string json = JsonConvert.SerializeObject(purchase);
            string payload = JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                { "json", json },
                { "signature", Sign(json) }
            });
            string receipt = JsonConvert.SerializeObject(new ReceiptData
            {
                Store = StoreName,
                TransactionID = transactionId,
                Payload = payload
            });
            IssuedReceipts[transactionId] = receipt;
            ReceiptIssued?.Invoke(transactionId);
            return receipt;
        }

        static string Sign(string json)
        {
            using (var hmac = new HMACSHA256(SigningKey))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(json)));
            }
        }

        internal class ReceiptData
        {
            public string Store;
            public string TransactionID;
            public string Payload;
        }

        internal static ReceiptData ReadReceipt(string receipt)
        {
            try
            {
                return JsonConvert.DeserializeObject<ReceiptData>(receipt) ?? new ReceiptData();
            }
            catch (JsonException)
            {
                return new ReceiptData();
            }
        }

        /// <summary>True when this exact receipt was issued by the stand-in store and its signature holds.
        /// The package name of the purchase is given back through appPackageName.</summary>
        internal static bool IsIssued(string receipt, out string appPackageName)
        {
            appPackageName = null;
            ReceiptData data = ReadReceipt(receipt);
            if (data.Store != StoreName || data.TransactionID == null ||
                !IssuedReceipts.TryGetValue(data.TransactionID, out string issued) || issued != receipt)
            {
                return false;
            }

            var payload = JsonConvert.DeserializeObject<Dictionary<string, string>>(data.Payload);
            if (!payload.TryGetValue("json", out string json) || !payload.TryGetValue("signature", out string signature) ||
                signature != Sign(json))
            {
                return false;
            }

            var purchase = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
            appPackageName = purchase.TryGetValue("packageName", out object name) ? name as string : null;
            return true;
        }

        class StoreExtensions : IExtensionProvider, IAppleExtensions, IGooglePlayStoreExtensions
        {
            public T GetExtension<T>() where T : IStoreExtension
            {
                return this is T extension ? extension : default;
            }
        }

        class StoreController : IStoreController
        {
            readonly IStoreListener _listener;
            bool _purchaseInProgress;

            public StoreController(IStoreListener listener, ProductCollection products)
            {
                _listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(string productId)
            {
                Product product = products.WithID(productId) ?? products.WithStoreSpecificID(productId);
                if (product == null)
                {
                    Debug.LogWarning("[Billing] unable to purchase unknown product " + productId);
                    var unknown = new Product(new ProductDefinition(productId, ProductType.Consumable), null);
                    Engine.Post(() => _listener.OnPurchaseFailed(unknown, PurchaseFailureReason.ProductUnavailable));
                    return;
                }

                InitiatePurchase(product);
            }

            public void InitiatePurchase(Product product)
            {
                bool paid = ConsumePaidFlag(product);
                if (_purchaseInProgress)
                {
                    Debug.LogWarning("[Billing] a purchase is already in progress");
                    Engine.Post(() => _listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
                    return;
                }

                _purchaseInProgress = true;
                Engine.Post(() =>
                {
                    _purchaseInProgress = false;
                    Account account = CurrentAccount;
                    if (product.definition.type != ProductType.Consumable &&
                        account.OwnedReceipts.ContainsKey(product.definition.id))
                    {
                        Debug.Log($"[Billing] {product.definition.id} is already owned");
                        _listener.OnPurchaseFailed(product, PurchaseFailureReason.DuplicateTransaction);
                        return;
                    }

                    if (!paid)
                    {
                        Debug.Log($"[Billing] purchase of {product.definition.id} not paid");
                        _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                        return;
                    }

                    string receipt = IssueReceipt(product);
                    SetReceipt(product, receipt);
                    account.Pending.Add(new PendingPurchase
                    {
                        ProductId = product.definition.id,
                        TransactionId = product.transactionID,
                        Receipt = receipt
                    });
                    if (product.definition.type != ProductType.Consumable)
                    {
                        account.OwnedReceipts[product.definition.id] = receipt;
                    }

                    Debug.Log($"[Billing] purchase of {product.definition.id} paid, transaction {product.transactionID}");
                    Deliver(product);
                });
            }

            internal void Deliver(Product product)
            {
                PurchaseProcessingResult result;
                try
                {
                    result = _listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                catch (Exception e)
                {
                    Debug.LogError($"[Billing] ProcessPurchase of {product.definition.id} threw; the purchase stays pending. {e}");
                    return;
                }

                if (result == PurchaseProcessingResult.Complete)
                {
                    ConfirmPendingPurchase(product);
                }
            }

            public void ConfirmPendingPurchase(Product product)
            {
                if (product == null)
                {
                    return;
                }

                int removed = CurrentAccount.Pending.RemoveAll(p => p.TransactionId == product.transactionID);
                if (removed > 0)
                {
                    Debug.Log($"[Billing] purchase of {product.definition.id} confirmed, transaction {product.transactionID}");
                }
            }
        }
    }
}
