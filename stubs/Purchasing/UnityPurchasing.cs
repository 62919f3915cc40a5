// Stand-in for the Unity in-app purchasing SDK: the store initialises at once, and a purchase
// fails as unpaid unless a test approves purchases.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Only NonConsumable is defined here, whereas Unity IAP's ProductType also has Consumable and
    /// Subscription. The other enums likewise hold one value each, where Unity's have several.
    /// </summary>
    public enum ProductType
    {
        NonConsumable
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IPurchasingModule
    {
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    /// <summary>A product's id in each store, by store name.</summary>
    public class IDs : IEnumerable
    {
        private readonly Dictionary<string, string> m_ids = new Dictionary<string, string>();

        public void Add(string id, string store) => m_ids[store] = id;
        internal string For(string store, string fallback) => m_ids.TryGetValue(store, out string id) ? id : fallback;
        IEnumerator IEnumerable.GetEnumerator() => m_ids.GetEnumerator();
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public ProductType type { get; internal set; }

        /// <summary>The id in the (Android) store the receipts come from.</summary>
        public string storeSpecificId { get; internal set; }
    }

    public class Product
    {
        public readonly ProductDefinition definition;

        /// <summary>Null until the product is bought or restored.</summary>
        public string receipt { get; internal set; }

        internal Product(ProductDefinition definition) => this.definition = definition;
    }

    public class PurchaseEventArgs
    {
        public readonly Product purchasedProduct;

        internal PurchaseEventArgs(Product product) => purchasedProduct = product;
    }

    public class ConfigurationBuilder
    {
        internal readonly Dictionary<string, Product> products = new Dictionary<string, Product>();

        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIds)
        {
            string storeId = storeIds?.For(GooglePlay.Name, id) ?? id;
            products[id] = new Product(new ProductDefinition { id = id, type = type, storeSpecificId = storeId });
            return this;
        }
    }

    /// <summary>
    /// The store. Its record of bought products (id to receipt) outlives each initialisation, as
    /// an account does.
    /// </summary>
    public static class UnityPurchasing
    {
        /// <summary>Test hook: purchases are paid only while this is true; nothing else sets it.</summary>
        public static bool approvePurchases;

        /// <summary>Receipts of the products on record as bought, by product id.</summary>
        public static readonly Dictionary<string, string> Bought = new Dictionary<string, string>();

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, builder.products);
            Call(() => listener.OnInitialized(store, store));
        }

        private static void Call(Action callback)
        {
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener m_listener;
            private readonly Dictionary<string, Product> m_products;

            public Store(IStoreListener listener, Dictionary<string, Product> products)
            {
                m_listener = listener;
                m_products = products;
            }

            public T GetExtension<T>() where T : IStoreExtension => this is T extension ? extension : default(T);

            public void InitiatePurchase(string productId)
            {
                Product product = m_products[productId];
                if (!approvePurchases)
                {
                    Console.WriteLine("[store] purchase {0} failed: unpaid", productId);
                    Call(() => m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
                    return;
                }
                // The receipt carries Store, TransactionID and ProductID, whereas Unity IAP's
                // unified receipt carries Store, TransactionID and Payload.
                product.receipt = string.Format("{{\"Store\":\"{0}\",\"TransactionID\":\"{1}\",\"ProductID\":\"{2}\"}}",
                    GooglePlay.Name, Guid.NewGuid().ToString("N"), product.definition.storeSpecificId);
                Bought[productId] = product.receipt;
                Console.WriteLine("[store] purchase {0} bought", productId);
                // The PurchaseProcessingResult that is returned is ignored here, whereas Unity IAP
                // keeps a purchase answered as Pending open until it is confirmed.
                Call(() => m_listener.ProcessPurchase(new PurchaseEventArgs(product)));
            }

            /// <summary>Processes each configured product on record as bought, then answers true.</summary>
            public void RestoreTransactions(Action<bool> callback)
            {
                var restored = new List<Product>();
                foreach (Product product in m_products.Values)
                {
                    string receipt;
                    if (Bought.TryGetValue(product.definition.id, out receipt))
                    {
                        product.receipt = receipt;
                        restored.Add(product);
                    }
                }
                Console.WriteLine("[store] restore: " + (restored.Count == 0 ? "nothing"
                    : string.Join(", ", restored.ConvertAll(p => p.definition.id))));
                restored.ForEach(p => Call(() => m_listener.ProcessPurchase(new PurchaseEventArgs(p))));
                Call(() => callback?.Invoke(true));
            }
        }
    }
}
