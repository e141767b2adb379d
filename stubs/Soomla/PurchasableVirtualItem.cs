// Stand-in for Soomla's PurchasableVirtualItem: an item bought through its PurchaseType.
using UnityEngine;

namespace Soomla.Store
{
	public abstract class PurchasableVirtualItem : VirtualItem
	{
		public PurchaseType PurchaseType;

		protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId)
		{
			PurchaseType = purchaseType;
			PurchaseType.AssociatedItem = this;
		}

		internal virtual bool CanBuy()
		{
			return true;
		}

		internal void Buy(string payload)
		{
			if (!CanBuy())
			{
				Debug.Log("SOOMLA: " + ItemId + " is already owned; not buying it again.");
				return;
			}
			PurchaseType.Buy(payload);
		}
	}
}
