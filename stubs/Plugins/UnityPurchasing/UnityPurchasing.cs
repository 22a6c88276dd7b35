// Stands in for Unity IAP (UnityEngine.Purchasing): a store that answers unpaid; initialisation succeeds, every purchase fails unless a test sets StandardPurchasingModule.TestPurchaseSucceeds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public interface IPurchasingModule { }
	public interface IStoreConfiguration { }
	public interface IStoreExtension { }
	public interface IGooglePlayConfiguration : IStoreConfiguration { void SetPublicKey(string key); }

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
		void InitiatePurchase(Product product, string payload);
		void InitiatePurchase(string productId);
		void InitiatePurchase(string productId, string payload);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		/// <summary>Off unless a test turns it on: then a purchase succeeds (ProcessPurchase) instead of failing.</summary>
		public static bool TestPurchaseSucceeds { get; set; }

		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder : IGooglePlayConfiguration
	{
		public readonly List<ProductDefinition> products = new List<ProductDefinition>();
		public string GooglePlayPublicKey { get; private set; }

		/// <summary>
		/// The modules passed in are ignored; every call gives a new, empty builder.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			this.products.RemoveAll(x => x.id == id);
			this.products.Add(new ProductDefinition(id, id, type));
			return this;
		}

		/// <summary>
		/// Gives the builder itself cast to T, so only IGooglePlayConfiguration works; any other
		/// configuration type throws InvalidCastException, while Unity IAP hands back the store's
		/// own configuration object.
		/// </summary>
		public T Configure<T>() where T : IStoreConfiguration { return (T)(object)this; }

		void IGooglePlayConfiguration.SetPublicKey(string key) { this.GooglePlayPublicKey = key; }
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (builder.products.Count == 0)
			{
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			var store = new Store(listener, builder.products.Select(x => new Product(x)).ToArray());
			// Runs before Initialize returns, while Unity IAP reports initialisation later, once
			// the store has answered.
			listener.OnInitialized(store, store);
		}

		private sealed class Store : IStoreController, IExtensionProvider
		{
			private readonly IStoreListener listener;
			private readonly List<Product> pending = new List<Product>();

			public Store(IStoreListener listener, Product[] all)
			{
				this.listener = listener;
				this.products = new ProductCollection(all);
			}

			public ProductCollection products { get; private set; }

			public void InitiatePurchase(Product product) { this.InitiatePurchase(product, string.Empty); }
			public void InitiatePurchase(string productId) { this.InitiatePurchase(productId, string.Empty); }
			public void InitiatePurchase(string productId, string payload) { this.InitiatePurchase(this.products.WithID(productId), payload); }

			public void InitiatePurchase(Product product, string payload)
			{
				if (product == null || !product.availableToPurchase) this.listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
				else if (this.pending.Contains(product)) this.listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
				else if (!StandardPurchasingModule.TestPurchaseSucceeds) this.listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				else
				{
					product.transactionID = Guid.NewGuid().ToString("N");
					product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + payload + "\"}";
					this.pending.Add(product);
					// ProcessPurchase runs inside InitiatePurchase here, while Unity IAP calls it
					// later, after the store has processed the payment.
					if (this.listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete) this.ConfirmPendingPurchase(product);
				}
			}

			public void ConfirmPendingPurchase(Product product) { this.pending.Remove(product); }

			/// <summary>
			/// Always default(T), which is null for the interface types, while Unity IAP returns
			/// the store's extension object.
			/// </summary>
			public T GetExtension<T>() where T : IStoreExtension { return default(T); }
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
		/// <summary>
		/// These are fixed values, not prices from a store: every product reads "---" and "JPY"
		/// with a zero price.
		/// </summary>
		public string localizedPriceString = "---";
		public string localizedTitle;
		public string localizedDescription = string.Empty;
		public string isoCurrencyCode = "JPY";
		public decimal localizedPrice;
	}

	public class Product
	{
		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
			this.metadata = new ProductMetadata { localizedTitle = definition.id };
			this.availableToPurchase = true;
		}

		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get; private set; }
		public string transactionID { get; internal set; }
		public string receipt { get; internal set; }
		public bool hasReceipt { get { return !string.IsNullOrEmpty(this.receipt); } }
	}

	public class ProductCollection
	{
		internal ProductCollection(Product[] all) { this.all = all; }

		public Product[] all { get; private set; }
		public Product WithID(string id) { return this.all.FirstOrDefault(x => x.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

		public Product purchasedProduct { get; private set; }
	}
}
