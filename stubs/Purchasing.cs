// Stand-in for the engine's in-app purchasing (UnityEngine.Purchasing): the current StoreController API and
// the legacy codeless listener, both over one offline store with a fixed catalogue and price table.
// Purchases are answered unpaid (OnPurchaseFailed, PaymentDeclined). Only a test may make the store pay, by
// setting StoreController.PayForTests; then a purchase goes pending, is confirmed and the product gets a receipt.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
        UserCancelled, PaymentDeclined
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
        public string id { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(string price) { localizedPriceString = price; }
        public string localizedPriceString { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool hasReceipt { get; internal set; }
        public string receipt { get; internal set; }
    }

    public class CartItem
    {
        public CartItem(Product product) { Product = product; }
        public Product Product { get; }
    }

    public interface ICart
    {
        IReadOnlyList<CartItem> Items();
    }

    internal sealed class Cart : ICart
    {
        private readonly List<CartItem> items = new List<CartItem>();
        public Cart(Product product) { if (product != null) items.Add(new CartItem(product)); }
        public IReadOnlyList<CartItem> Items() => items;
    }

    public abstract class Order
    {
        protected Order(ICart cart) { CartOrdered = cart; }
        public ICart CartOrdered { get; }
    }

    public class PendingOrder : Order { public PendingOrder(ICart cart) : base(cart) { } }

    public class ConfirmedOrder : Order { public ConfirmedOrder(ICart cart) : base(cart) { } }

    public class FailedOrder : Order
    {
        public FailedOrder(ICart cart, PurchaseFailureReason reason, string details) : base(cart)
        {
            FailureReason = reason;
            Details = details;
        }
        public PurchaseFailureReason FailureReason { get; }
        public string Details { get; }
    }

    public class ProductFetchFailed
    {
        public List<ProductDefinition> FailedFetchProducts { get; }
        public string FailureReason { get; }
    }

    public class StoreConnectionFailureDescription
    {
        public string message { get; }
    }

    /// <summary>The offline store: the catalogue with its prices (product ids as src names them) and receipts.</summary>
    internal static class OfflineStore
    {
        internal static readonly List<Product> Catalogue = new List<Product>
        {
            Make("com.mycompany.mygame.my_vip_pass_subscription", ProductType.Subscription, "$4.99"),
            Make("day", ProductType.Consumable, "$0.99"),
            Make("life", ProductType.NonConsumable, "$19.99"),
        };

        private static Product Make(string id, ProductType type, string price) =>
            new Product(new ProductDefinition(id, type), new ProductMetadata(price));

        internal static Product Find(string id) => Catalogue.FirstOrDefault(p => p.definition.id == id);

        /// <summary>A fresh device for a new test: no receipts, no paying, a new store connection.</summary>
        internal static void Forget()
        {
            foreach (Product p in Catalogue) { p.hasReceipt = false; p.receipt = null; }
            StoreController.PayForTests = false;
            UnityIAPServices.Forget();
        }
    }

    public class StoreController
    {
        /// <summary>
        /// False by default; only a test sets it, to have purchases paid. Setting it back to false takes back the
        /// receipts of those purchases, so that no later test finds them.
        /// </summary>
        public static bool PayForTests
        {
            get => pay;
            set { pay = value; if (!value) foreach (Product p in OfflineStore.Catalogue) { p.hasReceipt = false; p.receipt = null; } }
        }
        private static bool pay;

        private readonly List<Product> fetched = new List<Product>();
        private bool connected;

        internal StoreController() { }

        public event Action<PendingOrder> OnPurchasePending;
        public event Action<Order> OnPurchaseConfirmed;
        public event Action<FailedOrder> OnPurchaseFailed;
        public event Action<StoreConnectionFailureDescription> OnStoreDisconnected;
        public event Action<List<Product>> OnProductsFetched;

        /// <summary>Connects at once and fetches the catalogue, as the store's configured products.</summary>
        public Task Connect()
        {
            connected = true;
            FetchProducts(OfflineStore.Catalogue.Select(p => p.definition).ToList());
            return Task.CompletedTask;
        }

        public void FetchProducts(List<ProductDefinition> definitions)
        {
            var found = new List<Product>();
            foreach (ProductDefinition d in definitions)
            {
                Product p = OfflineStore.Find(d.id);
                if (p == null) continue;
                found.Add(p);
                if (!fetched.Contains(p)) fetched.Add(p);
            }
            OnProductsFetched?.Invoke(found);
        }

        public IReadOnlyList<Product> GetProducts() => fetched;

        public void PurchaseProduct(string productId)
        {
            Product product = fetched.FirstOrDefault(p => p.definition.id == productId);
            var cart = new Cart(product);
            if (!connected)
                OnPurchaseFailed?.Invoke(new FailedOrder(cart, PurchaseFailureReason.PurchasingUnavailable, "Store not connected"));
            else if (product == null)
                OnPurchaseFailed?.Invoke(new FailedOrder(cart, PurchaseFailureReason.ProductUnavailable, "Unknown product " + productId));
            else if (!PayForTests)
                OnPurchaseFailed?.Invoke(new FailedOrder(cart, PurchaseFailureReason.PaymentDeclined, "Payment declined (store stand-in)"));
            else
            {
                OnPurchasePending?.Invoke(new PendingOrder(cart));
                product.hasReceipt = true;
                product.receipt = "{\"Store\":\"stand-in\",\"TransactionID\":\"test-" + Guid.NewGuid().ToString("N") + "\"}";
                OnPurchaseConfirmed?.Invoke(new ConfirmedOrder(cart));
            }
        }
    }

    public static class UnityIAPServices
    {
        private static StoreController shared;
        public static StoreController StoreController() => shared ??= new StoreController();
        internal static void Forget() => shared = null;
    }

    // Legacy (codeless) API, used by LevelChanger: the same offline store's products.
    public class ProductCollection
    {
        public Product WithID(string id) => OfflineStore.Find(id);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
    }

    public class CodelessIAPStoreListener
    {
        private sealed class Controller : IStoreController
        {
            public ProductCollection products { get; } = new ProductCollection();
        }

        private static CodelessIAPStoreListener instance;
        public static CodelessIAPStoreListener Instance => instance ??= new CodelessIAPStoreListener();
        public IStoreController StoreController { get; } = new Controller();
    }
}
