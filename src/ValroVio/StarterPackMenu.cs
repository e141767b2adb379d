/*
 * Shows the starter pack offer with its store price and starts a real-money purchase of it. Store
 * market events drive a waiting overlay. When a purchase starts, the overlay shows and the screen
 * is deactivated, and a cancel hides the overlay and reactivates the screen. A completed purchase
 * hides the overlay and closes the screen when the item is the starter pack. Start subscribes to
 * the three store events and OnDestroy removes them.
 */
namespace ValroVio {

public class StarterPackMenu : ScreenController {

	// inspector
	public UIButton buyButton;
	public UILabel priceLabel;
	public UIButton closeButton;
	public UISprite purchaseBg; // needs to be disabled: is used when the player wait for the purchase to be really validated

	// methods
    public override void Start() {
    	screenName = "StarterPackMenu";
		base.Start();

		EventDelegate.Add(buyButton.onClick, OnBuy);
		EventDelegate.Add(closeButton.onClick, CloseScreen);

		Soomla.Store.StoreEvents.OnMarketPurchase += OnMarketPurchase;
		Soomla.Store.StoreEvents.OnMarketPurchaseStarted += OnMarketPurchaseStarted;
		Soomla.Store.StoreEvents.OnMarketPurchaseCancelled += OnMarketPurchaseCancelled;
		
		Soomla.Store.PurchaseWithMarket p = ((Soomla.Store.PurchaseWithMarket)StorePackages.STARTER_PACK.PurchaseType);
		if (p != null) {
			// The store-localised price text is preferred when present; otherwise a dollar sign is
			// put before the item's Price, for example 0.99 becomes "$0.99".
			if (p.MarketItem.MarketPriceAndCurrency != null && p.MarketItem.MarketPriceAndCurrency != string.Empty) {
				UnityEngine.Debug.Log("starter pack store listing: " + p.MarketItem.MarketPriceAndCurrency);
				priceLabel.text = p.MarketItem.MarketPriceAndCurrency;
			}
			else {
				priceLabel.text = "$" + p.MarketItem.Price;
			}
		}

		purchaseBg.gameObject.SetActive(false);
    }
    
    public override void OnDestroy() {
    	base.OnDestroy();
		Soomla.Store.StoreEvents.OnMarketPurchase -= OnMarketPurchase;
		Soomla.Store.StoreEvents.OnMarketPurchaseStarted -= OnMarketPurchaseStarted;
		Soomla.Store.StoreEvents.OnMarketPurchaseCancelled -= OnMarketPurchaseCancelled;
    }
    
    private void OnBuy() {
    	GameStore.Singleton.BuyItem("starter_pack","starter-pack");
    }
    
    private void OnMarketPurchase(Soomla.Store.PurchasableVirtualItem pvi, string payload, System.Collections.Generic.Dictionary<string, string> extra) {
    	if (pvi.ItemId == "starter_pack") {
    		CloseScreen();
    	}
    	// The overlay is hidden after a purchase of any item, not only the starter pack.
    	purchaseBg.gameObject.SetActive(false);
    }
    
    private void OnMarketPurchaseStarted(Soomla.Store.PurchasableVirtualItem pvi) {
    	purchaseBg.gameObject.SetActive(true);
    	ActivateScreen(false);
    }

    private void OnMarketPurchaseCancelled(Soomla.Store.PurchasableVirtualItem pvi) {
    	purchaseBg.gameObject.SetActive(false);
    	ActivateScreen(true);
    }

}

}
