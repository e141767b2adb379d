// The store's scene data, added as each screen is built: the currency screens with one pack button each, the boosts screen with an upgrade slot for each boost, currency counters (in a screen's counter fields), and level select's boosts button.
using System.Reflection;
using UnityEngine;
using ValroVio;

namespace Host
{
	public static class StoreScenes
	{
		/// <summary>
		/// One upgrade slot is built for each entry, in this order, as children of the boosts
		/// screen. A boost type that is not listed gets no slot.
		/// </summary>
		static readonly Powerup.PowerupType[] upgradeTypes = { Powerup.PowerupType.Shield, Powerup.PowerupType.Magnet, Powerup.PowerupType.Boots };

		/// <summary>What a screen holds of the store beyond its controller's own fields.</summary>
		public static void Dress(string name, ScreenController controller)
		{
			// Only public instance fields are scanned. A CurrencyBank field that is already set
			// keeps its value, and each new counter's child object is named after its field.
			foreach (FieldInfo field in controller.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (field.FieldType == typeof(CurrencyBank) && field.GetValue(controller) == null)
				{
					// The test is a case-sensitive Contains, so only a name containing lowercase
					// "star" gets SoftCurrency. Every other name, including one with "Star",
					// counts hard currency.
					field.SetValue(controller, Counter(controller.gameObject, field.Name, field.Name.Contains("star") ? CurrencyBank.CurrencyType.SoftCurrency : CurrencyBank.CurrencyType.HardCurrency));
				}
			}
			if (controller is PurchaseMenu)
			{
				// Only the screen named PurchaseHardMenu sells hard currency. Any other purchase
				// screen is dressed for soft currency.
				Packs((PurchaseMenu)controller, name == "PurchaseHardMenu");
			}
			if (controller is LevelSelectMenu)
			{
				// The EventDelegate calls the controller's OnBoosts method by name when the button
				// is clicked.
				Button(controller.gameObject, "boostsButton").onClick.Add(new EventDelegate(controller, "OnBoosts"));
			}
			if (controller is BoostsMenu)
			{
				foreach (Powerup.PowerupType type in upgradeTypes)
				{
					Upgrade(controller.gameObject, type);
				}
			}
		}

		/// <summary>
		/// Builds four pack buttons, buyPack0 to buyPack3, and pack i sells package index i. Each
		/// button's price and amount labels are its children, and its bonus label sits inside a
		/// sprite badge. The transforms are appended to menu.buyButtons in index order, so that
		/// list must already exist.
		/// </summary>
		static void Packs(PurchaseMenu menu, bool hard)
		{
			menu.hardCurrency = hard;
			for (int i = 0; i < 4; i++)
			{
				BuyCurrencyButton pack = Button(menu.gameObject, "buyPack" + i).gameObject.AddComponent<BuyCurrencyButton>();
				pack.packageIndex = i;
				pack.hardCurrency = hard;
				pack.priceLabel = Label(pack.gameObject, "price" + i);
				pack.amountLabel = Label(pack.gameObject, "amount" + i);
				GameObject badge = Scenes.Child(pack.gameObject, "bonusBadge" + i, typeof(UISprite));
				pack.bonusLabel = Label(badge, "bonus" + i);
				menu.buyButtons.Add(pack.transform);
			}
		}

		/// <summary>
		/// Adds a CurrencyBank on a child named name, with its buy button (name + "Button") and its
		/// label (name + "Label") as that child's children.
		/// </summary>
		public static CurrencyBank Counter(GameObject parent, string name, CurrencyBank.CurrencyType currency)
		{
			GameObject counter = Scenes.Child(parent, name);
			CurrencyBank bank = counter.AddComponent<CurrencyBank>();
			bank.currency = currency;
			bank.buyCurrencyButton = Button(counter, name + "Button");
			bank.currencyLabel = Label(counter, name + "Label");
			return bank;
		}

		static void Upgrade(GameObject parent, Powerup.PowerupType type)
		{
			// For example, Shield gives "shieldUpgrade", with children shieldUpgradeBuy,
			// shieldUpgradeLevel and shieldUpgradeMaximized. The price label and can-afford sprite
			// go under the buy button.
			string name = type.ToString().ToLower() + "Upgrade";
			GameObject slot = Scenes.Child(parent, name);
			BuyUpgradeController upgrade = slot.AddComponent<BuyUpgradeController>();
			upgrade.type = type;
			upgrade.buyButton = Button(slot, name + "Buy");
			upgrade.progress = Scenes.Child(slot, name + "Level").AddComponent<UISlider>();
			upgrade.priceLabel = Label(upgrade.buyButton.gameObject, name + "Price");
			upgrade.canAffordBg = Scenes.Child(upgrade.buyButton.gameObject, name + "CanAfford", typeof(UISprite)).transform;
			upgrade.maximized = Label(slot, name + "Maximized").transform;
		}

		/// <summary>
		/// Every button object also gets a BoxCollider and a UISprite; without the collider, NGUI
		/// sends it no clicks.
		/// </summary>
		static UIButton Button(GameObject parent, string name)
		{
			return Scenes.Child(parent, name, typeof(BoxCollider), typeof(UISprite)).AddComponent<UIButton>();
		}

		static UILabel Label(GameObject parent, string name)
		{
			return Scenes.Child(parent, name).AddComponent<UILabel>();
		}
	}
}
