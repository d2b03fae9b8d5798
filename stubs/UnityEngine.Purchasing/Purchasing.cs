// Stand-in for Unity IAP (UnityEngine.Purchasing, UnityEngine.Purchasing.Extension): initialises on the next frame with
// the products configured; every purchase is declined (unpaid) unless a test sets StoreStandIn.Paying.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }
}

namespace UnityEngine.Purchasing
{
    /// Host side, not part of the store's API: nothing in src or the player sets it.
    public static class StoreStandIn
    {
        /// When true, purchases are paid: ProcessPurchase gets the product.
        public static bool Paying;
    }

    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined,
        DuplicateTransaction
    }

    public enum InitializationFailureReason
    {
        NoProductsAvailable
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
    }

    public class ProductCollection
    {
        readonly List<Product> all = new List<Product>();

        internal void Add(Product product)
        {
            all.Add(product);
        }

        public Product WithID(string id)
        {
            return all.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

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

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        /// <summary>
        /// The modules are ignored; the real builder takes its store and catalogue from them.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.RemoveAll(d => d.id == id);
            definitions.Add(new ProductDefinition { id = id, storeSpecificId = id, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store(listener);
            foreach (ProductDefinition d in builder.definitions)
            {
                // Every product gets the same fixed price string and is always available, whatever
                // the configured type; the real store reads them from the storefront.
                store.products.Add(new Product
                {
                    definition = d,
                    metadata = new ProductMetadata { localizedPriceString = "$0.99" },
                    availableToPurchase = true
                });
            }
            AllInOneMainThreadDispatcher.Later(() =>
            {
                if (builder.definitions.Count == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                Debug.Log("[iap] initialized with " + builder.definitions.Count + " products");
                listener.OnInitialized(store, store);
            });
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;
            readonly ProductCollection collection = new ProductCollection();

            public Store(IStoreListener listener)
            {
                this.listener = listener;
            }

            public ProductCollection products
            {
                get { return collection; }
            }

            public void InitiatePurchase(Product product)
            {
                Debug.Log("[iap] purchase " + product.definition.id);
                AllInOneMainThreadDispatcher.Later(() =>
                {
                    if (!StoreStandIn.Paying)
                    {
                        Debug.Log("[iap] declined " + product.definition.id);
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                        return;
                    }
                    Debug.Log("[iap] paid " + product.definition.id);
                    // The returned Pending or Complete is ignored and nothing is re-delivered on a
                    // later start, and the event carries no receipt or transaction id as the real
                    // store's does.
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                });
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return this is T extension ? extension : default(T);
            }

            /// <summary>
            /// Reports success without replaying any owned product through ProcessPurchase, as the
            /// real Apple restore does.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback)
            {
                AllInOneMainThreadDispatcher.Later(() => callback(true));
            }
        }
    }
}
