/*
 * Plays the runner levels through the menus as a player would, and checks level select, pre-game
 * choices, runs, falls, revives, pausing and the win screen. Tests reach a level with Play.ToLevel
 * or Play.StartLevel and act with taps, holds, swipes and clicks. They then check store balances,
 * LevelManager stats and screens, mostly on a fresh data folder so balances start from the
 * new-install amounts. Where a test starts again on the same data, the later asserts show what was
 * saved.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace ValroVio.Tests
{
	public class RunnerTests
	{
		const string Gem = StorePackages.MAIN_CURRENCY_ITEM_ID;

		[Fact]
		public void LevelSelectShowsEachLevelAndBuysTheLockedOneWithGems()
		{
			Play.ToLevelSelect(Play.NewData());
			// A new install lists two level buttons, and level2 is locked with an unlock price of
			// 10.
			Assert.Equal(2, Play.Screen<LevelSelectMenu>().levelButtons.Length);
			Assert.Contains("label title: Level 2", Device.Show());
			Assert.Equal(LevelManager.LevelState.Locked, LevelManager.Singleton.GetLockState("level2"));
			Assert.Equal("10", Play.Screen<LevelSelectMenu>().levelButtons[1].buyUnlockLabel.text);

			Play.Until(() => Device.FindButton("level2BuyUnlock") != null);
			// Clicking the locked level2 through Play.Do, whose output is not checked, leaves the
			// game on level select 200 frames later.
			Play.Do("click level2");
			Engine.Step(200);
			Assert.Equal("LevelSelectMenu", ScreenManager.CurrentScreen);
			Play.Click("level2BuyUnlock");
			// Paying the 10-gem price leaves 0 gems, so a new install has exactly enough, and
			// level2 is then unlocked.
			Assert.Equal(0, Play.Balance(Gem));
			Assert.Equal(LevelManager.LevelState.Unlocked, LevelManager.Singleton.GetLockState("level2"));
			// The level2 button's collider must come on before the button can be clicked.
			Play.Until(() => Device.FindButton("level2").GetComponent<Collider>().enabled);
			Play.Click("level2");
			Play.Until(() => Play.Screen<PreGameMenu>() != null);
			Engine.Step(2);
			Play.Click("shieldButton");
			Play.Click("playButton");
			// Playing level2 shows a LevelIntro before the run starts.
			Play.Until(() => UnityEngine.Object.FindObjectOfType<LevelIntro>() != null);
			Play.Until(() => GameManager.Singleton.State == GameManager.GameState.Started && Player.Singleton.gameObject.activeSelf);
		}

		[Fact]
		public void UnlockingWithTooFewGemsOpensTheGemStore()
		{
			Play.ToLevelSelect(Play.NewData());
			// After 5 gems are taken, the unlock opens the gem store and the balance stays at 5.
			GameStore.Singleton.TakeItem(Gem, 5, "test");
			Play.Until(() => Device.FindButton("level2BuyUnlock") != null);
			Play.Click("level2BuyUnlock");
			Assert.Equal("PurchaseHardMenu", ScreenManager.CurrentScreen);
			Assert.Equal(5, Play.Balance(Gem));
		}

		[Fact]
		public void ARunJumpsTheGapsCollectsStarsAndTheKeyAndWins()
		{
			string data = Play.NewData();
			Play.ToLevel(data, "level1");
			Play.RunTo(20.5f);
			// Six common collectables are picked up before x 20.5.
			Assert.Equal(6, GameManager.Singleton.NumCollections(Collection.Rarity.Common));
			// WinLevel1 taps at x 22.5 and at x 38.5, so two jumps are recorded.
			Play.WinLevel1();
			Play.Until(() => Device.FindButton("menuButton") != null);

			Assert.Equal(LevelManager.LevelState.Completed, LevelManager.Singleton.GetLockState("level1"));
			Assert.Equal(LevelManager.LevelState.Unlocked, LevelManager.Singleton.GetLockState("level2"));
			// The six stars collected are added to the new install's star balance, and only the
			// second of the four collectables is marked found.
			Assert.Equal(GameManager.NEW_INSTALL_STARS + 6, Play.Balance(StorePackages.SOFT_CURRENCY_ITEM_ID));
			Assert.Equal(new[] { false, true, false, false }, LevelManager.Singleton.GetCollectablesFound());
			Assert.Equal(2, LevelManager.Singleton.GetStat(LevelManager.LevelMetric.TotalJumps, "level1"));
			Assert.Empty(Play.Errors());

			Play.Click("menuButton");
			Play.Until(() => Play.Screen<LevelSelectMenu>() != null);
			// Restarting on the same data shows the stats were saved: 2 jumps, a total time from 8
			// to 10, one attempt, and the collectable still found.
			Play.StartToMainMenu(data);
			Assert.Equal(2, LevelManager.Singleton.GetStat(LevelManager.LevelMetric.TotalJumps, "level1"));
			Assert.InRange(LevelManager.Singleton.GetStat(LevelManager.LevelMetric.TotalTime, "level1"), 8, 10);
			Assert.Equal(1, LevelManager.Singleton.GetStat(LevelManager.LevelMetric.Attempts, "level1"));
			Assert.True(LevelManager.Singleton.GetCollectablesFound()[1]);
			Assert.Equal(LevelManager.LevelState.Completed, LevelManager.Singleton.GetLockState("level1"));
		}

		[Fact]
		public void FallingWithoutACheckpointAddsAnAttemptAndRestarts()
		{
			Play.ToLevel(Play.NewData(), "level1");
			// A tap at x 5 ends in a fall. Each pass checks that attempts and jumps both equal the
			// pass number, 1 then 2, and that the run starts again before x 5.
			for (int run = 1; run <= 2; run++)
			{
				Play.RunTo(5);
				Play.Do("tap");
				Play.Until(() => !Player.Singleton.gameObject.activeSelf);
				Play.Until(() => GameManager.Singleton.State == GameManager.GameState.Started && Player.Singleton.gameObject.activeSelf);
				Assert.Equal(run, LevelManager.Singleton.GetStat(LevelManager.LevelMetric.Attempts, "level1"));
				Assert.Equal(run, LevelManager.Singleton.GetStat(LevelManager.LevelMetric.TotalJumps, "level1"));
				Assert.True(Player.Singleton.transform.position.x < 5);
			}
		}

		[Fact]
		public void FallingAfterTheCheckpointOffersARevive()
		{
			Play.ToLevel(Play.NewData(), "level1");
			// Clearing the first gap at x 22.5 and reaching x 31 leaves the progress bar above 0,
			// and the fall that follows brings up the revive menu.
			Play.RunTo(22.5f);
			Play.Do("tap");
			Play.RunTo(31);
			Assert.True(Play.Screen<GameInterface>().levelProgressBar.GetComponent<UISlider>().value > 0);
			Play.Until(() => Play.Screen<ReviveMenu>() != null);
			Engine.Step(2);
			// buyButton is clicked twice, the second time through Play.Do, yet only 4 gems are
			// taken and no revive item is left over.
			Play.Click("buyButton");
			Play.Do("click buyButton");
			Assert.Equal(GameManager.NEW_INSTALL_GEMS - 4, Play.Balance(Gem));
			Assert.Equal(0, Play.Balance(StorePackages.REVIVE_ID));
			Play.Until(() => Player.Singleton.gameObject.activeSelf && GameManager.Singleton.State == GameManager.GameState.Started);
			// The revived hero resumes between x 29 and 33, and after the win the level counts 2
			// jumps in total.
			Assert.InRange(Player.Singleton.transform.position.x, 29, 33);
			Play.RunTo(38.5f);
			Play.Do("tap");
			Play.Until(() => Play.Screen<WinMenu>() != null);
			Assert.Equal(2, LevelManager.Singleton.GetStat(LevelManager.LevelMetric.TotalJumps, "level1"));
		}
	
		[Fact]
		public void AFullBoostBarLetsTheBoostButtonFireTheChosenPowerUp()
		{
			Play.ToLevel(Play.NewData(), "level1");
			// The host's level command swaps to combat1 mid-run. There the boost button is absent
			// at first and appears within 600 frames, when the boost is ready.
			Play.Do("level combat1");
			Assert.Null(Device.FindButton("boostButton"));
			Play.Until(() => Device.FindButton("boostButton") != null, 600);
			Assert.True(GameManager.Singleton.IsBoostReady);
			Play.Click("boostButton");
			// Firing the boost empties its energy, and twenty frames after x 58.5 the hero's
			// health is 5.
			Assert.Equal(0, GameManager.Singleton.BoostEnergy);
			Play.RunTo(58.5f);
			Engine.Step(20);
			Assert.Equal(5, Player.Singleton.health);
		}

		[Fact]
		public void TheMagnetBoostPullsInStarsOffTheHerosPath()
		{
			string data = Play.NewData();
			// Running the level once first gets past the first pre-game, where the boost stays on
			// shield as PreGameChoosesTheBoostAndBuysAndEquipsAPreviewedHat shows; the second pass
			// can pick the magnet.
			Play.ToLevel(data, "level1");
			Play.ToLevel(data, "level1", "magnetButton");
			Play.Until(() => Device.FindButton("boostButton") != null, 500);
			// Five stars before the boost and eight by x 20: the magnet adds three.
			Assert.Equal(5, GameManager.Singleton.NumCollections(Collection.Rarity.Common));
			Play.Click("boostButton");
			Play.RunTo(20f);
			Assert.Equal(8, GameManager.Singleton.NumCollections(Collection.Rarity.Common));
		}

		[Fact]
		public void ThePauseInputPausesAndTheMenuResumesRestartsOrLeaves()
		{
			Play.ToLevel(Play.NewData(), "level1");
			Play.Do("press Pause");
			Play.Until(() => Play.Screen<PauseMenu>() != null);
			// Pausing sets the time scale to 0, and 50 frames later the hero has not moved.
			Assert.Equal(0, Time.timeScale);
			float x = Player.Singleton.transform.position.x;
			Engine.Step(50);
			Assert.Equal(x, Player.Singleton.transform.position.x);
			Play.Click("resumeButton");
			Play.Until(() => Play.Screen<PauseMenu>() == null && Player.Singleton.transform.position.x > x + 1);

			Play.Do("press Pause");
			Play.Until(() => Play.Screen<PauseMenu>() != null);
			Play.Click("restartButton");
			// A restart from the pause menu puts the hero back before x 2 and counts one attempt.
			Play.Until(() => GameManager.Singleton.State == GameManager.GameState.Started && Player.Singleton.transform.position.x < 2);
			Assert.Equal(1, LevelManager.Singleton.GetStat(LevelManager.LevelMetric.Attempts, "level1"));

			// A second restart 75 frames after the first leaves the game not started 100 frames
			// later, but it still reaches Started.
			Play.Restart();
			Engine.Step(75);
			Play.Restart();
			Engine.Step(100);
			Assert.NotEqual(GameManager.GameState.Started, GameManager.Singleton.State);
			Play.Until(() => GameManager.Singleton.State == GameManager.GameState.Started);

			Play.Do("press Pause");
			Play.Until(() => Play.Screen<PauseMenu>() != null);
			Play.Click("menuButton");
			Play.Until(() => Play.Screen<LevelSelectMenu>() != null);
		}
	
		[Fact]
		public void ATapInTheAirBallSmashesDownward()
		{
			Play.ToLevel(Play.NewData(), "level1");
			Play.Do("tap");
			Engine.Step(25);
			// The first tap jumps; 25 frames later the hero is not smashing. A second tap starts
			// the smash at once, with a downward speed over 10, while the jump count stays at 1.
			Assert.False(Player.Singleton.IsBallSmash);
			Play.Do("tap");
			Assert.True(Player.Singleton.IsBallSmash);
			Assert.True(Player.Singleton.rigidbody.velocity.y < -10);
			Assert.Equal(1, GameManager.Singleton.Jumps);
		}

		[Fact]
		public void OnceTheFirstLevelIsWonLevelSelectPagesByButtonsAndSwipes()
		{
			string data = Play.NewData();
			Play.StartToMainMenu(data);
			LevelManager.Singleton.SetStat(LevelManager.LevelMetric.Lock, (int)LevelManager.LevelState.Completed, "level1");
			Play.ToLevelSelect(data);
			PageScrollView pages = Play.Screen<LevelSelectMenu>().GetComponentInChildren<PageScrollView>();
			Play.Until(() => Device.FindButton("nextButton") != null);
			// Before any paging the view is on page 0 and there is no previous button.
			Assert.Equal(0, pages.GetPage());
			Assert.Null(Device.FindButton("prevButton"));
			Play.Click("nextButton");
			Assert.Equal(1, pages.GetPage());
			Play.Until(() => Device.FindButton("prevButton") != null);
			// A swipe of +200 in x goes back a page, and -200 goes forward again.
			Play.Do("swipe 200 0");
			Assert.Equal(0, pages.GetPage());
			Play.Do("swipe -200 0");
			Assert.Equal(1, pages.GetPage());
		}
	
		[Fact]
		public void PreGameChoosesTheBoostAndBuysAndEquipsAPreviewedHat()
		{
			Play.ToLevelSelect(Play.NewData());
			Play.Click("level1");
			Play.Until(() => Play.Screen<PreGameMenu>() != null);
			Engine.Step(2);
			PreGameMenu menu = Play.Screen<PreGameMenu>();
			// On the first pre-game the magnet button leaves the boost at shield.
			Play.Click("magnetButton");
			Assert.Equal(Powerup.PowerupType.Shield, GameManager.Singleton.Boost);
			Play.Click("shieldButton");
			Assert.Equal(Powerup.PowerupType.Shield, GameManager.Singleton.Boost);

			Quaternion turned = menu.heroPreview.transform.rotation;
			// A swipe of -25 in x, with a third value of 40, turns the preview and moves the
			// accessory selection to index 1: a radar hat priced at 25.
			Play.Do("swipe -25 0 40");
			Engine.Step(20);
			Assert.NotEqual(turned, menu.heroPreview.transform.rotation);
			Assert.Equal(1, menu.accessoryList.CurrentSelection);
			Assert.Equal("25", menu.buyHatButton.transform.Find("price").GetComponent<UILabel>().text);
			Transform head = menu.heroPreview.transform.Find("head");
			Assert.Equal("radarModel(Clone)", head.GetChild(0).name);
			Play.Click("buyHatButton");
			// Buying spends 25 stars and equips the radar, which the hero then wears in the run.
			Assert.Equal(GameManager.NEW_INSTALL_STARS - 25, Play.Balance(StorePackages.SOFT_CURRENCY_ITEM_ID));
			Assert.Equal("radar", AccessoriesManager.Singleton.GetEquippedAccessoryBundle().id);

			Play.Click("playButton");
			Play.Until(() => GameManager.Singleton.State == GameManager.GameState.Started && Player.Singleton.gameObject.activeSelf);
			Engine.Step(2);
			Assert.Equal("radarModel(Clone)", Player.Singleton.body.Find("head").GetChild(0).name);

			Play.Do("press Pause");
			Play.Until(() => Play.Screen<PauseMenu>() != null);
			Play.Click("menuButton");
			Play.Until(() => Play.Screen<LevelSelectMenu>() != null);
			Play.Until(() => Device.FindButton("level1") != null && Device.FindButton("level1").GetComponent<Collider>().enabled);
			Play.Click("level1");
			Play.Until(() => Play.Screen<PreGameMenu>() != null);
			Engine.Step(2);
			// On a later pre-game both boost buttons take effect: slow motion, then magnet.
			Play.Click("slowMotionButton");
			Assert.Equal(Powerup.PowerupType.Slow, GameManager.Singleton.Boost);
			Play.Click("magnetButton");
			Assert.Equal(Powerup.PowerupType.Magnet, GameManager.Singleton.Boost);
		}
	
		[Fact]
		public void TheReviveCountdownEndsInALossAndShortGemsOpenTheGemStore()
		{
			Play.ToLevel(Play.NewData(), "level1");
			Play.RunTo(22.5f);
			Play.Do("tap");
			Play.Until(() => Play.Screen<ReviveMenu>() != null);
			// Letting the revive menu run out without a purchase ends in a restart from before x 5
			// and counts one attempt.
			Play.Until(() => Play.Screen<ReviveMenu>() == null && GameManager.Singleton.State == GameManager.GameState.Started && Player.Singleton.gameObject.activeSelf);
			Assert.Equal(1, LevelManager.Singleton.GetStat(LevelManager.LevelMetric.Attempts, "level1"));
			Assert.True(Player.Singleton.transform.position.x < 5);

			// Taking all but 3 gems leaves fewer than the 4 a revive cost above, so buying opens
			// the gem store and takes nothing.
			GameStore.Singleton.TakeItem(Gem, GameManager.NEW_INSTALL_GEMS - 3, "test");
			Play.RunTo(22.5f);
			Play.Do("tap");
			Play.Until(() => Play.Screen<ReviveMenu>() != null);
			Engine.Step(2);
			Play.Click("buyButton");
			Assert.Equal("PurchaseHardMenu", ScreenManager.CurrentScreen);
			Assert.Equal(3, Play.Balance(Gem));
		}
	
		[Fact]
		public void TheBallSmashTipPausesTheRunInTheAirUntilTheSmash()
		{
			string data = Play.NewData();
			Play.StartToMainMenu(data);
			LevelManager.Singleton.SetStat(LevelManager.LevelMetric.Lock, (int)LevelManager.LevelState.Completed, "level1");
			Play.ToLevel(data, "level2");
			Play.RunTo(6.5f);
			Play.Do("tap");
			// On level2 the airborne tap pauses time and shows the tap tip; 20 frames later a
			// second tap resumes time, hides the tip and starts the smash.
			Play.Until(() => Time.timeScale == 0, 200);
			GameObject tip = Play.Screen<GameInterface>().tapTip;
			Assert.True(tip.activeSelf);
			Engine.Step(20);
			Play.Do("tap");
			Assert.True(Time.timeScale > 0);
			Assert.False(tip.activeSelf);
			Assert.True(Player.Singleton.IsBallSmash);
		}
	
		[Fact]
		public void AnEarnedSpinTurnsTheWheelThatPaysItsSlotAndThenOffersTheReplayShareWhoseAchievementPays()
		{
			Player hero = Play.StartLevel("combat1");
			// Waits for the hero to be at health 4 before the first tap, then taps again past x
			// 130.5 to reach the win screen.
			Play.Until(() => hero.health == 4, 1000);
			Play.Do("tap");
			Play.Until(() => hero.transform.position.x > 130.5f);
			Play.Do("tap");
			Play.Until(() => Play.Screen<WinMenu>() != null);
			Engine.Step(2);
			Play.Until(() => Device.FindButton("spinButton") != null);
			// Stars and gems are summed, so the check passes whichever of the two the wheel pays.
			int coins = Play.Balance(StorePackages.SOFT_CURRENCY_ITEM_ID) + Play.Balance(Gem);
			Play.Do("hold spinButton");
			Engine.Step(30);
			Play.Do("release spinButton");
			Play.Until(() => Device.FindButton("shareReplayButton") != null);
			Assert.True(Play.Balance(StorePackages.SOFT_CURRENCY_ITEM_ID) + Play.Balance(Gem) > coins);
			int stars = Play.Balance(StorePackages.SOFT_CURRENCY_ITEM_ID);
			Play.Click("shareReplayButton");
			Assert.Contains(Engine.Log, l => l.StartsWith("Everyplay: sharing last recording"));
			// Sharing pays 25 stars and shows the "Replay shared!" achievement label.
			Assert.Equal(stars + 25, Play.Balance(StorePackages.SOFT_CURRENCY_ITEM_ID));
			Assert.Equal("Replay shared!", UnityEngine.Object.FindObjectsOfType<UILabel>().First(l => l.name == "achievementLabel").text);
		}
	}
}
