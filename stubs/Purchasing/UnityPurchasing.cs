// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that initializes with the products the game adds, prices
// them by the App Store tier their id ends with, restores nothing, and answers every purchase unpaid unless a test
// sets StoreStandIn.PaysPurchases; a paid purchase comes back through ProcessPurchase with a receipt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { NonConsumable = 1 }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { NoProductsAvailable }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }
    public interface IStoreController { ProductCollection products { get; } void InitiatePurchase(string productId); }
    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        internal readonly Dictionary<string, string> byStore = new();
        public void Add(string id, params string[] stores) { foreach (var s in stores) byStore[s] = id; }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => byStore.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class StandardPurchasingModule { public static StandardPurchasingModule Instance() => new(); }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new();
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.Add(new ProductDefinition { id = id, type = type, storeSpecificId = storeIDs != null && storeIDs.byStore.TryGetValue(StoreStandIn.StoreName, out var s) ? s : id });
            return this;
        }
    }

    public class ProductDefinition { public string id, storeSpecificId; public ProductType type; }
    public class ProductMetadata { public string localizedPriceString, isoCurrencyCode; }
    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
        public string receipt;
        public bool hasReceipt => !string.IsNullOrEmpty(receipt);
    }
    public class ProductCollection
    {
        public Product[] all { get; internal set; }
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }
    public class PurchaseEventArgs { public Product purchasedProduct { get; internal set; } }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) => EngineDriver.Later(() => StoreStandIn.Open(listener, builder.products));
        /// <summary>
        /// Empty here, since no transaction log is kept; Unity IAP clears its record of
        /// transactions already processed.
        /// </summary>
        public static void ClearTransactionLog() { }
    }

    public class StoreStandIn : IStoreController, IExtensionProvider, IAppleExtensions
    {
        // Test switch: while set, the player pays for what they buy.
        public static bool PaysPurchases;
        static StoreStandIn() => EngineDriver.OnReset += () => PaysPurchases = false;

        internal static string StoreName => Application.platform == RuntimePlatform.Android ? GooglePlay.Name
            : Application.platform == RuntimePlatform.IPhonePlayer ? AppleAppStore.Name : "fake";

        IStoreListener listener;
        Product pending;
        public ProductCollection products { get; } = new();

        internal static void Open(IStoreListener listener, List<ProductDefinition> definitions)
        {
            if (definitions.Count == 0) { listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); return; }
            var store = new StoreStandIn { listener = listener };
            store.products.all = definitions.Select(d => new Product { definition = d, metadata = Price(d.id) }).ToArray();
            listener.OnInitialized(store, store);
        }

        // App Store tier N (the id's "_tierNN" ending, 1 if none) costs N dollars less a cent.
        static ProductMetadata Price(string id)
        {
            int at = id.LastIndexOf("_tier");
            decimal usd = (at >= 0 && int.TryParse(id[(at + 5)..], out var tier) ? tier : 1) - 0.01m;
            return new ProductMetadata { isoCurrencyCode = "USD", localizedPriceString = "$" + usd.ToString("0.00", CultureInfo.InvariantCulture) };
        }

        public void InitiatePurchase(string productId)
        {
            var product = products.WithID(productId);
            PurchaseFailureReason? refused = product == null ? PurchaseFailureReason.ProductUnavailable
                : pending != null ? PurchaseFailureReason.ExistingPurchasePending
                : product.hasReceipt && product.definition.type == ProductType.NonConsumable ? PurchaseFailureReason.DuplicateTransaction
                : !PaysPurchases ? PurchaseFailureReason.PaymentDeclined : null;
            product ??= new Product { definition = new ProductDefinition { id = productId, storeSpecificId = productId }, metadata = Price(productId) };
            if (refused != null) { EngineDriver.Later(() => listener.OnPurchaseFailed(product, refused.Value)); return; }
            pending = product;
            EngineDriver.Later(() =>
            {
                pending = null;
                product.receipt = Receipt(product.definition.storeSpecificId, Guid.NewGuid().ToString("N"));
                listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            });
        }

        // The receipt in Unity IAP's form: {Store, TransactionID, Payload}, the payload as the store in use writes it.
        static string Receipt(string id, string tx)
        {
            string Json(object o) => JsonSerializer.Serialize(o);
            string payload = StoreName == GooglePlay.Name
                ? Json(new { json = Json(new { orderId = tx, productId = id, purchaseToken = Guid.NewGuid().ToString("N") }), signature = Convert.ToBase64String(Encoding.UTF8.GetBytes(tx)) })
                : StoreName == AppleAppStore.Name ? Convert.ToBase64String(Encoding.UTF8.GetBytes(Json(new { product_id = id, transaction_id = tx })))
                : "ThisIsFakeReceiptData";
            return Json(new { Store = StoreName, TransactionID = tx, Payload = payload });
        }

        /// <summary>
        /// Reports success at once with nothing replayed; Unity IAP first sends each restored
        /// purchase through ProcessPurchase.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback) => EngineDriver.Later(() => callback(true));
        public T GetExtension<T>() where T : IStoreExtension => this is T t ? t : default;
    }

    public static class MiniJson
    {
        // Objects become Dictionary<string, object>, arrays List<object>; null for text that is not JSON.
        public static object JsonDecode(string json)
        {
            try { using var doc = JsonDocument.Parse(json); return Read(doc.RootElement); }
            catch (Exception e) when (e is JsonException || e is ArgumentNullException) { return null; }
        }

        static object Read(JsonElement e) => e.ValueKind switch
        {
            JsonValueKind.Object => e.EnumerateObject().ToDictionary(p => p.Name, p => Read(p.Value)),
            JsonValueKind.Array => e.EnumerateArray().Select(Read).ToList(),
            JsonValueKind.String => e.GetString(),
            JsonValueKind.Number => e.TryGetInt64(out var l) ? (object)l : e.GetDouble(),
            JsonValueKind.True => true,
            JsonValueKind.False => false,
            _ => null
        };
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public interface IStoreCallback { }
    public interface IStore
    {
        void Initialize(IStoreCallback callback);
        void RetrieveProducts(ReadOnlyCollection<ProductDefinition> products);
        void Purchase(ProductDefinition product, string developerPayload);
        void FinishTransaction(ProductDefinition product, string transactionId);
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception { } // the game imports this namespace but calls nothing in it
}
