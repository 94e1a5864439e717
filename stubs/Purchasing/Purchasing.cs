// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that answers unpaid; only a test's FakeStore.ApprovePurchase lets one purchase through.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum FakeStoreUIMode { Default, StandardUser, DeveloperUser }
    public enum AppleStorePromotionVisibility { Default, Hide, Show }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void SetStorePromotionVisibility(Product product, AppleStorePromotionVisibility visible);
        void ContinuePromotionalPurchases();
    }

    public interface IAppleConfiguration
    {
        void SetApplePromotionalPurchaseInterceptorCallback(Action<Product> callback);
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
        public string id { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; }
        public string localizedTitle { get; }
        public string localizedDescription { get; }
        public string isoCurrencyCode { get; }
        public decimal localizedPrice { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata, bool available)
        {
            this.definition = definition;
            this.metadata = metadata;
            availableToPurchase = available;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase { get; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }

    public class ProductCollection
    {
        readonly Dictionary<string, Product> _byId = new Dictionary<string, Product>();

        internal ProductCollection(IEnumerable<Product> products)
        {
            foreach (Product p in products)
                _byId[p.definition.id] = p;
        }

        public Product[] all { get { return _byId.Values.ToArray(); } }

        public Product WithID(string id)
        {
            Product p;
            return id != null && _byId.TryGetValue(id, out p) ? p : null;
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; }
    }

    public class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return _instance; }
        public FakeStoreUIMode useFakeStoreUIMode { get; set; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        internal readonly FakeStore store = new FakeStore();

        ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(StandardPurchasingModule first, params StandardPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (products.All(p => p.id != id))
                products.Add(new ProductDefinition(id, type));
            return this;
        }

        public T Configure<T>() { return (T)(object)store; }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            FakeStore store = builder.store;
            store.Open(listener, builder.products);
            // Fails only when no product was declared, and products missing from the catalogue
            // still count, whereas Unity IAP reports NoProductsAvailable when none can be bought.
            // Both callbacks run before Initialize returns, while Unity IAP answers
            // asynchronously.
            if (builder.products.Count == 0)
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
            else
                listener.OnInitialized(store, store);
        }
    }

    // The store itself: it sells the products of the game's catalogue (Resources/IAPProductCatalog, Unity IAP's
    // product catalogue: title and price in USD); a declared product it does not list cannot be bought. No
    // purchase goes through (the user cancels) unless a test approved it with ApprovePurchase.
    public class FakeStore : IStoreController, IExtensionProvider, IAppleExtensions, IAppleConfiguration
    {
        static readonly List<string> _approved = new List<string>();
        // Receipt payload -> product id, for every purchase that went through.
        static readonly Dictionary<string, string> _receipts = new Dictionary<string, string>();
        IStoreListener _listener;
        ProductCollection _products;

        // Test hook: the next purchase of this product is paid and goes through.
        public static void ApprovePurchase(string productId)
        {
            lock (_approved)
                _approved.Add(productId);
        }

        // The store's own check of a receipt's payload: true when it sold that product with it.
        public static bool Verify(string payload, string productId)
        {
            string id;
            lock (_receipts)
                return payload != null && _receipts.TryGetValue(payload, out id) && id == productId;
        }

        internal void Open(IStoreListener listener, List<ProductDefinition> definitions)
        {
            _listener = listener;
            TextAsset file = Resources.Load<TextAsset>("IAPProductCatalog");
            var catalogue = file == null ? new Dictionary<string, JToken>()
                : JObject.Parse(file.text)["products"].ToDictionary(p => (string)p["id"], p => p);
            _products = new ProductCollection(definitions.Select(d =>
            {
                JToken entry;
                if (!catalogue.TryGetValue(d.id, out entry))
                    return new Product(d, new ProductMetadata("", "", "", "", 0m), false);
                decimal price = (decimal)entry["googlePrice"]["num"];
                return new Product(d, new ProductMetadata("$" + price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture),
                    (string)entry["defaultDescription"]["title"], (string)entry["defaultDescription"]["description"], "USD", price), true);
            }));
        }

        public ProductCollection products { get { return _products; } }

        public void InitiatePurchase(string productId)
        {
            Product product = _products.WithID(productId);
            if (product == null || !product.availableToPurchase)
            {
                Product unknown = new Product(new ProductDefinition(productId, ProductType.Consumable), new ProductMetadata("", "", "", "", 0m), false);
                _listener.OnPurchaseFailed(unknown, PurchaseFailureReason.ProductUnavailable);
                return;
            }
            bool approved;
            lock (_approved)
                approved = _approved.Remove(productId);
            if (!approved)
            {
                _listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                return;
            }
            product.transactionID = Guid.NewGuid().ToString();
            string payload = Guid.NewGuid().ToString("N");
            lock (_receipts)
                _receipts[payload] = productId;
            product.receipt = JsonConvert.SerializeObject(new { Store = "fake", TransactionID = product.transactionID, Payload = payload });
            // The Pending or Complete that this returns is ignored, so a pending purchase is never
            // delivered again, unlike Unity IAP, which resends it until it is confirmed.
            _listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public T GetExtension<T>() { return (T)(object)this; }
        /// <summary>
        /// Does nothing here, whereas Unity IAP passes it on to the App Store.
        /// </summary>
        public void SetStorePromotionVisibility(Product product, AppleStorePromotionVisibility visible) { }
        public void ContinuePromotionalPurchases() { }
        /// <summary>
        /// The callback is dropped and never called, whereas Unity IAP calls it when a promotional
        /// purchase starts from the App Store.
        /// </summary>
        public void SetApplePromotionalPurchaseInterceptorCallback(Action<Product> callback) { }
    }
}
