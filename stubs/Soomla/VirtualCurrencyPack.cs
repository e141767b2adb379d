// Stand-in for Soomla's VirtualCurrencyPack: giving one gives CurrencyAmount of its currency; it has no balance itself.
namespace Soomla.Store
{
	public class VirtualCurrencyPack : PurchasableVirtualItem
	{
		public int CurrencyAmount;
		public string CurrencyItemId;

		public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
			CurrencyAmount = currencyAmount;
			CurrencyItemId = currencyItemId;
		}

		internal override int GetBalance()
		{
			return 0;
		}

		internal override void Give(int amount)
		{
			StoreInfo.GetItemByItemId(CurrencyItemId).Give(amount * CurrencyAmount);
		}

		internal override void Take(int amount)
		{
			StoreInfo.GetItemByItemId(CurrencyItemId).Take(amount * CurrencyAmount);
		}
	}
}
