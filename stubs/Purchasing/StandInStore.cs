// Stand-in for the Unity IAP store (UnityEngine.Purchasing): StandInStore, which Unity IAP does not
// have, holds the stand-in store's switches, for tests only. Nothing in a setting, file or
// environment variable reaches them; without a test's own call every purchase is declined.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	/// <summary>
	/// For tests only. Lets a test allow single purchases.
	/// </summary>
	public static class StandInStore
	{
		/// <summary>The store name written into the receipts of allowed purchases.</summary>
		public const string StoreName = "StandInStore";

		private static readonly Dictionary<string, int> allowedPurchases = new Dictionary<string, int>();

		/// <summary>
		/// For tests only. The next purchase of this product goes through (one purchase per call);
		/// every other purchase is still declined.
		/// </summary>
		public static void NextPurchaseSucceeds(string productId)
		{
			int count;
			allowedPurchases.TryGetValue(productId, out count);
			allowedPurchases[productId] = count + 1;
		}

		internal static bool TakeAllowedPurchase(string productId)
		{
			int count;
			if (!allowedPurchases.TryGetValue(productId, out count) || count <= 0)
			{
				return false;
			}
			if (count == 1)
			{
				allowedPurchases.Remove(productId);
			}
			else
			{
				allowedPurchases[productId] = count - 1;
			}
			return true;
		}
	}
}
