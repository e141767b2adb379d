using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace ValroVio.Tests
{
	public class HyperspaceTests
	{
		[Fact]
		public void HyperspaceShipFliesTheSplineKillsWarpShipsAndWinsAtTheEndGate()
		{
			Play.StartToMainMenu(Play.NewData());
			Device.Run("level " + HyperspaceScenes.Hyperspace, TextWriter.Null);
			Device.Run("hold", TextWriter.Null);
			int ships = WarpShip.ShipsRemaining;
			Assert.True(ships > 0);
			int bestStreak = 0;
			Assert.True(Boot.RunUntil(() =>
			{
				bestStreak = Mathf.Max(bestStreak, GameManager.Singleton.KillStreak);
				return Engine.Log.Contains("UnityAnalytics: CustomEvent level action=hyperspace-win name=0 value=20");
			}, 2000));
			Assert.True(WarpShip.ShipsRemaining < ships);
			Assert.Empty(Play.Errors());
		}

		[Fact]
		public void EachMinigameTypeLoadsItsOwnScene()
		{
			Play.StartToMainMenu(Play.NewData());
			LevelManager.Singleton.LoadMinigame(LevelManager.Minigame.Cannon, 0f);
			Engine.Step(3);
			Assert.Equal("CannonFire", Application.loadedLevelName);
			LevelManager.Singleton.LoadMinigame(LevelManager.Minigame.Jumping, 0f);
			Engine.Step(3);
			Assert.Equal("SpaceJump", Application.loadedLevelName);
		}

		[Fact]
		public void FreeFallerTiltsAndReturnsToTheLaunchingSceneAtTheEnd()
		{
			Play.StartToMainMenu(Play.NewData());
			LevelManager.Singleton.LoadMinigame(LevelManager.Minigame.Falling, 0.5f);
			Assert.True(Boot.RunUntil(() => FreeFaller.Singleton != null && FreeFaller.Singleton.gameObject.activeSelf, 500));
			Device.Run("tilt 0.5", TextWriter.Null);
			Engine.Step(50);
			Assert.NotEqual(0f, FreeFaller.Singleton.transform.position.x - FreeFaller.Singleton.follow.Transform.position.x);
			Device.Run("tilt 0", TextWriter.Null);
			Assert.True(Boot.RunUntil(() => Application.loadedLevelName == "MainMenu", 2000));
		}
	}
}
