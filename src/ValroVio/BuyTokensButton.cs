using UnityEngine;

namespace ValroVio
{
	/// <summary>
	/// Shows the gem price and currency amount of pack packageIndex.
	/// </summary>
	public class BuyTokensButton : MonoBehaviour 
	{
		public int packageIndex;
		public UILabel priceLabel;
		public UILabel amountLabel;

		void Start()
		{
            try {
                Soomla.Store.VirtualCurrencyPack currencyPack = GetCurrencyPack(packageIndex);

                // Show the number of currency in the pack
                int currAmount = currencyPack.CurrencyAmount;

                // Get the amount of gems needed to buy the currency
                double price = ((Soomla.Store.PurchaseWithVirtualItem)currencyPack.PurchaseType).Amount;

                priceLabel.text = price.ToString();
                amountLabel.text = currAmount.ToString();
            } catch (Soomla.Store.VirtualItemNotFoundException e) {
                // Only a missing item is logged; other exceptions propagate out of Start.
                Debug.Log(e);
            }
		}

		public void OnClick()
		{
			Soomla.Store.VirtualCurrencyPack currencyPack = GetCurrencyPack(packageIndex);

			// Get the amount of gems the user has
			int balance = GameStore.Singleton.GetItemBalance("currency_gem");

			// Get the amount of gems needed to buy the currency
			double price = ((Soomla.Store.PurchaseWithVirtualItem)((Soomla.Store.PurchasableVirtualItem)currencyPack).PurchaseType).Amount;

			if(balance < price)
			{
				// user's don't have enough gems, the player needs to buy more gems!
                ScreenManager.PushScreen("PurchaseHardMenu");
			} else {		
                // Buys through StoreInventory directly, not through GameStore.
                Soomla.Store.StoreInventory.BuyItem(currencyPack.ItemId);
			}
		}

        private Soomla.Store.VirtualCurrencyPack GetCurrencyPack(int index)
        {
            return StorePackages.TokenPacks()[index];
        }
	}
}
