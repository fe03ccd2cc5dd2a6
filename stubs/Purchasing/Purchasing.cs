// Stand-in for the in-app billing plug-in (UnityEngine.Purchasing). The store initializes, during
// the next frame, with the products the game declares; every purchase then fails as unpaid
// (PaymentDeclined). Only test code may set StandInStore.Paid = true, which makes purchases go
// through (ProcessPurchase); non-consumables bought so are delivered again at the next
// initialization, as a store restores them. The store's price list is Purchasing/prices.json beside
// the stand-in (product id -> price text), read when the store initializes.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using StandIns;

namespace UnityEngine.Purchasing
{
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

    public class ProductDefinition
    {
        public readonly string id;
        public readonly ProductType type;

        internal ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }
    }

    public class ProductMetadata
    {
        /// <summary>
        /// Only the price text is kept here. The real ProductMetadata also gives the localized
        /// title and description, the decimal price and the ISO currency code.
        /// </summary>
        public readonly string localizedPriceString;

        internal ProductMetadata(string localizedPriceString)
        {
            this.localizedPriceString = localizedPriceString;
        }
    }

    public class Product
    {
        public readonly ProductDefinition definition;
        /// <summary>
        /// The real Product also carries availableToPurchase, transactionID, receipt and
        /// hasReceipt, which this stub lacks.
        /// </summary>
        public readonly ProductMetadata metadata;

        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }
    }

    public class ProductCollection
    {
        public readonly Product[] all;

        internal ProductCollection(Product[] all)
        {
            this.all = all;
        }

        public Product WithID(string id)
        {
            return Array.Find(all, x => x.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public readonly Product purchasedProduct;

        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public interface IPurchasingModule
    {
    }

    /// <summary>
    /// Empty here, whereas the real interface hands out store-specific extensions through
    /// GetExtension.
    /// </summary>
    public interface IExtensionProvider
    {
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
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    /// <summary>The products the game declares.</summary>
    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        /// <summary>
        /// The modules are ignored here, whereas the real builder is configured by the modules it
        /// is given.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.RemoveAll(x => x.id == id);
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore store = new StandInStore(listener, builder.products);
            PlugInFrames.NextFrame(store.Initialize);
        }
    }

    /// <summary>The store behind the billing stand-in.</summary>
    public class StandInStore : IStoreController, IExtensionProvider
    {
        /// <summary>Off: every purchase fails as unpaid. Only test code sets it on.</summary>
        public static bool Paid;

        /// <summary>The store's price list (Purchasing/prices.json beside the stand-in); a product with no price shows an empty one.</summary>
        private static readonly string PriceListPath = Path.Combine(AppContext.BaseDirectory, "Purchasing", "prices.json");

        /// <summary>Non-consumables bought (paid) on this device.</summary>
        private static readonly HashSet<string> owned = new HashSet<string>();

        private readonly IStoreListener listener;
        private readonly ProductCollection collection;
        private Product purchasing;

        internal StandInStore(IStoreListener listener, List<ProductDefinition> definitions)
        {
            this.listener = listener;
            Dictionary<string, string> prices = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(PriceListPath));
            collection = new ProductCollection(definitions.ConvertAll(d =>
            {
                string price;
                prices.TryGetValue(d.id, out price);
                return new Product(d, new ProductMetadata(price ?? string.Empty));
            }).ToArray());
        }

        public ProductCollection products { get { return collection; } }

        internal void Initialize()
        {
            if (collection.all.Length == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            listener.OnInitialized(this, this);
            foreach (Product p in collection.all)
            {
                if (owned.Contains(p.definition.id))
                {
                    listener.ProcessPurchase(new PurchaseEventArgs(p));
                }
            }
        }

        public void InitiatePurchase(Product product)
        {
            if (purchasing != null)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
                return;
            }
            purchasing = product;
            PlugInFrames.NextFrame(() =>
            {
                purchasing = null;
                if (!Paid)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                if (product.definition.type != ProductType.Consumable)
                {
                    owned.Add(product.definition.id);
                }
                // The ProcessPurchase result is ignored, so a Pending answer counts as complete
                // here. The real store keeps such a purchase pending until ConfirmPendingPurchase,
                // which this IStoreController lacks, and delivers it again at the next
                // initialization.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }

        internal static void Reset()
        {
            Paid = false;
            owned.Clear();
        }
    }
}
