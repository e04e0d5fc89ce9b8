// Stand-in for the Unity IAP store (UnityEngine.Purchasing): configuration, initialization and the
// store controller. No money changes hands here: every purchase is answered as declined, unless a
// test's own call to StandInStore.NextPurchaseSucceeds has allowed that one purchase.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
	public interface IStoreListener
	{
		void OnInitializeFailed(InitializationFailureReason error);

		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

		void OnPurchaseFailed(Product i, PurchaseFailureReason p);

		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }

		void InitiatePurchase(Product product);

		void ConfirmPendingPurchase(Product product);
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
		/// <summary>
		/// Restores earlier purchases: each restored one would arrive through ProcessPurchase, then
		/// the callback gets whether the restore ran.
		/// </summary>
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IPurchasingModule
	{
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

		private StandardPurchasingModule()
		{
		}

		public static StandardPurchasingModule Instance()
		{
			return instance;
		}
	}

	/// <summary>Collects the products the game offers; a second product with the same id is ignored.</summary>
	public class ConfigurationBuilder
	{
		private readonly List<ProductDefinition> products = new List<ProductDefinition>();

		private ConfigurationBuilder()
		{
		}

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			if (first == null)
			{
				throw new ArgumentNullException("first");
			}
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			ProductDefinition definition = new ProductDefinition(id, type);
			if (!products.Contains(definition))
			{
				products.Add(definition);
			}
			return this;
		}

		internal IEnumerable<ProductDefinition> Products
		{
			get { return products; }
		}
	}

	public static class UnityPurchasing
	{
		/// <summary>
		/// Hands the listener a controller whose products are exactly those added to the builder.
		/// The answer comes at once; a builder without products fails with NoProductsAvailable.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (listener == null)
			{
				throw new ArgumentNullException("listener");
			}
			if (builder == null)
			{
				throw new ArgumentNullException("builder");
			}
			List<Product> products = new List<Product>();
			foreach (ProductDefinition definition in builder.Products)
			{
				products.Add(new Product(definition, new ProductMetadata()));
			}
			if (products.Count == 0)
			{
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			StoreController controller = new StoreController(listener, new ProductCollection(products));
			listener.OnInitialized(controller, new ExtensionProvider());
		}
	}

	/// <summary>
	/// The store behind the controller. A purchase is declined (PaymentDeclined) unless
	/// StandInStore.NextPurchaseSucceeds armed it; an allowed one gets a receipt and goes to the
	/// listener's ProcessPurchase. A purchase the listener leaves Pending stays open until
	/// ConfirmPendingPurchase, and another purchase of that product meanwhile fails with
	/// ExistingPurchasePending.
	/// </summary>
	internal sealed class StoreController : IStoreController
	{
		private readonly IStoreListener listener;
		private readonly HashSet<string> pending = new HashSet<string>();

		internal StoreController(IStoreListener listener, ProductCollection products)
		{
			this.listener = listener;
			this.products = products;
		}

		public ProductCollection products { get; private set; }

		public void InitiatePurchase(Product product)
		{
			if (product == null || products.WithID(product.definition.id) != product || !product.availableToPurchase)
			{
				listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
				return;
			}
			string id = product.definition.id;
			if (pending.Contains(id))
			{
				listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
				return;
			}
			if (!StandInStore.TakeAllowedPurchase(id))
			{
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}
			product.transactionID = Guid.NewGuid().ToString("N");
			product.receipt = JsonSerializer.Serialize(new Dictionary<string, string>
			{
				{ "Store", StandInStore.StoreName },
				{ "TransactionID", product.transactionID },
				{ "Payload", string.Empty }
			});
			if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
			{
				pending.Add(id);
			}
		}

		public void ConfirmPendingPurchase(Product product)
		{
			if (product != null)
			{
				pending.Remove(product.definition.id);
			}
		}
	}

	internal sealed class ExtensionProvider : IExtensionProvider
	{
		private readonly AppleExtensions apple = new AppleExtensions();

		public T GetExtension<T>() where T : IStoreExtension
		{
			return apple is T ? (T)(object)apple : default(T);
		}
	}

	/// <summary>The stand-in store holds no earlier purchases: a restore runs and restores nothing.</summary>
	internal sealed class AppleExtensions : IAppleExtensions
	{
		public void RestoreTransactions(Action<bool> callback)
		{
			if (callback != null)
			{
				callback(true);
			}
		}
	}
}
