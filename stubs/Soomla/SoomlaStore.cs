// Stand-in for Soomla's SoomlaStore and the app-store billing: market purchases go unpaid (cancelled);
// PayNextMarketPurchase is test-only: a test sets it to make the next market purchase pay. Nothing else sets it.
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
	public static class SoomlaStore
	{
		public static bool PayNextMarketPurchase;

		public static void Initialize(IStoreAssets storeAssets)
		{
			StoreInfo.SetStoreAssets(storeAssets);
			if (StoreEvents.OnSoomlaStoreInitialized != null)
			{
				StoreEvents.OnSoomlaStoreInitialized();
			}
		}

		// There is no billing service, so there is nothing to restore.
		public static void RestoreTransactions()
		{
			Debug.Log("SOOMLA: no billing service; no transactions to restore.");
		}

		internal static void BuyMarketItem(PurchasableVirtualItem item, string payload)
		{
			if (StoreEvents.OnMarketPurchaseStarted != null)
			{
				StoreEvents.OnMarketPurchaseStarted(item);
			}
			if (!PayNextMarketPurchase)
			{
				if (StoreEvents.OnMarketPurchaseCancelled != null)
				{
					StoreEvents.OnMarketPurchaseCancelled(item);
				}
				return;
			}
			PayNextMarketPurchase = false;
			item.Give(1);
			if (StoreEvents.OnMarketPurchase != null)
			{
				StoreEvents.OnMarketPurchase(item, payload, new Dictionary<string, string>());
			}
			if (StoreEvents.OnItemPurchased != null)
			{
				StoreEvents.OnItemPurchased(item, payload);
			}
		}
	}
}
