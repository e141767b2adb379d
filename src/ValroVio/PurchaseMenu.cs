/*
 * Store screen for currency packs; hardCurrency picks which of two screen names it registers
 * under. While a market purchase runs, the screen is turned off and a background is shown. A
 * cancel, a finished purchase or a six-second fallback timer turns it back on. A finished
 * currency-pack purchase also opens PurchaseConfirmedMenu with a localized description.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ValroVio {
	public class PurchaseMenu : ScreenController {
		public UIButton closeButton;

		public UISprite purchaseBg;

		public List<Transform> buyButtons = new List<Transform >();	

		public bool hardCurrency = true;
		
		public override void Start ()
		{
			screenName = hardCurrency ? "PurchaseHardMenu" : "PurchaseSoftMenu";
			base.Start();

			Soomla.Store.StoreEvents.OnMarketPurchase += OnMarketPurchase;
			Soomla.Store.StoreEvents.OnMarketPurchaseStarted += OnMarketPurchaseStarted;
			Soomla.Store.StoreEvents.OnMarketPurchaseCancelled += OnMarketPurchaseCancelled;
			
			EventDelegate.Add (closeButton.onClick, CloseScreen);
			
			purchaseBg.gameObject.SetActive (false);
		}

		public override void OnDestroy ()
		{
			Soomla.Store.StoreEvents.OnMarketPurchase -= OnMarketPurchase;
			Soomla.Store.StoreEvents.OnMarketPurchaseStarted -= OnMarketPurchaseStarted;
			Soomla.Store.StoreEvents.OnMarketPurchaseCancelled -= OnMarketPurchaseCancelled;
			
			base.OnDestroy();
		}
		
		void OnMarketPurchase(Soomla.Store.PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
		{
			// The screen is re-enabled after every purchase, not only currency packs, before a
			// confirmation is pushed over it.
			EnableScreen();

			Soomla.Store.VirtualCurrencyPack currencyPack = pvi as Soomla.Store.VirtualCurrencyPack;
			if(currencyPack != null) {
				string description = SmartLocalization.LanguageManager.Instance.GetTextValue(currencyPack.Name);
				// The localized pack name is used as a format string, with {0} replaced by the
				// pack's currency amount.
				description = string.Format(description, (currencyPack.CurrencyAmount) );

				PurchaseConfirmedMenu.Description = description;
				ScreenManager.PushScreen ("PurchaseConfirmedMenu");
			}
		}

		void EnableScreen()
		{
			// Cancelling the pending fallback keeps the six-second Invoke from firing after a
			// purchase has already finished.
			CancelInvoke("EnableScreen");
			EnableScreen(true);
		}

		void EnableScreen(bool enable)
		{
			// The background is visible exactly when the screen is turned off.
			purchaseBg.gameObject.SetActive (!enable);
			ActivateScreen(enable);
		}

		void OnMarketPurchaseStarted(Soomla.Store.PurchasableVirtualItem pvi)
		{
			EnableScreen(false);

			// Fail safe
			Invoke("EnableScreen", 6.0f);
		}

		void OnMarketPurchaseCancelled(Soomla.Store.PurchasableVirtualItem pvi)
		{
			EnableScreen(true);
		}
	}
}
