/*
 * Boots to the main menu on fresh data and checks the new-install currency gift, the 60 fps
 * frame-rate target and the start button. It then reloads the first scene to make sure each listed
 * manager exists exactly once, and starts again on the same data to confirm the gift is not
 * granted twice.
 */
using System;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace ValroVio.Tests
{
	public class StartTests
	{
		[Fact]
		public void BootShowsTheMainMenuWithOneOfEachManagerAndTheInstallGiftOnce()
		{
			string data = Play.NewData();
			Play.StartToMainMenu(data);
			Assert.Equal(GameManager.NEW_INSTALL_GEMS, Play.Balance(StorePackages.MAIN_CURRENCY_ITEM_ID));
			Assert.Equal(GameManager.NEW_INSTALL_STARS, Play.Balance(StorePackages.SOFT_CURRENCY_ITEM_ID));
			Assert.Contains("startButton", Device.Show());
			Assert.Equal(60, Application.targetFrameRate);

			Engine.LoadScene(Boot.FirstScene, true);
			Engine.Step(5);
			// Assert.Single per type fails if reloading the boot scene left a second copy of any
			// manager next to the first.
			foreach (Type manager in new[] { typeof(GameManager), typeof(LevelManager), typeof(AchievementManager), typeof(AccessoriesManager), typeof(AdManager), typeof(AnalyticsManager), typeof(DailyChallengeManager), typeof(LeaderboardManager), typeof(LoadingIndicator) })
			{
				Assert.Single(UnityEngine.Object.FindObjectsOfType(manager));
			}
			Assert.Empty(Play.Errors());

			Play.StartToMainMenu(data);
			// The balances still equal the single gift, so the second start on the same data did
			// not grant it again.
			Assert.Equal(GameManager.NEW_INSTALL_GEMS, Play.Balance(StorePackages.MAIN_CURRENCY_ITEM_ID));
			Assert.Equal(GameManager.NEW_INSTALL_STARS, Play.Balance(StorePackages.SOFT_CURRENCY_ITEM_ID));
		}
	}
}
