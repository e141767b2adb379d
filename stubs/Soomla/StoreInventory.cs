// Stand-in for Soomla's StoreInventory: balances, giving, taking and buying items by id.
namespace Soomla.Store
{
	public static class StoreInventory
	{
		public static void BuyItem(string itemId)
		{
			PurchasableVirtualItem item = StoreInfo.GetItemByItemId(itemId) as PurchasableVirtualItem;
			if (item == null)
			{
				throw new VirtualItemNotFoundException(itemId);
			}
			item.Buy("");
		}

		public static int GetItemBalance(string itemId)
		{
			return StoreInfo.GetItemByItemId(itemId).GetBalance();
		}

		public static void GiveItem(string itemId, int amount)
		{
			StoreInfo.GetItemByItemId(itemId).Give(amount);
		}

		public static void TakeItem(string itemId, int amount)
		{
			StoreInfo.GetItemByItemId(itemId).Take(amount);
		}

		// The economy has no upgrades, so every good is at level 0.
		public static int GetGoodUpgradeLevel(string goodItemId)
		{
			if (!(StoreInfo.GetItemByItemId(goodItemId) is VirtualGood))
			{
				throw new VirtualItemNotFoundException(goodItemId);
			}
			return 0;
		}

		// Balances are read from PlayerPrefs on every call; there is no cache to refresh.
		public static void RefreshLocalInventory()
		{
		}
	}
}
