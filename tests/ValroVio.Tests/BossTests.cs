/*
 * Checks the boss1 giant fight. The level is entered from the main menu with new data, and it must
 * sit paused with the giant present and the player already past x 7 before it starts. Three taps,
 * each made when the player is grounded, must each cost the giant one health, with the bar
 * following. Its death must show WinBossMenu, and retry must bring back a giant at health 3.
 */
using System;
using Host;
using UnityEngine;
using Xunit;

namespace ValroVio.Tests
{
	public class BossTests
	{
		/// <summary>
		/// Returns the Giant found once the level has started, so the caller watches the same
		/// object's health.
		/// </summary>
		static Giant StartBossLevel()
		{
			Play.StartToMainMenu(Play.NewData());
			LevelManager.Singleton.LoadLevel("boss1");
			Play.Until(() => GameManager.Singleton != null && GameManager.Singleton.State == GameManager.GameState.Paused && UnityEngine.Object.FindObjectOfType<Giant>() != null, 1500);
			Assert.True(Player.Singleton.transform.position.x > 7f);
			Play.Until(() => GameManager.Singleton.State == GameManager.GameState.Started, 200);
			return UnityEngine.Object.FindObjectOfType<Giant>();
		}

		[Fact]
		public void TheBossFightStartsWithItsIntroEachJumpIntoTheGiantLowersTheBarAndItsDeathLeadsToWinBossMenu()
		{
			Giant giant = StartBossLevel();
			UISlider bar = UnityEngine.Object.FindObjectOfType<GameInterface>().bossHealthBar;
			Assert.True(bar.gameObject.activeSelf);
			Engine.Step(50);
			for (int hits = 1; hits <= 3; hits++)
			{
				Play.Until(() => Player.Singleton.IsGrounded, 200);
				Device.Run("tap", System.IO.TextWriter.Null);
				Play.Until(() => giant.health == 3 - hits, 100);
				// The bar must read health over 3 to two decimals: after the second hit, 1/3,
				// about 0.33.
				Assert.Equal((3 - hits) / 3f, bar.value, 2);
			}
			Play.Until(() => ScreenManager.CurrentScreen == "WinBossMenu" && Device.FindButton("retryButton") != null, 600);
			// Engine.Log is a collection of strings, so Assert.Contains and DoesNotContain match
			// whole entries here, not substrings.
			Assert.Contains("dead", Engine.Log);
			Assert.DoesNotContain("exit dead", Engine.Log);
			Engine.Step(100);
			Play.Click("retryButton");
			Play.Until(() => GameManager.Singleton.State == GameManager.GameState.Started && UnityEngine.Object.FindObjectOfType<Giant>()?.health == 3, 1500);
			Assert.Empty(Play.Errors());
		}
	}
}
