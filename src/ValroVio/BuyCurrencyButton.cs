/*
 * Shows a store currency pack's price, amount and bonus percentage on a button, and buys that pack
 * when the button is clicked. Start and OnClick both look up the pack by packageIndex, in the hard
 * or soft currency list chosen by hardCurrency.
 */
using UnityEngine;

using Soomla.Store;

namespace ValroVio
{
	public class BuyCurrencyButton : MonoBehaviour 
	{
		public int packageIndex;
		public UILabel priceLabel;
		public UILabel amountLabel;
		public UILabel bonusLabel; // bonus vs base hard currency

		public bool hardCurrency = true;

		void Start()
		{
            try {
                VirtualCurrencyPack currencyPack = GetCurrencyPack(packageIndex);
			
                PurchaseWithMarket pm = currencyPack.PurchaseType as PurchaseWithMarket;
                if (pm != null)
                {
                    // Uses the store's localised price string, and falls back to a dollar sign
                    // plus the raw price when that string is null or empty.
                    if (pm.MarketItem.MarketPriceAndCurrency != null && pm.MarketItem.MarketPriceAndCurrency != string.Empty)
                    {
                        Debug.Log("currency pckg: " + pm.MarketItem.MarketPriceAndCurrency);
                        priceLabel.text = pm.MarketItem.MarketPriceAndCurrency;
                    } else {
                        priceLabel.text = "$" + pm.MarketItem.Price;
                    }
                }
			
                // Show the number of currency in the pack
                int currAmount = currencyPack.CurrencyAmount;
                double price = pm.MarketItem.Price;
                amountLabel.text = currAmount.ToString();

                // Bonus is based off of the base (best price)
                if (bonusLabel != null)
                {
                    VirtualCurrencyPack baseHardCurrency = GetCurrencyPack(0);
                    int baseHardCurrencyAmount = baseHardCurrency.CurrencyAmount;
                    double baseHardCurrencyPrice = ((PurchaseWithMarket)baseHardCurrency.PurchaseType).MarketItem.Price;

                    // The bonus is measured against pack 0 of the same list, at pack 0's unit
                    // price. Example: pack 0 gives 100 for 1.00 and this pack gives 500 for 4.00,
                    // so realValue is 5.00, bonusValue is 1.00 and percentage is 20.
                    double realValue = (baseHardCurrencyPrice / baseHardCurrencyAmount) * currAmount;
                    double bonusValue = realValue - price;
                    int percentage = (int)(100.0 * bonusValue / realValue);

                    // Any percentage under 1 hides the bonus by making the label's parent
                    // transparent. Negative bonuses fall here too after the int cast truncates
                    // them.
                    if (percentage < 1)
                    {
                        bonusLabel.parent.alpha = 0f;
                        bonusLabel.text = string.Empty;
                    } else {
                        bonusLabel.text = percentage + "%"; 
                    }
                }
            } catch (VirtualItemNotFoundException e) {
                Debug.Log(e);
            }
		}

		public void OnClick()
		{
            string itemId = GetCurrencyPack(packageIndex).ItemId;

            GameStore.Singleton.BuyItem(itemId, "currency");
		}

        private VirtualCurrencyPack GetCurrencyPack(int index)
        {
            // An index outside the chosen list makes the lookup throw. Start catches only
            // VirtualItemNotFoundException.
            return (hardCurrency ? StorePackages.HardCurrencyPacks()[index] : StorePackages.SoftCurrencyPacks()[index]);
        }
	}
}
