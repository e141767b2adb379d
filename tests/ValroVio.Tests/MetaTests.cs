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

		static void ToLevelSelect()
		{
			Play.Click("startButton");
			Assert.True(Boot.RunUntil(() => UnityEngine.Object.FindObjectOfType<LevelSelectMenu>() != null));
			Engine.Step();
		}

		static void ToDailyChallenge()
		{
			ToLevelSelect();
			Play.Click("dailyChallengeButton");
			Assert.True(Boot.RunUntil(() => UnityEngine.Object.FindObjectOfType<DailyChallengeMenu>() != null));
			Engine.Step();
		}

		static string Label(string name)
		{
			return UnityEngine.Object.FindObjectsOfType<UILabel>().First(l => l.name == name).text;
		}

		static int Logged(string text)
		{
			return Engine.Log.Count(l => l.Contains(text));
		}

		/// <summary>A daily challenge run: spends a token, plays for the given seconds and is lost.</summary>
		static void PlayDailyChallenge(float seconds)
		{
			Play.Click("playButton");
			Assert.True(Boot.RunUntil(() => Application.loadedLevelName == "DailyChallengeHyperspace"));
			Engine.Step((int)(1f / Engine.FrameTime) + 5 + (int)(seconds / Engine.FrameTime));
			EventManager.TriggerLose();
			Assert.True(Boot.RunUntil(() => UnityEngine.Object.FindObjectOfType<DailyChallengeMenu>() != null));
			Engine.Step();
		}

		[Fact]
		public void AGoldWinCompletesItsAchievementWhichPaysShowsIsLoggedListedKeptAndReset()
		{
			string data = Play.NewData();
			Play.ToLevel(data, "level1");
			int gems = Play.Balance(StorePackages.MAIN_CURRENCY_ITEM_ID);
			Play.WinLevel1();
			Assert.Equal(gems + 10, Play.Balance(StorePackages.MAIN_CURRENCY_ITEM_ID));
			Assert.Equal("Gold medal won!", Label("achievementLabel"));
			Assert.Equal(1, Logged("UnityAnalytics: CustomEvent screen action=view name=MainMenu"));
			Assert.Equal(1, Logged("UnityAnalytics: CustomEvent achievement action=completed name=gold_medal"));

			Play.StartToMainMenu(data);
			Assert.Equal(1, PlayerPrefs.GetInt("achievement_progress_gold_medal"));
			Assert.Equal(gems + 10, Play.Balance(StorePackages.MAIN_CURRENCY_ITEM_ID));
			ToLevelSelect();
			Play.Until(() => Device.FindButton("achievementsButton") != null);
			Play.Click("achievementsButton");
			Assert.True(Boot.RunUntil(() => UnityEngine.Object.FindObjectOfType<AchievementsMenu>() != null));
			Engine.Step();
			Assert.Equal("1/5", Label("achievementProgress"));
			Assert.Contains("label description: Win a gold medal", Device.Show());
			Assert.Contains("label amount: 1/1", Device.Show());

			AchievementManager.Singleton.ResetAchievements();
			Assert.Equal(0, AchievementManager.Singleton.CompleteAchievementCount);
		}

		[Fact]
		public void DailyChallengeSpendsTokensPaysRewardsOnceAndSellsTokenPacks()
		{
			Play.StartToMainMenu(Play.NewData());
			int stars = Play.Balance(StorePackages.SOFT_CURRENCY_ITEM_ID);
			ToDailyChallenge();
			Assert.Matches(@"^\d\d:\d\d:\d\d$", Label("timeleft"));
			Assert.Equal("250m", Label("milestone1"));
			Assert.Equal(3, Play.Balance(Tokens));
			Assert.NotNull(GameObject.Find("token2"));

			PlayDailyChallenge(30);
			Assert.Equal(2, Play.Balance(Tokens));
			Assert.Equal(stars + 25 + 50, Play.Balance(StorePackages.SOFT_CURRENCY_ITEM_ID));
			Assert.True(DailyChallengeManager.Singleton.BestScore >= 250);
			PlayDailyChallenge(30);
			PlayDailyChallenge(1);
			Assert.Equal(stars + 25 + 50, Play.Balance(StorePackages.SOFT_CURRENCY_ITEM_ID));
			Assert.Null(GameObject.Find("token0"));

			Play.Click("playButton");
			Assert.True(Boot.RunUntil(() => UnityEngine.Object.FindObjectOfType<DailyChallengeTokensMenu>() != null));
			Engine.Step();
			Assert.False(Device.FindButton("rewardedVideoButton").GetComponent<Collider>().enabled);
			Assert.Equal("15", Label("price1"));
			Play.Click("tokenPack1");
			Assert.Equal("PurchaseHardMenu", ScreenManager.CurrentScreen);
			Assert.Equal(0, Play.Balance(Tokens));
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
			GameStore.Singleton.TakeItem(Tokens, 3, "test");
			DailyChallengeManager.Singleton.BestScore = 300;
			PlayerPrefs.SetString("last_token_refill", DateTime.Today.AddMinutes(-1).Ticks.ToString());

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
			Assert.Equal(1, Logged("Social: Authenticate (failed"));
			PlayDailyChallenge(15);
			Assert.Equal(0, Logged("Social: ReportScore"));
		}

		[Fact]
		public void EveryThirdLossAsksForAnInterstitialUnlessNoAdsIsOwned()
		{
			Play.StartToMainMenu(Play.NewData());
			ToDailyChallenge();
			int asked = Logged("Chartboost: cacheInterstitial");
			PlayDailyChallenge(1);
			PlayDailyChallenge(1);
			Assert.Equal(asked, Logged("Chartboost: cacheInterstitial"));
			PlayDailyChallenge(1);
			Assert.Equal(asked + 1, Logged("Chartboost: cacheInterstitial"));

			GameStore.Singleton.GiveItem(StorePackages.NO_ADS_PRODUCT_ID, 1, "test");
			GameStore.Singleton.GiveItem(Tokens, 3, "test");
			PlayDailyChallenge(1);
			PlayDailyChallenge(1);
			PlayDailyChallenge(1);
			Assert.Equal(asked + 1, Logged("Chartboost: cacheInterstitial"));
		}

		[Fact]
		public void ARunIsRecordedAndTheReplayMenuPlaysAndSharesIt()
		{
			Play.ToLevel(Play.NewData(), "level1");
			Assert.Equal(1, Logged("Everyplay: recording started"));
			Play.WinLevel1();
			Assert.Equal(1, Logged("Everyplay: recording stopped"));
			ScreenManager.PushScreen("ReplayMenu");
			Assert.True(Boot.RunUntil(() => UnityEngine.Object.FindObjectOfType<ReplayMenu>() != null));
			Engine.Step();
			Play.Click("watchReplayButton");
			Assert.Equal(1, Logged("Everyplay: playing last recording"));
			UICamera.Notify(UnityEngine.Object.FindObjectOfType<ReplayMenu>().shareReplayButton.gameObject, "OnClick", null);
			Assert.Equal(1, Logged("Everyplay: sharing last recording"));
		}

		[Fact]
		public void TheRatingPromptIsAllowedOnlyOnTheMainMenuAndLevelSelect()
		{
			Play.StartToMainMenu(Play.NewData());
			Play.Click("rateButton");
			Assert.Equal(1, Logged("UniRate: rating prompt"));
			Play.Click("settingsButton");
			Assert.True(Boot.RunUntil(() => UnityEngine.Object.FindObjectOfType<SettingsMenu>() != null));
			Engine.Step();
			UICamera.Notify(UnityEngine.Object.FindObjectOfType<SettingsMenu>().rateButton.gameObject, "OnClick", null);
			Assert.Equal(1, Logged("UniRate: rating prompt declined by the game"));
		}
	}
}
