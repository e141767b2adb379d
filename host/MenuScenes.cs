// The menus of the main path as a designer laid them out: level select with a page and a level button for each level, and the currency counters.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ValroVio;

namespace Host
{
	/// <summary>
	/// Each dresser adds a screen's children and links them into the menu's fields.
	/// </summary>
	public static class MenuScenes
	{
		public static void Register()
		{
			// Each dresser casts the ScreenController it receives to its own menu type, so a key
			// must name a screen of that type or the cast throws.
			Scenes.dressing["LevelSelectMenu"] = DressLevelSelect;
			Scenes.dressing["PreGameMenu"] = DressPreGame;
			Scenes.dressing["Game"] = DressGame;
			Scenes.dressing["WinMenu"] = DressWin;
			Scenes.dressing["ReviveMenu"] = DressRevive;
		}

		/// <summary>The revive screen: its main window, hidden on a revive, holds the buttons, the price and the countdown.</summary>
		static void DressRevive(ScreenController screen)
		{
			ReviveMenu menu = (ReviveMenu)screen;
			// The progress bar is added before Scenes.Fill runs.
			menu.levelProgress = Scenes.Widget<LevelProgressBar>(menu.gameObject, "levelProgress");
			Scenes.Fill(menu);
			// The loop reads five menu fields, so it runs after Scenes.Fill. SetParent with false
			// keeps each part's local position, so hiding mainWindow hides them all.
			foreach (Component part in new Component[] { menu.buyButton, menu.closeButton, menu.rewardedVideoButton, menu.priceLabel, menu.countdown })
			{
				part.transform.SetParent(menu.mainWindow.transform, false);
			}
		}

		static void Medals(GameObject root, List<UILabel> labels, List<Transform> earned, List<Transform> missing, List<Transform> effects)
		{
			// There are three medals, indexed 0 to 2 in each list. Effects may be null, and then
			// no effect children are made.
			for (int m = 0; m < 3; m++)
			{
				labels.Add(Scenes.Widget<UILabel>(root, "medal" + m));
				earned.Add(Scenes.Child(root, "earned" + m, typeof(Animator), typeof(JiggleItem)).transform);
				missing.Add(Scenes.Child(root, "missing" + m).transform);
				effects?.Add(Scenes.Child(root, "effect" + m).transform);
			}
		}


