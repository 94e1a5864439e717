// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that answers unpaid; only a test's FakeStore.ApprovePurchase lets one purchase through.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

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
            if (builder.products.Count == 0)
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
            else
                listener.OnInitialized(store, store);
        }
    }

    // The store itself, like Unity's own fake store: every product costs "$0.01" (0.01 USD). No
    // purchase goes through (the user cancels) unless a test approved it with ApprovePurchase.
    public class FakeStore : IStoreController, IExtensionProvider, IAppleExtensions, IAppleConfiguration
    {
        static readonly List<string> _approved = new List<string>();
        IStoreListener _listener;
        ProductCollection _products;

        // Test hook: the next purchase of this product is paid and goes through.
        public static void ApprovePurchase(string productId)
        {
            lock (_approved)
                _approved.Add(productId);
        }

        internal void Open(IStoreListener listener, List<ProductDefinition> definitions)
        {
            _listener = listener;
            _products = new ProductCollection(definitions.Select(d =>
                new Product(d, new ProductMetadata("$0.01", "Fake title for " + d.id, "Fake description", "USD", 0.01m), true)));
        }

        public ProductCollection products { get { return _products; } }

        public void InitiatePurchase(string productId)
        {
            Product product = _products.WithID(productId);
            if (product == null)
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
            product.receipt = JsonConvert.SerializeObject(new { Store = "fake", TransactionID = product.transactionID, Payload = "ThisIsFakeReceiptData" });
            _listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public T GetExtension<T>() { return (T)(object)this; }
        public void SetStorePromotionVisibility(Product product, AppleStorePromotionVisibility visible) { }
        public void ContinuePromotionalPurchases() { }
        public void SetApplePromotionalPurchaseInterceptorCallback(Action<Product> callback) { }
    }
}
