// Stand-in for the Unity IAP store (UnityEngine.Purchasing): the product types the scripts read
// (definition, store listing, receipt) and the enums the store answers with.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
		NonConsumable,
		Subscription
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

	/// <summary>
	/// What the game configured: the product id and its kind. Two definitions with the same id are
	/// the same product.
	/// </summary>
	public class ProductDefinition
	{
		public ProductDefinition(string id, ProductType type)
		{
			if (string.IsNullOrEmpty(id))
			{
				throw new ArgumentException("A product needs an id.", "id");
			}
			this.id = id;
			this.type = type;
		}

		public string id { get; private set; }

		public ProductType type { get; private set; }

		public override bool Equals(object obj)
		{
			ProductDefinition other = obj as ProductDefinition;
			return other != null && other.id == id;
		}

		public override int GetHashCode()
		{
			return id.GetHashCode();
		}
	}

	/// <summary>
	/// The store's listing of a product. The stand-in store has no price list: a product's listing
	/// is empty (no title, price 0, no currency).
	/// </summary>
	public class ProductMetadata
	{
		public ProductMetadata()
		{
			localizedPriceString = string.Empty;
			localizedTitle = string.Empty;
			localizedDescription = string.Empty;
			isoCurrencyCode = string.Empty;
		}

		public string localizedPriceString { get; private set; }

		public string localizedTitle { get; private set; }

		public string localizedDescription { get; private set; }

		public string isoCurrencyCode { get; private set; }

		public decimal localizedPrice { get; private set; }
	}

	/// <summary>
	/// A configured product as the store knows it. It carries a receipt only after a purchase of it
	/// went through.
	/// </summary>
	public class Product
	{
		internal Product(ProductDefinition definition, ProductMetadata metadata)
		{
			this.definition = definition;
			this.metadata = metadata;
			availableToPurchase = true;
		}

		public ProductDefinition definition { get; private set; }

		public ProductMetadata metadata { get; internal set; }

		public bool availableToPurchase { get; internal set; }

		/// <summary>The store receipt (Unity's unified JSON form), or null before any purchase.</summary>
		public string receipt { get; internal set; }

		public string transactionID { get; internal set; }
	}

	/// <summary>The products a store controller was initialized with.</summary>
	public class ProductCollection
	{
		private readonly Dictionary<string, Product> byId = new Dictionary<string, Product>();

		internal ProductCollection(IEnumerable<Product> products)
		{
			foreach (Product product in products)
			{
				byId[product.definition.id] = product;
			}
		}

		/// <summary>The product with that id, or null if it was not configured.</summary>
		public Product WithID(string id)
		{
			Product product;
			return id != null && byId.TryGetValue(id, out product) ? product : null;
		}
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}

		public Product purchasedProduct { get; private set; }
	}
}
