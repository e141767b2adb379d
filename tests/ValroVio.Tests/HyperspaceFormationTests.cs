/*
 * Checks the hyperspace boss formations and a space-jump loss. In the boss level, a snake segment
 * must sway within ten steps, and the target line must start one past the ship's distance. Ink
 * shots must fire, be cleared by a restart from the pause menu, and then fire again. In SpaceJump
 * with seed 2, a constant left tilt must end the game with the jumper below y -15.
 */
using Object = UnityEngine.Object;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace ValroVio.Tests
{
	public class HyperspaceFormationTests
	{
		[Fact]
		public void TheBossFormationsOctopusAndSnakeFightAndTheOctopusFiresAgainAfterARestart()
		{
			Play.LoadLevel(HyperspaceScenes.HyperspaceBoss);
			Play.Until(() => InkShots() > 0, 1500);
			Snake snake = Object.FindObjectOfType<Snake>();
			float sway = snake.segments[1].Offset;
			Engine.Step(10);
			Assert.NotEqual(sway, snake.segments[1].Offset);
			Assert.Equal(HyperspaceShip.Singleton.Distance + 1, HyperspaceShip.Singleton.targetLine.startDistance);
			Play.Do("press Pause");
			Play.Until(() => Play.Screen<PauseMenu>() != null);
			Play.Click("restartButton");
			// Requiring zero shots right after the restart shows the old ones were removed, so the
			// next wait can only be met by new shots.
			Play.Until(() => GameManager.Singleton.State == GameManager.GameState.Started && InkShots() == 0);
			Play.Until(() => InkShots() > 0, 1500);
			Assert.Empty(Play.Errors());
		}

		[Fact]
		public void ASpaceJumperThatMissesThePlatformsFallsOutOfTheLevelAndLoses()
		{
			Play.LoadLevel("SpaceJump", 2);
			Play.Until(() => GameManager.Singleton.State == GameManager.GameState.Started && SpaceJumper.Singleton.gameObject.activeSelf, 500);
			Device.Run("tilt -1", TextWriter.Null);
			Play.Until(() => GameManager.Singleton.State != GameManager.GameState.Started, 1000);
			Assert.True(SpaceJumper.Singleton.transform.position.y < -15f);
		}

		static int InkShots()
		{
			// Only active objects are counted, so inactive shots left in the scene do not count.
			return Object.FindObjectsOfType<Projectile>().Count(p => p.name.StartsWith("inkShot") && p.gameObject.activeInHierarchy);
		}
	}
}
