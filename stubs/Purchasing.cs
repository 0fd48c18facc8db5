// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that answers unpaid; every purchase is declined unless a test sets StandInStore.nextPurchaseSucceeds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	// Stand-in only, not Unity IAP: set by a test's own code, never by a start, setting or command.
	public static class StandInStore
	{
		public static bool available = true;
		public static bool nextPurchaseSucceeds;
	}

	/// <summary>
	/// Each enum holds only the one member used here; Unity IAP's enums have more.
	/// </summary>
	public enum ProductType { NonConsumable }
	public enum PurchaseProcessingResult { Complete }
	public enum PurchaseFailureReason { PaymentDeclined }
	public enum InitializationFailureReason { NoProductsAvailable }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
	}

	public interface IExtensionProvider
	{
	}

	public interface IPurchasingModule
	{
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
	}

	public class ConfigurationBuilder
	{
		internal List<ProductDefinition> mProducts = new List<ProductDefinition>();

		/// <summary>
		/// The modules are ignored; Unity IAP picks its store from them.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			mProducts.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			this.type = type;
		}

		public string id { get; }
		public ProductType type { get; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; internal set; }
	}

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		public ProductMetadata metadata { get; internal set; }
	}

	public class ProductCollection
	{
		internal Product[] mAll;

		public Product WithID(string id) => mAll.FirstOrDefault(p => p.definition.id == id);
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; internal set; }
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (!StandInStore.available)
			{
				Console.Out.WriteLine("Store: unavailable");
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			// Every product gets the same price string, where Unity IAP reads localized prices
			// from the store.
			Product[] all = builder.mProducts.Select(d => new Product
			{
				definition = d,
				metadata = new ProductMetadata { localizedPriceString = "$0.99" }
			}).ToArray();
			Console.Out.WriteLine("Store: " + all.Length + " products");
			StandInController controller = new StandInController(listener, new ProductCollection { mAll = all });
			// Called at once, inside Initialize, where Unity IAP reports initialization later and
			// asynchronously.
			listener.OnInitialized(controller, controller);
		}
	}

	class StandInController : IStoreController, IExtensionProvider
	{
		IStoreListener mListener;

		public StandInController(IStoreListener listener, ProductCollection products)
		{
			mListener = listener;
			this.products = products;
		}

		public ProductCollection products { get; }

		public void InitiatePurchase(string productId) => InitiatePurchase(products.WithID(productId));

		public void InitiatePurchase(Product product)
		{
			if (product == null)
			{
				Console.Out.WriteLine("Store: unknown product");
				return;
			}
			if (StandInStore.nextPurchaseSucceeds)
			{
				StandInStore.nextPurchaseSucceeds = false;
				Console.Out.WriteLine("Store: purchase " + product.definition.id + " paid");
				mListener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
				return;
			}
			Console.Out.WriteLine("Store: purchase " + product.definition.id + " failed: " + PurchaseFailureReason.PaymentDeclined);
			mListener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
		}
	}
}
