/*
 * Plays the menus around the runner levels and checks rewards, store balances, and what the game
 * writes to the log for analytics, social, ad, replay and rating calls. The private helpers walk
 * from the main menu to level select or the daily challenge, read label text and count log lines.
 * Most assertions compare a balance or a log count taken before and after an action. Several tests
 * start the game twice on the same data folder to show that progress, balances and the daily
 * refill survive a restart.
 */
using System;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace ValroVio.Tests
{
	/// <summary>Achievements, the daily challenge, leaderboards, ads, replays, rating and analytics.</summary>
	public class MetaTests
	{
		const string Tokens = StorePackages.TOKEN_CURRENCY_ITEM_ID;

		/// <summary>
		/// Asserts on a timed-out wait instead of returning, then steps one frame after the menu
		/// appears.
		/// </summary>
		static void ToLevelSelect()
		{
			Play.Click("startButton");
			Assert.True(Boot.RunUntil(() => UnityEngine.Object.FindObjectOfType<LevelSelectMenu>() != null));
			Engine.Step();
		}

		/// <summary>
		/// Builds on ToLevelSelect, so it must be called from the main menu.
		/// </summary>
		static void ToDailyChallenge()
		{
			ToLevelSelect();
			Play.Click("dailyChallengeButton");
			Assert.True(Boot.RunUntil(() => UnityEngine.Object.FindObjectOfType<DailyChallengeMenu>() != null));
			Engine.Step();
		}

		/// <summary>
		/// Text of the first UILabel with this object name; LINQ's First throws if none is found,
		/// which fails the test.
		/// </summary>
		static string Label(string name)
		{
			return UnityEngine.Object.FindObjectsOfType<UILabel>().First(l => l.name == name).text;
		}

		/// <summary>
		/// Number of log lines that contain the text anywhere, so each repeated event adds one line
		/// to the count.
		/// </summary>
		static int Logged(string text)
		{
			return Engine.Log.Count(l => l.Contains(text));
		}

		/// <summary>A daily challenge run, tutorials off as the settings offer: spends a token and flies straight on until what the ship meets destroys it, which loses the run.</summary>
		static void PlayDailyChallenge()
		{
			GameManager.Singleton.EnableTutorials = false;
			Play.Click("playButton");
			Assert.True(Boot.RunUntil(() => Application.loadedLevelName == HyperspaceScenes.DailyChallengeHyperspace));
			Assert.True(Boot.RunUntil(() => UnityEngine.Object.FindObjectOfType<DailyChallengeMenu>() != null));
			// The return to the daily challenge menu counts as a loss only if the ship's health is
			// at or below zero.
			Assert.True(HyperspaceShip.Singleton.health <= 0);
			Engine.Step();
		}

		[Fact]
		public void AGoldWinCompletesItsAchievementWhichPaysShowsIsLoggedListedKeptAndReset()
		{
			// A fresh data folder gives a new install; the same folder is reused below to check
			// what was saved.
			string data = Play.NewData();
			Play.ToLevel(data, "level1");
			int gems = Play.Balance(StorePackages.MAIN_CURRENCY_ITEM_ID);
			Play.WinLevel1();
			// The gold medal pays 10 gems on top of the balance read before the run, and each
			// analytics event below must be logged exactly once.
			Assert.Equal(gems + 10, Play.Balance(StorePackages.MAIN_CURRENCY_ITEM_ID));
			Assert.Equal("Gold medal won!", Label("achievementLabel"));
			Assert.Equal(1, Logged("UnityAnalytics: CustomEvent screen action=view name=MainMenu"));
			Assert.Equal(1, Logged("UnityAnalytics: CustomEvent achievement action=completed name=gold_medal"));

			// Starting again on the same data shows that the achievement progress kept in
			// PlayerPrefs and the gem balance were both saved.
			Play.StartToMainMenu(data);
			Assert.Equal(1, PlayerPrefs.GetInt("achievement_progress_gold_medal"));
			Assert.Equal(gems + 10, Play.Balance(StorePackages.MAIN_CURRENCY_ITEM_ID));
			ToLevelSelect();
			Play.Until(() => Device.FindButton("achievementsButton") != null);
			Play.Click("achievementsButton");
			Assert.True(Boot.RunUntil(() => UnityEngine.Object.FindObjectOfType<AchievementsMenu>() != null));
			Engine.Step();
			// One of five achievements is complete, and its entry shows full progress.
			Assert.Equal("1/5", Label("achievementProgress"));
			Assert.Contains("label description: Win a gold medal", Device.Show());
			Assert.Contains("label amount: 1/1", Device.Show());

			AchievementManager.Singleton.ResetAchievements();
			Assert.Equal(0, AchievementManager.Singleton.CompleteAchievementCount);
		}

		[Fact]
		public void LevelSelectCountsDownToTheNextDailyChallenge()
		{
			Play.ToLevelSelect(Play.NewData());
			// The countdown label must be text that TimeSpan.Parse accepts.
			TimeSpan shown = TimeSpan.Parse(Label("timeleft"));
			// More than one second of real time passes before the label is read again; with
			// whole-second text, a shorter wait could leave the label unchanged and fail the
			// less-than check.
			System.Threading.Thread.Sleep(1100);
			Engine.Step(50);
			Assert.True(TimeSpan.Parse(Label("timeleft")) < shown);
		}

		[Fact]
		public void DailyChallengeSpendsTokensPaysRewardsOnceAndSellsTokenPacks()
		{
			Play.StartToMainMenu(Play.NewData());
			int stars = Play.Balance(StorePackages.SOFT_CURRENCY_ITEM_ID);
			ToDailyChallenge();
			// The time left is shown as two-digit hours, minutes and seconds.
			Assert.Matches(@"^\d\d:\d\d:\d\d$", Label("timeleft"));
			Assert.Equal("250m", Label("milestone1"));
			// A new install holds 3 tokens, and token2 is shown.
			Assert.Equal(3, Play.Balance(Tokens));
			Assert.NotNull(GameObject.Find("token2"));

			PlayDailyChallenge();
			// Trace: 3 tokens become 2 after the first run, which also pays 25 stars and scores at
			// least 100. The second and third runs bring the tokens to 0 but pay no more stars, so
			// the reward is paid once.
			Assert.Equal(2, Play.Balance(Tokens));
			Assert.Equal(stars + 25, Play.Balance(StorePackages.SOFT_CURRENCY_ITEM_ID));
			Assert.True(DailyChallengeManager.Singleton.BestScore >= 100);
			PlayDailyChallenge();
			PlayDailyChallenge();
			Assert.Equal(stars + 25, Play.Balance(StorePackages.SOFT_CURRENCY_ITEM_ID));
			Assert.Null(GameObject.Find("token0"));

			// With no tokens left, play opens the token menu instead of a run.
			Play.Click("playButton");
			Assert.True(Boot.RunUntil(() => UnityEngine.Object.FindObjectOfType<DailyChallengeTokensMenu>() != null));
			Engine.Step();
			// The rewarded video button is present, but its collider is off, so it cannot be
			// tapped.
			Assert.False(Device.FindButton("rewardedVideoButton").GetComponent<Collider>().enabled);
			Assert.Equal("15", Label("price1"));
			// Clicking tokenPack1, priced 15, opens the gem store and adds no tokens; tokenPack0
			// then adds 3 tokens and takes 5 gems.
			Play.Click("tokenPack1");
			Assert.Equal("PurchaseHardMenu", ScreenManager.CurrentScreen);
			Assert.Equal(0, Play.Balance(Tokens));
			Play.Click("closeButton");
			Play.Until(() => ScreenManager.CurrentScreen == "DailyChallengeTokens");
			Play.Click("tokenPack0");
			Assert.Equal(3, Play.Balance(Tokens));
			Assert.NotNull(GameObject.Find("token2"));
			Assert.Equal(GameManager.NEW_INSTALL_GEMS - 5, Play.Balance(StorePackages.MAIN_CURRENCY_ITEM_ID));
		}

		[Fact]
		public void ANewDayAfterMidnightResetsTheBestScoreAndRefillsTheTokens()
		{
			string data = Play.NewData();
			Play.StartToMainMenu(data);
			Engine.Step();
			// Empties the tokens and sets a best score, then dates the last refill one minute
			// before today's midnight, so the next start falls on a new day.
			GameStore.Singleton.TakeItem(Tokens, 3, "test");
			DailyChallengeManager.Singleton.BestScore = 300;
			PlayerPrefs.SetString("last_token_refill", DateTime.Today.AddMinutes(-1).Ticks.ToString());

			// Restarting on the same data must refill the tokens to 3 and clear the best score.
			Play.StartToMainMenu(data);
			Engine.Step();
			Assert.Equal(3, Play.Balance(Tokens));
			Assert.Equal(0, DailyChallengeManager.Singleton.BestScore);
		}

		[Fact]
		public void LeaderboardButtonsAndScoresGoToTheSocialPlatformAndEndAtSignIn()
		{
			Play.StartToMainMenu(Play.NewData());
			ToDailyChallenge();
			Play.Click("leaderboardButton");
			// The leaderboard button tries to sign in exactly once, and the logged attempt fails.
			Assert.Equal(1, Logged("Social: Authenticate (failed"));
			PlayDailyChallenge();
			// After a lost run, no score is reported.
			Assert.Equal(0, Logged("Social: ReportScore"));
		}

		[Fact]
		public void EveryThirdLossAsksForAnInterstitialUnlessNoAdsIsOwned()
		{
			Play.StartToMainMenu(Play.NewData());
			ToDailyChallenge();
			// Baseline count of interstitial requests made before any loss.
			int asked = Logged("Chartboost: cacheInterstitial");
			PlayDailyChallenge();
			PlayDailyChallenge();
			// Trace: losses one and two add no request and loss three adds one, so the count is
			// asked plus 1.
			Assert.Equal(asked, Logged("Chartboost: cacheInterstitial"));
			PlayDailyChallenge();
			Assert.Equal(asked + 1, Logged("Chartboost: cacheInterstitial"));

			// With NoAds owned and the 3 spent tokens given back, three more losses must leave the
			// count at asked plus 1.
			GameStore.Singleton.GiveItem(StorePackages.NO_ADS_PRODUCT_ID, 1, "test");
			GameStore.Singleton.GiveItem(Tokens, 3, "test");
			PlayDailyChallenge();
			PlayDailyChallenge();
			PlayDailyChallenge();
			Assert.Equal(asked + 1, Logged("Chartboost: cacheInterstitial"));
		}

		[Fact]
		public void Level2sFinishShowsTheReplayMenuThatPlaysAndSharesTheRunAndClosesToItsResults()
		{
			string data = Play.NewData();
			Play.StartToMainMenu(data);
			// Marking level1 completed lets level2 be picked without winning level1 first.
			LevelManager.Singleton.SetStat(LevelManager.LevelMetric.Lock, (int)LevelManager.LevelState.Completed, "level1");
			Play.ToLevel(data, "level2");
			Assert.Equal(1, Logged("Everyplay: recording started"));
			// WinLevel1 is reused for level2's run, waiting for a screen named ReplayMenu instead
			// of WinMenu.
			Play.WinLevel1("ReplayMenu");
			Assert.Equal(1, Logged("Everyplay: recording stopped"));
			int stars = Play.Balance(StorePackages.SOFT_CURRENCY_ITEM_ID);
			// Watching and sharing each log their call once, and sharing pays 25 stars.
			Play.Click("watchReplayButton");
			Assert.Equal(1, Logged("Everyplay: playing last recording"));
			Play.Click("shareReplayButton");
			Assert.Equal(1, Logged("Everyplay: sharing last recording"));
			Assert.Equal(stars + 25, Play.Balance(StorePackages.SOFT_CURRENCY_ITEM_ID));
			// Closing returns to the win screen, which shows level 2's results.
			Play.Click("closeButton");
			Play.Until(() => Play.Screen<WinMenu>() != null);
			Engine.Step(2);
			Assert.Equal("Level 2 Complete!", Label("levelCompleteLabel"));
			Assert.Equal("6/9", Label("scoreEarlyReveal"));
		}

		[Fact]
		public void RateFromTheMainMenuAndFromSettingsPrompts()
		{
			Play.StartToMainMenu(Play.NewData());
			Play.Click("rateButton");
			Assert.Equal(1, Logged("UniRate: rating prompt"));
			Play.Click("settingsButton");
			Assert.True(Boot.RunUntil(() => UnityEngine.Object.FindObjectOfType<SettingsMenu>() != null));
			Engine.Step();
			// The settings rate button is notified with OnClick directly through UICamera, not
			// through Play.Click.
			UICamera.Notify(UnityEngine.Object.FindObjectOfType<SettingsMenu>().rateButton.gameObject, "OnClick", null);
			// The log must hold exactly two UniRate lines, and both must be rating prompts.
			Assert.Equal(new[] { "UniRate: rating prompt", "UniRate: rating prompt" }, Engine.Log.Where(l => l.StartsWith("UniRate")));
		}
	}
}
