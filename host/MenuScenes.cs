// The menus of the main path as a designer laid them out: level select with a page and a level button for each level, and the currency counters.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ValroVio;

namespace Host
{
	public static class MenuScenes
	{
		public static void Register()
		{
			Scenes.dressing["LevelSelectMenu"] = DressLevelSelect;
			Scenes.dressing["PreGameMenu"] = DressPreGame;
			Scenes.dressing["Game"] = DressGame;
		}

		static T[] Widgets<T>(GameObject parent, string name, int count) where T : Component
		{
			return Enumerable.Range(0, count).Select(i => Scenes.Widget<T>(parent, name + i)).ToArray();
		}

		/// <summary>The HUD: a trophy for each medal, a boost icon for each power-up, the bars and their slots.</summary>
		static void DressGame(ScreenController screen)
		{
			GameInterface hud = (GameInterface)screen;
			GameObject root = hud.gameObject;
			hud.trophies = Widgets<UISprite>(root, "trophy", 3);
			hud.trophyPrefabs = Enumerable.Range(0, 3).Select(i => Scenes.Child(root, "trophyEffect" + i)).ToArray();
			hud.boostIcons = Widgets<UISprite>(root, "boostIcon", (int)Powerup.PowerupType.Count);
			hud.dailyChallegeMilestonesOn = Widgets<UISprite>(root, "milestoneOn", 3);
			hud.dailyChallegeMilestonesOff = Widgets<UISprite>(root, "milestoneOff", 3);
			hud.playerHealthBar = Scenes.Widget<UnitProgressBar>(root, "playerHealthBar");
			hud.playerHealthBar.slots = Enumerable.Range(0, 3).Select(i => Scenes.Child(hud.playerHealthBar.gameObject, "slot" + i).transform).ToArray();
			hud.boostBar = Scenes.Widget<EnergyBarToolkitNGUIAnchor>(root, "boostBar");
			hud.hyperspaceComboBar = Scenes.Widget<EnergyBarToolkitNGUIAnchor>(root, "hyperspaceComboBar");
		}

		static void DressPreGame(ScreenController screen)
		{
			PreGameMenu menu = (PreGameMenu)screen;
			menu.gameObject.AddComponent<SwipeDetector>();
			foreach (string boost in new[] { "shieldButton", "magnetButton", "slowMotionButton" })
			{
				UIButton button = Scenes.Widget<UIButton>(menu.gameObject, boost);
				Scenes.Widget<UISprite>(button.gameObject, "glow");
				typeof(PreGameMenu).GetField(boost).SetValue(menu, button);
			}
			menu.buyHatButton = Scenes.Widget<UIButton>(menu.gameObject, "buyHatButton");
			Scenes.Widget<UILabel>(menu.buyHatButton.gameObject, "price");
			Scenes.Child(menu.buyHatButton.gameObject, "star");
			Scenes.Child(menu.buyHatButton.gameObject, "gem");
			menu.heroPreview = Scenes.Child(menu.gameObject, "heroPreview").AddComponent<RotatableObject>();
			menu.accessoryList = Scenes.Child(menu.gameObject, "accessoryList").AddComponent<ScrollList>();
			foreach (AccessoryBundle bundle in Scenes.prefabs.accessoriesManager.GetComponentsInChildren<AccessoryBundle>())
			{
				GameObject hero = Scenes.Child(menu.accessoryList.gameObject, bundle.id);
				Scenes.Child(hero, "Head1");
			}
		}

		static void DressLevelSelect(ScreenController screen)
		{
			LevelSelectMenu menu = (LevelSelectMenu)screen;
			menu.gameObject.AddComponent<SwipeDetector>();
			menu.currencyBank = Scenes.Widget<CurrencyBank>(menu.gameObject, "gemBank");
			GameObject pages = Scenes.Child(menu.gameObject, "pages", typeof(PageScrollView));
			List<LevelButton> buttons = new List<LevelButton>();
			foreach (LevelDescription level in Scenes.prefabs.levelManager.GetComponents<LevelDescription>())
			{
				GameObject page = Scenes.Child(pages, level.levelId + "Page");
				GameObject go = Scenes.Child(page, level.levelId, typeof(BoxCollider), typeof(UISprite), typeof(UIButton));
				LevelButton button = go.AddComponent<LevelButton>();
				button.levelId = level.levelId;
				button.buyUnlockButton = Scenes.Widget<UIButton>(go, level.levelId + "BuyUnlock");
				button.previewButton = Scenes.Widget<UIButton>(go, level.levelId + "Preview");
				Scenes.Fill(button);
				button.collectionItems = new GameObject[0];
				for (int m = 0; m < 3; m++)
				{
					button.medalLabels.Add(Scenes.Widget<UILabel>(button.masteryRoot.gameObject, "medal" + m));
					button.medalsEarned.Add(Scenes.Child(button.masteryRoot.gameObject, "earned" + m).transform);
					button.medalsMissing.Add(Scenes.Child(button.masteryRoot.gameObject, "missing" + m).transform);
				}
				buttons.Add(button);
			}
			menu.levelButtons = buttons.ToArray();
			menu.levelCount = buttons.Count;
		}
	}
}
