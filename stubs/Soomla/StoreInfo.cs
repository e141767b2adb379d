// Stand-in for Soomla's StoreInfo: the items of the economy given to SoomlaStore.Initialize, looked up by item id.
using System.Collections.Generic;

namespace Soomla.Store
{
	public static class StoreInfo
	{
		public static List<VirtualCurrency> Currencies = new List<VirtualCurrency>();
		public static List<VirtualGood> Goods = new List<VirtualGood>();
		public static List<VirtualCurrencyPack> CurrencyPacks = new List<VirtualCurrencyPack>();

		static Dictionary<string, VirtualItem> items = new Dictionary<string, VirtualItem>();

		/// <summary>
		/// Keeps no categories; Soomla's StoreInfo also reads and keeps the assets' categories.
		/// </summary>
		internal static void SetStoreAssets(IStoreAssets assets)
		{
			Currencies = new List<VirtualCurrency>(assets.GetCurrencies());
			Goods = new List<VirtualGood>(assets.GetGoods());
			CurrencyPacks = new List<VirtualCurrencyPack>(assets.GetCurrencyPacks());
			items = new Dictionary<string, VirtualItem>();
			foreach (VirtualCurrency currency in Currencies)
			{
				items[currency.ItemId] = currency;
			}
			foreach (VirtualGood good in Goods)
			{
				items[good.ItemId] = good;
			}
			foreach (VirtualCurrencyPack pack in CurrencyPacks)
			{
				items[pack.ItemId] = pack;
			}
		}

		public static VirtualItem GetItemByItemId(string itemId)
		{
			VirtualItem item;
			if (itemId == null || !items.TryGetValue(itemId, out item))
			{
				throw new VirtualItemNotFoundException(itemId);
			}
			return item;
		}
	}
}
