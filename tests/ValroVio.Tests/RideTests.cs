using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

namespace ValroVio.Tests
{
	public class RideTests
	{
		/// <summary>Boots to the main menu and loads the level as the level select would, until the run has started.</summary>
		static Player StartLevel(string level)
		{
			Play.StartToMainMenu(Play.NewData());
			LevelManager.Singleton.LoadLevel(level);
			Assert.True(Boot.RunUntil(() => GameManager.Singleton.State == GameManager.GameState.Started, 1500));
			return Player.Singleton;
		}

		static void RunTo(float x)
		{
			Assert.True(Boot.RunUntil(() => Player.Singleton.transform.position.x >= x, 2000), Device.Show() + string.Join("\n", Play.Errors()));
		}

		static float Y { get { return Player.Singleton.transform.position.y; } }

		static void Tap()
		{
			Device.Run("tap", TextWriter.Null);
		}

		[Fact]
		public void AbilityPickupsWorkWhileHeldOrTappedAndEndAfterTheirDurationOrAtADeactivatePickup()
		{
			Player hero = StartLevel("pickups1");
			RunTo(6);
			Assert.True(hero.IsJetpackActive);
			Device.Run("hold", TextWriter.Null);
			Engine.Step(20);
			float held = Y;
			Engine.Step(20);
			Assert.True(Y > held);
			Device.Run("release", TextWriter.Null);
			Assert.True(Boot.RunUntil(() => Y < held, 60));
			Assert.True(Boot.RunUntil(() => !hero.IsJetpackActive, 120));

			RunTo(41);
			Assert.True(hero.IsGliderActive);
			Assert.True(Boot.RunUntil(() => !hero.IsGliderActive, 120));

			RunTo(71);
			Assert.True(hero.IsPogoStickActive);
			Assert.True(Boot.RunUntil(() => Y < 1.5f, 200));
			Assert.True(Boot.RunUntil(() => Y > 4f, 100));

			RunTo(141);
			Assert.True(hero.IsGravityBootsActive);
			Assert.True(Boot.RunUntil(() => Y > 6f, 100));
			Engine.Step(40);
			Assert.True(hero.IsInverted && Y > 6f);
			Tap();
			Assert.True(Boot.RunUntil(() => Y < 1f, 100));
			Tap();
			Assert.True(Boot.RunUntil(() => Y > 6f, 100));
			Assert.True(Boot.RunUntil(() => !hero.IsGravityBootsActive, 200));
			Assert.True(Boot.RunUntil(() => Y < 1f, 200));

			RunTo(201);
			Assert.True(hero.IsShooterActive);
			Assert.True(Boot.RunUntil(() => !hero.IsShooterActive, 60));

			RunTo(221);
			Assert.True(hero.IsGliderActive);
			RunTo(236);
			Assert.False(hero.IsGliderActive);
			Assert.Empty(Play.Errors());
		}
	}
}
