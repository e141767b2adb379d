// Stand-in for Soomla's VirtualGood: a good whose balance persists and raises OnGoodBalanceChanged.
namespace Soomla.Store
{
	public abstract class VirtualGood : PurchasableVirtualItem
	{
		protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
		}

		internal override int GetBalance()
		{
			return ReadBalance();
		}

		protected void Change(int balance)
		{
			int change = WriteBalance(balance);
			if (change != 0 && StoreEvents.OnGoodBalanceChanged != null)
			{
				StoreEvents.OnGoodBalanceChanged(this, ReadBalance(), change);
			}
		}
	}
}
