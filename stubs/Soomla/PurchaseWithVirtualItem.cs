// Stand-in for Soomla's PurchaseWithVirtualItem: pays Amount of another item (a currency), then gives the item.
namespace Soomla.Store
{
	public class PurchaseWithVirtualItem : PurchaseType
	{
		public string TargetItemId;
		public int Amount;

		public PurchaseWithVirtualItem(string targetItemId, int amount)
		{
			TargetItemId = targetItemId;
			Amount = amount;
		}

		internal override void Buy(string payload)
		{
			VirtualItem target = StoreInfo.GetItemByItemId(TargetItemId);
			if (target.GetBalance() < Amount)
			{
				throw new InsufficientFundsException(TargetItemId);
			}
			target.Take(Amount);
			AssociatedItem.Give(1);
			if (StoreEvents.OnItemPurchased != null)
			{
				StoreEvents.OnItemPurchased(AssociatedItem, payload);
			}
		}
	}
}
