// Stand-in for Unity IAP (UnityEngine.Purchasing), the billing service. Initialize hands the
// listener a store with the products the game configured, priced from the stand-in's catalogue
// (FakeStore.Prices, read from catalog.json beside the program, as the store's console sets them). Every purchase answers unpaid (PaymentDeclined) unless a test's own call,
// FakeStore.ApproveNextPurchase, let the next one pay. Restoring answers true with nothing
// restored. Callbacks arrive at the next frame, as the platform's would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum FakeStoreUIMode { Default, StandardUser, DeveloperUser }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled,
        PaymentDeclined, DuplicateTransaction, Unknown
    }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public interface IPurchasingModule { }
    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public FakeStoreUIMode useFakeStoreUIMode;

        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> byStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (var store in stores)
                byStore[store] = id;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return byStore.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; internal set; }
        public string localizedPriceString { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
        public string localizedTitle { get; internal set; }
        public string localizedDescription { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
        public bool availableToPurchase { get { return true; } }
    }

    public class ProductCollection
    {
        readonly List<Product> products;

        internal ProductCollection(List<Product> products) { this.products = products; }

        public Product[] all { get { return products.ToArray(); } }

        public Product WithID(string id)
        {
            return products.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            // Both module arguments are ignored, while Unity builds the configuration for the
            // store those modules select.
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // Always takes the GooglePlay id, or else the product id, whatever
            // Application.platform is, while Unity picks the id for the active store.
            var storeId = storeIDs.FirstOrDefault(p => p.Key == GooglePlay.Name).Value ?? id;
            products.Add(new ProductDefinition { id = id, storeSpecificId = storeId, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new FakeStore(listener, builder.products);
            Engine.Post(() =>
            {
                if (store.products.all.Length == 0)
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else
                    listener.OnInitialized(store, store);
            });
        }
    }

    /// <summary>The billing stand-in's store.</summary>
    public class FakeStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        /// <summary>The catalogue: product id to price in the store's currency (stand-in
        /// setting). A product missing from it is not sold.</summary>
        public static readonly Dictionary<string, decimal> Prices = new Dictionary<string, decimal>();
        public static string Currency = "USD";

        static FakeStore()
        {
            var file = System.IO.Path.Combine(AppContext.BaseDirectory, "catalog.json");
            if (!System.IO.File.Exists(file))
                return;
            var catalog = Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(file));
            Currency = (string)catalog["currency"];
            foreach (var pair in (Newtonsoft.Json.Linq.JObject)catalog["prices"])
                Prices[pair.Key] = (decimal)pair.Value;
        }

        static int approved;
        static int nextTransaction = 1;

        /// <summary>For tests only: the next purchase pays.</summary>
        public static void ApproveNextPurchase()
        {
            approved++;
        }

        readonly IStoreListener listener;

        internal FakeStore(IStoreListener listener, List<ProductDefinition> definitions)
        {
            this.listener = listener;
            // Products missing from Prices are left out of the collection here, while Unity keeps
            // every configured product and marks unavailable ones with availableToPurchase false.
            products = new ProductCollection(definitions.Where(d => Prices.ContainsKey(d.id)).Select(d => new Product
            {
                definition = d,
                metadata = new ProductMetadata
                {
                    localizedPrice = Prices[d.id],
                    isoCurrencyCode = Currency,
                    localizedPriceString = Prices[d.id].ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " " + Currency,
                    localizedTitle = d.id,
                },
            }).ToList());
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(Product product)
        {
            Engine.Post(() =>
            {
                if (product == null)
                    return;
                if (approved > 0)
                {
                    approved--;
                    product.transactionID = "T" + nextTransaction++;
                    product.receipt = "{\"Store\":\"" + GooglePlay.Name + "\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + product.definition.storeSpecificId + "\"}";
                    // The returned PurchaseProcessingResult is dropped, so Pending brings no later
                    // redelivery, while Unity delivers the purchase again until it is confirmed.
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                }
                else
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            });
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            // Returns the store itself for IAppleExtensions on every platform, while Unity gives
            // the Apple extension only on Apple stores.
            return this is T t ? t : default(T);
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            // Reports success without passing any earlier purchase to ProcessPurchase, while Unity
            // replays the owned products there.
            Engine.Post(() => callback(true));
        }
    }
}
