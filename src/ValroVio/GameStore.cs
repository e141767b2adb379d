using UnityEngine;
using System.Collections.Generic;
using Soomla.Store;

namespace ValroVio
{
	/// <summary>
	/// Plain class, not a MonoBehaviour; one instance is created lazily through Singleton and lives
	/// for the whole process.
	/// </summary>
	public class GameStore
	{
		private static GameStore singleton;

		// game store initialized
		public static bool storeControllerInitialized = false;

		// handle the completion of store initialization
		void OnStoreInitialized() {
			storeControllerInitialized = true;
		}

		/// <summary>
		/// Private so the only way in is Singleton, which keeps the store event handlers subscribed
		/// exactly once.
		/// </summary>
		private GameStore()
		{
			StoreEvents.OnMarketPurchase += OnMarketPurchase;
			StoreEvents.OnGoodBalanceChanged += OnGoodBalanceChanged;
			StoreEvents.OnSoomlaStoreInitialized += OnStoreInitialized;
		}

		public static GameStore Singleton
		{
			get
			{
				if(singleton == null)
				{
					// Not thread-safe; expected to be first touched from the main thread.
					singleton = new GameStore();
				}
				return singleton;
			}
		}

		/// <summary>
		/// The static events hold a reference to this instance, so this finalizer cannot run while
		/// they are subscribed.
		/// </summary>
		~GameStore()
		{
			StoreEvents.OnMarketPurchase -= OnMarketPurchase;
			StoreEvents.OnGoodBalanceChanged -= OnGoodBalanceChanged;
			StoreEvents.OnSoomlaStoreInitialized -= OnStoreInitialized;
		}


		public void Initialize()
		{
			SoomlaStore.Initialize (new StorePackages());
		}

		void OnGoodBalanceChanged (PurchasableVirtualItem pvi, int balance, int amountAdded)
		{
			// Fires on every balance change of the pack, so a later change with a positive balance
			// grants the bundle again.
			if(pvi.ItemId == "starter_pack" && balance > 0)
			{
				TrackCompletedPurchase("starter_pack", "starter-pack");
				GiveBundle(StorePackages.STARTER_PACK_BUNDLE);
			}
		}



		public void GiveBundle(StoreBundle bundle)
		{
			// itemId and amount are parallel arrays indexed together up to ItemCount.
			for(int i = 0; i < bundle.ItemCount; i++)
			{
				string id = bundle.itemId[i];
				int amt = bundle.amount[i];
				Debug.Log ("give " + id + " " + amt);
				GiveItem(id, amt, "bundle");
			}
		}
					

		void OnMarketPurchase(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
		{
			// check for a currency pack purchase
			VirtualCurrencyPack vc = pvi as VirtualCurrencyPack;
			if(vc != null)
			{
				// log analytics event for currency package
				if(vc.CurrencyItemId == "currency_gem")
					TrackCompletedPurchase(vc.ItemId, "gems");
				else if(vc.CurrencyItemId == "currency_star")
					TrackCompletedPurchase(vc.ItemId, "stars");
			}
		}


		// purchase an item
		public bool BuyItem(string itemId, string itemCategory)
		{
			try
			{
				// Subscribe the event to track our market purchases
				StoreEvents.OnMarketPurchase -= OnMarketPurchase;
				StoreEvents.OnMarketPurchase += OnMarketPurchase;
				
				// attempt to purchase the item
				StoreInventory.BuyItem(itemId);

				// track the purchase event
				if(AnalyticsManager.Singleton != null)
				{
					VirtualGood product = StorePackages.GetGoodById(itemId);

					if(product != null)
					{
						// Only goods bought with another virtual item are logged here; market
						// purchases are logged by OnMarketPurchase instead.
						PurchaseWithVirtualItem vc = (product.PurchaseType as PurchaseWithVirtualItem);
						if(vc != null)
							AnalyticsManager.Singleton.LogEvent("buy", itemCategory, product.ItemId, vc.Amount);
					}

				}
				
			    // True means no exception was thrown, not that a purchase completed.
			    return true;
			}
			catch (System.Exception ex)
			{
				Debug.Log(ex);
				return false;
			}
		}
		
		// check to see if the player can afford the item
		public bool CanAffordItem(string itemId)
		{
			try
			{
				VirtualGood package = StorePackages.GetGoodById(itemId);
				if(package != null)
				{
					PurchaseWithVirtualItem vc = (package.PurchaseType as PurchaseWithVirtualItem);
					if(vc != null)
					{
						int balance = StoreInventory.GetItemBalance(vc.TargetItemId);
						// Example: cost 50 stars with a balance of 50 returns true; 49 returns
						// false.
						return balance >= vc.Amount;
					}
				}
			}
			catch (System.Exception ex)
			{
				Debug.Log(ex);
				return false;
			}

			// Unknown items and items not bought with a virtual item count as unaffordable.
			return false;
		}
		
		public int GetItemBalance(string itemId)
		{
			try
			{
				int balance = StoreInventory.GetItemBalance(itemId);
			    return balance;
			}
			catch (System.Exception ex)
			{
				Debug.Log(ex);
			}
			
			// Errors read as a zero balance, indistinguishable from an empty one.
			return 0;
		}
		
		// give an item to the player
		public bool GiveItem(string itemId, int amount, string description)
		{
			try
			{
				// attempt to give the item
				StoreInventory.GiveItem(itemId, amount);
			
				// track the purchase event
				VirtualGood product = StorePackages.GetGoodById(itemId);
				if(product != null)
				{
					if(AnalyticsManager.Singleton != null)
						AnalyticsManager.Singleton.LogEvent("give", description, product.ItemId);
				}
				
				return true;
			}
			catch (System.Exception ex)
			{
				Debug.Log(ex);
				return false;
			}
		}

		// take an item from the player
		public bool TakeItem(string itemId, int amount, string description)
		{
			try
			{
				// attempt to take the item
				StoreInventory.TakeItem(itemId, amount);
				
				// track the purchase event
				VirtualGood product = StorePackages.GetGoodById(itemId);
				if(product != null)
				{
					// track the item name, not the id
					if(AnalyticsManager.Singleton != null)
						AnalyticsManager.Singleton.LogEvent("take", description, product.Name);
				}
				return true;
			}
			catch (System.Exception ex)
			{
				Debug.Log(ex);
				return false;
			}
		}
		
		// find an item's upgrade level
		public int GetGoodUpgradeLevel(string goodItemId)
		{
			try
			{
				return StoreInventory.GetGoodUpgradeLevel(goodItemId);
			}
			catch (System.Exception ex)
			{
				Debug.Log(ex);
			}
			
			return 0;
		}
		
		// refresh the player's inventory
		public void RefreshLocalInventory()
		{
			StoreInventory.RefreshLocalInventory();
		}


		// analytics: track a completed purchase
		public void TrackCompletedPurchase(string itemId, string itemCategory)
		{
			PurchasableVirtualItem currencyItem = StoreInfo.GetItemByItemId(itemId) as PurchasableVirtualItem;
			if(currencyItem != null)
			{
				// use Market, since purchases through Market normally
				PurchaseWithMarket marketPurchaseType = (currencyItem.PurchaseType as PurchaseWithMarket);
				if(marketPurchaseType != null)
				{
					// The price is logged as USD whatever the store's actual currency;
					// AnalyticsManager.Singleton is not null-checked here.
					AnalyticsManager.Singleton.LogTransaction(itemId, (decimal)marketPurchaseType.MarketItem.Price, "USD");
				}
			}
		}
	}
}
