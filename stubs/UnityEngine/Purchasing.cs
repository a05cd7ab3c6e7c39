// Stand-in for Unity IAP (UnityEngine.Purchasing): a fake store whose billing answers every purchase unpaid unless the host switches it to pay.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum FakeStoreUIMode
    {
        Default
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public interface IPurchasingModule
    {
    }

    public interface IExtensionProvider
    {
    }

    public interface IGooglePlayConfiguration
    {
        void SetPublicKey(string key);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        private StandardPurchasingModule()
        {
        }

        public FakeStoreUIMode useFakeStoreUIMode { get; set; }

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    // The store ids of one product: store name -> id in that store.
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> ids = new Dictionary<string, string>();

        public void Add(string id, string store)
        {
            ids[store] = id;
        }

        internal string Get(string store)
        {
            string id;
            return ids.TryGetValue(store, out id) ? id : null;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return ids.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ConfigurationBuilder
    {
        private readonly GooglePlayConfiguration googlePlay = new GooglePlayConfiguration();
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first)
        {
            return new ConfigurationBuilder();
        }

        // The fake store plays Google Play: the store id is the "GooglePlay" entry, else the product id.
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeId = storeIDs == null ? null : storeIDs.Get("GooglePlay");
            definitions.Add(new ProductDefinition(id, storeId ?? id, type));
            return this;
        }

        public T Configure<T>()
        {
            return googlePlay is T ? (T)(object)googlePlay : default(T);
        }

        private class GooglePlayConfiguration : IGooglePlayConfiguration
        {
            public void SetPublicKey(string key)
            {
                FakeBilling.PublicKey = key;
            }
        }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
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

        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata, bool availableToPurchase)
        {
            this.definition = definition;
            this.metadata = metadata;
            this.availableToPurchase = availableToPurchase;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
        public string receipt { get; internal set; } // null until paid
    }

    public class ProductCollection
    {
        private readonly Product[] products;

        internal ProductCollection(Product[] products)
        {
            this.products = products;
        }

        public Product[] all
        {
            get { return products; }
        }

        public Product WithID(string id)
        {
            for (int i = 0; i < products.Length; i++)
            {
                if (products[i].definition.id == id)
                {
                    return products[i];
                }
            }
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public static class UnityPurchasing
    {
        // Answers on the next frame, as the store's connection does: OnInitialized with one product
        // per AddProduct, or OnInitializeFailed(NoProductsAvailable). There is no store listing, so
        // the products have a price but no title or description.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            EngineLoop.NextFrame(() => Answer(listener, builder));
        }

        static void Answer(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder == null || builder.definitions.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            Product[] products = new Product[builder.definitions.Count];
            for (int i = 0; i < products.Length; i++)
            {
                ProductDefinition definition = builder.definitions[i];
                decimal price = FakeBilling.GetPrice(definition.id);
                string priceString = "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
                products[i] = new Product(definition, new ProductMetadata(priceString, "", "", "USD", price), true);
                if (definition.type != ProductType.Consumable && FakeBilling.Owned.Contains(definition.id))
                {
                    products[i].receipt = FakeBilling.Receipt(definition);
                }
            }
            FakeStoreController controller = new FakeStoreController(listener, new ProductCollection(products));
            FakeBilling.LastController = controller;
            listener.OnInitialized(controller, new FakeExtensionProvider());
        }

        private class FakeExtensionProvider : IExtensionProvider
        {
        }

        private class FakeStoreController : IStoreController
        {
            private readonly IStoreListener listener;

            public FakeStoreController(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            // The purchase dialog answers on the next frame.
            public void InitiatePurchase(string productId)
            {
                FakeBilling.Purchases.Add(productId);
                EngineLoop.NextFrame(() => Answer(productId));
            }

            void Answer(string productId)
            {
                Product product = products.WithID(productId);
                if (product == null)
                {
                    ProductDefinition unknown = new ProductDefinition(productId, productId, ProductType.Consumable);
                    listener.OnPurchaseFailed(new Product(unknown, new ProductMetadata("", productId, "", "USD", 0m), false), PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                if (!FakeBilling.Pays)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                    return;
                }
                product.receipt = FakeBilling.Receipt(product.definition);
                if (product.definition.type != ProductType.Consumable)
                {
                    FakeBilling.Owned.Add(product.definition.id);
                }
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
        }
    }

    // The billing side of the fake store. Everything here is for the host, none of it is Unity's.
    public static class FakeBilling
    {
        private static readonly Dictionary<string, decimal> prices = new Dictionary<string, decimal>();
        private static int transactions;

        public static bool Pays; // host hook: false (default) answers every purchase unpaid (UserCancelled); true pays it
        public static string PublicKey { get; internal set; } // host hook: the key given to IGooglePlayConfiguration.SetPublicKey
        public static IStoreController LastController { get; internal set; } // host hook: the controller of the last successful Initialize
        public static readonly List<string> Purchases = new List<string>(); // host hook: product ids of every InitiatePurchase, paid or not
        public static readonly HashSet<string> Owned = new HashSet<string>(); // host hook: non-consumables paid so far; they come back with a receipt on the next Initialize

        // Called by EngineLoop.Reset: the price a product shows (default 0.99)
        public static void SetPrice(string productId, decimal price)
        {
            prices[productId] = price;
        }

        internal static decimal GetPrice(string productId)
        {
            decimal price;
            return prices.TryGetValue(productId, out price) ? price : 0.99m;
        }

        internal static string Receipt(ProductDefinition definition)
        {
            transactions++;
            return "{\"Store\":\"fake\",\"TransactionID\":\"fake-" + transactions + "\",\"ProductID\":\"" + definition.storeSpecificId + "\"}";
        }

        // Called by EngineLoop.Reset: unpaid billing, default prices, no key, no controller, no purchases, nothing owned
        internal static void Reset()
        {
            Pays = false;
            prices.Clear();
            transactions = 0;
            PublicKey = null;
            LastController = null;
            Purchases.Clear();
            Owned.Clear();
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    // Receipt validation is not stood in for; a namespace exists once it declares a type, and IngameStore imports this one.
    internal class SecurityPlaceholder
    {
    }
}
