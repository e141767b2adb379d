// Stand-in for Soomla's VirtualCurrency: a currency whose balance persists and raises OnCurrencyBalanceChanged.
namespace Soomla.Store
{
	public class VirtualCurrency : VirtualItem
	{
		public VirtualCurrency(string name, string description, string itemId)
			: base(name, description, itemId)
		{
		}

		internal override int GetBalance()
		{
			return ReadBalance();
		}

		internal override void Give(int amount)
		{
			Change(ReadBalance() + amount);
		}

		internal override void Take(int amount)
		{
			Change(ReadBalance() - amount);
		}

		void Change(int balance)
		{
			int change = WriteBalance(balance);
			if (change != 0 && StoreEvents.OnCurrencyBalanceChanged != null)
			{
				StoreEvents.OnCurrencyBalanceChanged(this, ReadBalance(), change);
			}
		}
	}
}
