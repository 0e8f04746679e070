// Stand-in for Unity IAP (UnityEngine.Purchasing): a plain replacement so the game's scripts run without Unity.
// No store is reachable, so it answers "unpaid": UnityPurchasing.Initialize calls OnInitializeFailed
// (PurchasingUnavailable) and nothing can be bought.
//
// Test hooks (StoreHost, not part of Unity IAP):
// - StoreHost.MakePaid(): from then on Initialize calls OnInitialized with the builder's products, and
//   InitiatePurchase calls ProcessPurchase with the product bought; every product's price is 0.
// - StoreHost.Reset(): unpaid again.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum AppStore { GooglePlay }
    public enum ProductType { NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum InitializationFailureReason { PurchasingUnavailable }
    public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable }

    public interface IPurchasingModule { }
    public interface IExtensionProvider { }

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
        void InitiatePurchase(Product product);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance(AppStore store) { return new StandardPurchasingModule(); }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id) { this.id = id; }

        public string id { get; private set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(decimal price)
        {
            localizedPrice = price;
            // Gives a bare invariant number such as "0.00". In Unity IAP the store supplies a
            // localized string with its currency.
            localizedPriceString = price.ToString("0.00", CultureInfo.InvariantCulture);
        }

        public decimal localizedPrice { get; private set; }
        public string localizedPriceString { get; private set; }
    }

    public class Product
    {
        public Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
    }

    public class ProductCollection
    {
        readonly List<Product> list;

        public ProductCollection(IEnumerable<Product> products) { list = products.ToList(); }

        public Product WithID(string id) { return list.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

        public Product purchasedProduct { get; private set; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (!StoreHost.Paid) { listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable); return; }
            ProductCollection products = new ProductCollection(builder.products.Select(d => new Product(d, new ProductMetadata(0m))));
            listener.OnInitialized(new StoreController(listener, products), new ExtensionProvider());
        }

        class ExtensionProvider : IExtensionProvider { }

        class StoreController : IStoreController
        {
            readonly IStoreListener listener;

            public StoreController(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            /// <summary>
            /// The value ProcessPurchase returns is ignored here, while Unity IAP keeps a purchase
            /// pending until Complete is returned.
            /// </summary>
            public void InitiatePurchase(Product product)
            {
                if (!StoreHost.Paid) listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
                else if (product == null || products.WithID(product.definition.id) == null)
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                else listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
        }
    }

    // Test hooks for the store (see the file header).
    public static class StoreHost
    {
        public static bool Paid { get; private set; }

        public static void MakePaid() { Paid = true; }

        public static void Reset() { Paid = false; }
    }
}
