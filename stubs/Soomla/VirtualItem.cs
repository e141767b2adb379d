// Stand-in for Soomla's VirtualItem: an item with a name and an id; its balance lives in PlayerPrefs.
using UnityEngine;

namespace Soomla.Store
{
	public abstract class VirtualItem
	{
		public string Name;
		public string Description;
		public string ItemId;

		protected VirtualItem(string name, string description, string itemId)
		{
			Name = name;
			Description = description;
			ItemId = itemId;
		}

		internal abstract int GetBalance();
		internal abstract void Give(int amount);
		internal abstract void Take(int amount);

		protected int ReadBalance()
		{
			return PlayerPrefs.GetInt("soomla_balance_" + ItemId, 0);
		}

		// Stores the new balance and returns the change it made.
		protected int WriteBalance(int balance)
		{
			if (balance < 0)
			{
				balance = 0;
			}
			int change = balance - ReadBalance();
			if (change != 0)
			{
				PlayerPrefs.SetInt("soomla_balance_" + ItemId, balance);
			}
			return change;
		}
	}
}