		/// <summary>The win screen: the medals, the star pile and its sprites, the banks, the hero and the spin wheel (shown once the stars are counted, with its spin button) with a slot for each reward.</summary>
		static void DressWin(ScreenController screen)
		{
			WinMenu menu = (WinMenu)screen;
			GameObject root = menu.gameObject;
			Medals(root, menu.medalLabels, menu.medalsEarned, menu.medalsMissing, menu.medalsEffect);
			// The star bank counts soft currency and the gem bank counts hard currency.
			menu.starBank = StoreScenes.Counter(root, "starBank", CurrencyBank.CurrencyType.SoftCurrency);
			menu.gemBank = StoreScenes.Counter(root, "gemBank", CurrencyBank.CurrencyType.HardCurrency);
			menu.anim = Scenes.Child(root, "anim").AddComponent<Animator>();
			menu.commonIcon = Scenes.Child(root, "commonIcon", typeof(Animator), typeof(JiggleItem)).AddComponent<UISprite>();
			menu.commonCollectables = Scenes.Child(root, "commonCollectables", typeof(Animator), typeof(JiggleItem)).AddComponent<UILabel>();
			menu.bestCollectables = Scenes.Child(root, "bestCollectables", typeof(Animator), typeof(JiggleItem)).AddComponent<UILabel>();
			// The five star pile sprites are made while BuildingAssets is on, and reflection
			// stores each in the WinMenu field of the same name, so each string must match a
			// public field exactly.
			Engine.BuildingAssets = true;
			foreach (string pile in new[] { "starPilePrefab", "starPileGoldPrefab", "starPileSilverPrefab", "starPileBronzePrefab", "starPileEmptyPrefab" })
			{
				UISprite sprite = new GameObject(pile).AddComponent<UISprite>();
				// Each pile sprite is 20 by 20.
				sprite.width = sprite.height = 20;
				typeof(WinMenu).GetField(pile).SetValue(menu, sprite);
			}
			Engine.BuildingAssets = false;
			GameObject wheelRoot = Scenes.Child(root, "spinWheelRoot");
			// The wheel root starts hidden.
			wheelRoot.SetActive(false);
			menu.spinWheelRoot = wheelRoot.transform;
			GameObject wheel = Scenes.Child(wheelRoot, "spinWheel");
			wheel.AddComponent<SphereCollider>().isTrigger = true;
			menu.spinWheel = wheel.AddComponent<SpinWheel>();
			wheel.GetComponent<Rigidbody>().isKinematic = true;
			// The spin button is a trigger box with PressDownButton, and the wheel and the menu
			// share it.
			menu.spinWheel.spinButton = Scenes.Child(wheelRoot, "spinButton", typeof(BoxCollider)).AddComponent<PressDownButton>();
			menu.spinWheel.spinButton.collider.isTrigger = true;
			menu.spinButton = menu.spinWheel.spinButton;
			menu.spinWheel.wheelBody = Scenes.Child(wheel, "wheelBody").AddComponent<Rigidbody>();
			// The wheel body sits one unit forward of the wheel and has no gravity.
			menu.spinWheel.wheelBody.transform.localPosition = Vector3.forward;
			menu.spinWheel.wheelBody.useGravity = false;
			SpinWheelReward.Type[] types = { SpinWheelReward.Type.Star, SpinWheelReward.Type.Gem, SpinWheelReward.Type.Star, SpinWheelReward.Type.Gem };
			for (int i = 0; i < types.Length; i++)
			{
				// Slots are spread evenly on a unit circle in the x-z plane; with four types the
				// angles are 0, 90, 180 and 270 degrees, giving positions (0,0,1), (1,0,0),
				// (0,0,-1) and (-1,0,0).
				float angle = i * Mathf.PI * 2 / types.Length;
				GameObject slot = Scenes.Child(menu.spinWheel.wheelBody.gameObject, "slot" + i, typeof(SphereCollider));
				slot.GetComponent<SphereCollider>().isTrigger = true;
				slot.transform.localPosition = new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle));
				SpinWheelReward reward = slot.AddComponent<SpinWheelReward>();
				reward.type = types[i];
				// A gem slot gives 1 and a star slot gives 25, and the four slots alternate star
				// and gem.
				reward.amount = types[i] == SpinWheelReward.Type.Gem ? 1 : 25;
				menu.spinWheel.slots.Add(reward);
			}
		}

		/// <summary>The hero's hat slot: an anchor on its head where the equipped or previewed hat is shown.</summary>
		public static AccessoryAttachment Hat(GameObject hero)
		{
			AccessoryAttachment attachment = hero.AddComponent<AccessoryAttachment>();
			attachment.type = Accessory.AccessoryType.Hat;
			// The hat anchors to a new child named head on the hero.
			attachment.anchor = Scenes.Child(hero, "head").transform;
			return attachment;
		}

		static T[] Widgets<T>(GameObject parent, string name, int count) where T : Component
		{
			// The widgets are named name0 up to name followed by count-1, all under parent.
			return Enumerable.Range(0, count).Select(i => Scenes.Widget<T>(parent, name + i)).ToArray();
		}

		/// <summary>The HUD: a trophy for each medal, a boost icon for each power-up, the bars and their slots.</summary>
		static void DressGame(ScreenController screen)
		{
			GameInterface hud = (GameInterface)screen;
			GameObject root = hud.gameObject;
			// The UI camera is orthographic with size 1.
			hud.uiCamera = Scenes.Child(root, "uiCamera").AddComponent<Camera>();
			hud.uiCamera.orthographic = true;
			hud.uiCamera.orthographicSize = 1f;
			hud.trophies = Widgets<UISprite>(root, "trophy", 3);
			hud.trophyPrefabs = Enumerable.Range(0, 3).Select(i => Scenes.Child(root, "trophyEffect" + i)).ToArray();
			// There is one boost icon for each power-up type, taking the Count member as the
			// number of types.
			hud.boostIcons = Widgets<UISprite>(root, "boostIcon", (int)Powerup.PowerupType.Count);
			hud.dailyChallegeMilestonesOn = Widgets<UISprite>(root, "milestoneOn", 3);
			hud.dailyChallegeMilestonesOff = Widgets<UISprite>(root, "milestoneOff", 3);
			hud.playerHealthBar = Scenes.Widget<UnitProgressBar>(root, "playerHealthBar");
			// The health bar gets three slot children.
			hud.playerHealthBar.slots = Enumerable.Range(0, 3).Select(i => Scenes.Child(hud.playerHealthBar.gameObject, "slot" + i).transform).ToArray();
			hud.boostBar = Scenes.Widget<EnergyBarToolkitNGUIAnchor>(root, "boostBar");
			hud.hyperspaceComboBar = Scenes.Widget<EnergyBarToolkitNGUIAnchor>(root, "hyperspaceComboBar");
			LevelProgressBar progress = Scenes.Widget<LevelProgressBar>(root, "levelProgressBar");
			// The progress bar is marked as master, and the HUD's levelProgressBar is a UISprite
			// on the same object.
			progress.isMaster = true;
			hud.levelProgressBar = progress.gameObject.AddComponent<UISprite>();
		}

		static void DressPreGame(ScreenController screen)
		{
			PreGameMenu menu = (PreGameMenu)screen;
			menu.gameObject.AddComponent<SwipeDetector>();
			// Each name must match a public PreGameMenu field, which GetField finds so reflection
			// can store the new button there.
			foreach (string boost in new[] { "shieldButton", "magnetButton", "slowMotionButton" })
			{
				UIButton button = Scenes.Widget<UIButton>(menu.gameObject, boost);
				typeof(PreGameMenu).GetField(boost).SetValue(menu, button);
			}
			menu.buyHatButton = Scenes.Widget<UIButton>(menu.gameObject, "buyHatButton");
			// The hat button gets a price label and star and gem children.
			Scenes.Widget<UILabel>(menu.buyHatButton.gameObject, "price");
			Scenes.Child(menu.buyHatButton.gameObject, "star");
			Scenes.Child(menu.buyHatButton.gameObject, "gem");
			menu.heroPreview = Scenes.Child(menu.gameObject, "heroPreview").AddComponent<RotatableObject>();
			menu.heroPreview.angleY = -20f;
			Hat(menu.heroPreview.gameObject);
			menu.accessoryList = Scenes.Child(menu.gameObject, "accessoryList").AddComponent<ScrollList>();
			// Each AccessoryBundle under the accessories manager prefab gets one list entry, named
			// by its id, with a Head1 child.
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
			menu.currencyBank = StoreScenes.Counter(menu.gameObject, "gemBank", CurrencyBank.CurrencyType.HardCurrency);
			GameObject pages = Scenes.Child(menu.gameObject, "pages", typeof(PageScrollView));
			menu.slider = Scenes.Widget<UISlider>(menu.gameObject, "slider");
			menu.dailyChallengeButton = Scenes.Widget<UIButton>(menu.gameObject, "dailyChallengeButton");
			Scenes.Widget<UILabel>(menu.dailyChallengeButton.gameObject, "timeleft");
			// The slider created above doubles as the pages' horizontal scroll bar.
			pages.GetComponent<PageScrollView>().horizontalScrollBar = menu.slider;
			List<LevelButton> buttons = new List<LevelButton>();
			// Each LevelDescription on the level manager prefab, in GetComponents order, gets one
			// page and one button, both named from its levelId.
			foreach (LevelDescription level in Scenes.prefabs.levelManager.GetComponents<LevelDescription>())
			{
				GameObject page = Scenes.Child(pages, level.levelId + "Page");
				GameObject go = Scenes.Child(page, level.levelId, typeof(BoxCollider), typeof(UISprite), typeof(UIButton));
				LevelButton button = go.AddComponent<LevelButton>();
				button.levelId = level.levelId;
				button.buyUnlockButton = Scenes.Widget<UIButton>(go, level.levelId + "BuyUnlock");
				button.previewButton = Scenes.Widget<UIButton>(go, level.levelId + "Preview");
				// Scenes.Fill runs before the medal loop, which reads masteryRoot.
				Scenes.Fill(button);
				button.collectionItems = new GameObject[0];
				// The three medals go under masteryRoot as Medals builds them, but without
				// effects.
				for (int m = 0; m < 3; m++)
				{
					button.medalLabels.Add(Scenes.Widget<UILabel>(button.masteryRoot.gameObject, "medal" + m));
					button.medalsEarned.Add(Scenes.Child(button.masteryRoot.gameObject, "earned" + m).transform);
					button.medalsMissing.Add(Scenes.Child(button.masteryRoot.gameObject, "missing" + m).transform);
				}
				buttons.Add(button);
			}
			menu.levelButtons = buttons.ToArray();
			// LevelCount always equals the number of buttons made.
			menu.levelCount = buttons.Count;
		}
	}
}
