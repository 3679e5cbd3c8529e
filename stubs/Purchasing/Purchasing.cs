// Stand-in for Unity IAP: a local store that knows the configured products and declines every purchase unless a test sets ApprovePurchases; it prints its answer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing {
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public static class AppleAppStore { public const string Name = "AppleAppStore"; }
	public static class GooglePlay { public const string Name = "GooglePlay"; }

	public interface IPurchasingModule {}
	public interface IStoreExtension {}

	public interface IAppleExtensions : IStoreExtension {
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider {
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IStoreController {
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
	}

	public interface IStoreListener {
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
	}

	public class StandardPurchasingModule : IPurchasingModule {
		/// <summary>Set by a test: purchases succeed instead of being declined.</summary>
		public static bool ApprovePurchases;
		/// <summary>Local price of each product id (default 0.99), set by the host.</summary>
		public static Dictionary<string, decimal> Prices = new Dictionary<string, decimal>();

		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class IDs : IEnumerable<KeyValuePair<string, string>> {
		readonly Dictionary<string, string> storeIds = new Dictionary<string, string>();
		public void Add(string id, params string[] stores) { foreach (var s in stores) storeIds[s] = id; }
		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return storeIds.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class ConfigurationBuilder {
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs) {
			string storeId = storeIDs.Where(p => p.Key == GooglePlay.Name).Select(p => p.Value).FirstOrDefault() ?? id;
			products.Add(new ProductDefinition(id, storeId, type));
			return this;
		}
	}

	public class ProductDefinition {
		public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }
	}

	public class ProductMetadata {
		public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice) {
			localizedPriceString = priceString; localizedTitle = title; localizedDescription = description; isoCurrencyCode = currencyCode; this.localizedPrice = localizedPrice;
		}
		public string localizedPriceString { get; private set; }
		public string localizedTitle { get; private set; }
		public string localizedDescription { get; private set; }
		public string isoCurrencyCode { get; private set; }
		public decimal localizedPrice { get; private set; }
	}

	public class Product {
		internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get { return true; } }
		public string transactionID { get; internal set; }
		public override string ToString() { return definition.id; }
	}

	public class ProductCollection {
		internal readonly List<Product> all = new List<Product>();
		public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs {
		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
		public Product purchasedProduct { get; private set; }
	}

	public static class UnityPurchasing {
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
			var store = new LocalStore(listener);
			foreach (var d in builder.products) {
				decimal price;
				if (!StandardPurchasingModule.Prices.TryGetValue(d.id, out price)) price = 0.99m;
				store.products.all.Add(new Product(d, new ProductMetadata("$" + price.ToString(System.Globalization.CultureInfo.InvariantCulture), d.id, d.id, "USD", price)));
			}
			listener.OnInitialized(store, store);
		}

		class LocalStore : IStoreController, IExtensionProvider, IAppleExtensions {
			readonly IStoreListener listener;
			int transactions;
			public LocalStore(IStoreListener listener) { this.listener = listener; products = new ProductCollection(); }
			public ProductCollection products { get; private set; }

			public void InitiatePurchase(string productId) {
				var product = products.WithID(productId);
				if (product == null) {
					listener.OnPurchaseFailed(new Product(new ProductDefinition(productId, productId, ProductType.Consumable), null), PurchaseFailureReason.ProductUnavailable);
				} else if (!StandardPurchasingModule.ApprovePurchases) {
					Console.WriteLine("purchase declined: " + product.definition.storeSpecificId);
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				} else {
					Console.WriteLine("purchase approved: " + product.definition.storeSpecificId);
					product.transactionID = "local-" + (++transactions);
					listener.ProcessPurchase(new PurchaseEventArgs(product));
				}
			}

			public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }
			public void RestoreTransactions(Action<bool> callback) { callback(true); }
		}
	}
}
