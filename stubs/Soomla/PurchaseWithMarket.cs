// Stand-in for Soomla's PurchaseWithMarket: a real-money purchase, handed to SoomlaStore's billing stand-in.
namespace Soomla.Store
{
	public class PurchaseWithMarket : PurchaseType
	{
		public MarketItem MarketItem;

		public PurchaseWithMarket(string productId, double price)
		{
			MarketItem = new MarketItem(productId, price);
		}

		internal override void Buy(string payload)
		{
			SoomlaStore.BuyMarketItem(AssociatedItem, payload);
		}
	}
}
