// Stand-in for Soomla's MarketItem: a store product id and its price; no store listing, so no localized price.
namespace Soomla.Store
{
	public class MarketItem
	{
		public string ProductId;
		public double Price;
		public string MarketPriceAndCurrency = string.Empty;

		public MarketItem(string productId, double price)
		{
			ProductId = productId;
			Price = price;
		}
	}
}
