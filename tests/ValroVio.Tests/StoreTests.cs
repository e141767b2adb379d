/*
 * Checks store flows from level select: paid gem packs, the one-time starter pack, boost info and
 * choice, and upgrades bought until they are maxed. Open builds the starting state on fresh data,
 * while Takes and Label read a button's enabled state and a label's text. A purchase only pays out
 * when SoomlaStore.PayNextMarketPurchase is set before the click; without it the balance stays
 * put.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using Soomla.Store;
using UnityEngine;
using Xunit;

namespace ValroVio.Tests
{
	public class StoreTests
	{
		/// <summary>Level select once the first level is won, where its screens open from their buttons.</summary>
		static void Open(string button, string screen)
		{
			string data = Play.NewData();
			Play.StartToMainMenu(data);
			// Marking level1 completed before entering level select lets the store buttons become
			// enabled; the wait below polls for that.
			LevelManager.Singleton.SetStat(LevelManager.LevelMetric.Lock, (int)LevelManager.LevelState.Completed, "level1");
			Play.ToLevelSelect(data);
			Play.Until(() => Device.FindButton(button) != null && Device.FindButton(button).GetComponent<UIButton>().isEnabled);
			Play.Click(button);
			Play.Until(() => ScreenManager.CurrentScreen == screen);
			Engine.Step(2);
		}

		static bool Takes(string button)
		{
			return Device.FindButton(button).GetComponent<UIButton>().isEnabled;
		}

		static string Label(string name)
		{
			return Object.FindObjectsOfType<UILabel>().First(l => l.name == name).text;
		}

		[Fact]
		public void AGemPackFromTheCounterPaysOnlyWhenBillingDoesAndIsConfirmed()
		{
			Open("gemBankButton", "PurchaseHardMenu");
			Assert.Equal("$4.99", Label("price1"));
			Assert.Equal("55", Label("amount1"));
			Assert.Equal("8%", Label("bonus1"));

			Play.Click("buyPack1");
			// Without PayNextMarketPurchase the billing does not pay, so the balance stays at 10
			// and the button stays usable.
			Assert.Equal(10, Play.Balance(StorePackages.MAIN_CURRENCY_ITEM_ID));
			Assert.True(Takes("buyPack1"));

			SoomlaStore.PayNextMarketPurchase = true;
			Play.Click("buyPack1");
			Engine.Step(400);
			// Once billing pays, the 55-gem pack brings 10 up to 65, both in the store and on the
			// counter label.
			Assert.Equal(65, Play.Balance(StorePackages.MAIN_CURRENCY_ITEM_ID));
			Assert.Equal("65", Label("gemBankLabel"));
			Assert.Contains("UnityAnalytics: Transaction gem_55 4.99 USD", Engine.Log);
			Assert.Equal("PurchaseConfirmedMenu", ScreenManager.CurrentScreen);
			Assert.Equal("55 Gems", Label("description"));
			// The buy button stays disabled while the confirmation screen is shown and is enabled
			// again after it closes.
			Assert.False(Takes("buyPack1"));

			Play.Click("closeButton");
			Engine.Step(20);
			Assert.Equal("PurchaseHardMenu", ScreenManager.CurrentScreen);
			Assert.True(Takes("buyPack1"));
			Assert.Empty(Play.Errors());
		}

		[Fact]
		public void TheStarterPackGivesItsBundleOnceWhenPaid()
		{
			Open("starterPackButton", "StarterPackMenu");
			Assert.Equal("$4.99", Label("priceLabel"));
			Play.Click("buyButton");
			// An unpaid attempt gives nothing and leaves the pack screen open.
			Assert.Equal(0, Play.Balance(StorePackages.NO_ADS_PRODUCT_ID));
			Assert.Equal("StarterPackMenu", ScreenManager.CurrentScreen);

			SoomlaStore.PayNextMarketPurchase = true;
			Play.Click("buyButton");
			Engine.Step(20);
			Assert.Equal("LevelSelectMenu", ScreenManager.CurrentScreen);
			Assert.Null(Device.FindButton("starterPackButton"));
			Assert.Equal(1, Play.Balance(StorePackages.NO_ADS_PRODUCT_ID));
			Assert.Equal(85, Play.Balance(StorePackages.MAIN_CURRENCY_ITEM_ID));
			Assert.Equal(1, Play.Balance(StorePackages.HAT_SAMURAI_ID));

			// The pack given again (a restore) does not give the bundle a second time.
			GameStore.Singleton.TakeItem(StorePackages.STARTER_PACK_PRODUCT_ID, 1, "restore");
			GameStore.Singleton.GiveItem(StorePackages.STARTER_PACK_PRODUCT_ID, 1, "restore");
			Assert.Equal(85, Play.Balance(StorePackages.MAIN_CURRENCY_ITEM_ID));
		}

		[Fact]
		public void TheBoostsMenuFromLevelSelectShowsInfoAndChoosesTheNextRunsBoost()
		{
			Play.StartToMainMenu(Play.NewData());
			Play.Click("startButton");
			Assert.True(Boot.RunUntil(() => Device.FindButton("boostsButton") != null, 300));
			Engine.Step(2);
			Play.Click("boostsButton");
			Engine.Step(2);
			Assert.Equal("BoostsMenu", ScreenManager.CurrentScreen);

			Play.Click("bootsInfoButton");
			Engine.Step(20);
			Assert.Equal("Jump Boots", Label("infoTitle"));
			Assert.Equal(1f, Object.FindObjectsOfType<UISprite>().First(s => s.name == "infoPanel").alpha);

			Play.Click("magnetButton");
			Engine.Step(20);
			Assert.Equal(Powerup.PowerupType.Magnet, GameManager.Singleton.Boost);
			Assert.Equal("LevelSelectMenu", ScreenManager.CurrentScreen);
		}

		[Fact]
		public void AnUpgradeIsBoughtWhenAffordableUntilItIsMaximized()
		{
			Open("boostsButton", "BoostsMenu");
			List<int> upgraded = new List<int>();
			EventManager.OnBoostUpgraded += (type, level) => upgraded.Add(level);
			Assert.Equal("50", Label("shieldUpgradePrice"));

			Play.Click("shieldUpgradeBuy");
			// The second click is refused: the first upgrade at 50 uses up all the soft currency,
			// so only level 1 is reported.
			Play.Click("shieldUpgradeBuy");
			Assert.Equal(0, Play.Balance(StorePackages.SOFT_CURRENCY_ITEM_ID));
			Assert.Equal(new[] { 1 }, upgraded);
			// With three levels, one bought fills a third of the bar (compared to 3 decimals), and
			// the next price rises to 150.
			Assert.Equal(1f / 3, Object.FindObjectsOfType<UISlider>().First(s => s.name == "shieldUpgradeLevel").value, 3);
			Assert.Equal("150", Label("shieldUpgradePrice"));

			GameStore.Singleton.GiveItem(StorePackages.SOFT_CURRENCY_ITEM_ID, 450, "test");
			Play.Click("shieldUpgradeBuy");
			Play.Click("shieldUpgradeBuy");
			// The 450 given covers both remaining levels, so the events report 1, 2 and 3 in
			// order.
			Assert.Equal(new[] { 1, 2, 3 }, upgraded);
			Assert.Null(Device.FindButton("shieldUpgradeBuy"));
			Assert.Equal("", Label("shieldUpgradeMaximized"));
			// A maxed shield removes its buy button and blanks its label, while the magnet upgrade
			// keeps its own starting price of 50.
			Assert.Equal("50", Label("magnetUpgradePrice"));
		}
	}
}
