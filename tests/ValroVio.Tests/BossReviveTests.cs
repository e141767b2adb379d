/*
 * Plays the hyperspace boss level to a death and a revive. The ship is steered to offset -90 until
 * its health is 3 or less, then steered back to offset 0. It must reach the checkpoint log line
 * with zero health and get the revive menu. Buying the revive must restart it with health, at
 * distance 0, with the boss's health from 11 to 20, no lose log line and no errors.
 */
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace ValroVio.Tests
{
	public class BossReviveTests
	{
		[Fact]
		public void ShipTakingTheInkReachesTheCheckpointIsKilledByTheBossesFireballsAndRevivesThere()
		{
			Play.LoadLevel(HyperspaceScenes.HyperspaceBoss);
			Play.Until(() => GameManager.Singleton.State == GameManager.GameState.Started && HyperspaceShip.Singleton.gameObject.activeInHierarchy, 500);
			HyperspaceShip ship = HyperspaceShip.Singleton;
			Play.Do("hold");
			Play.Until(() => ship.movement.Offset <= -90f, 500);
			Play.Do("release");
			Play.Until(() => ship.health <= 3, 5000);
			// The mouse is put at the screen's right edge before the next hold, and the wait below
			// expects that hold to bring the offset back up to 0.
			Input.mousePosition = new Vector3(Screen.width, 0f, 0f);
			Play.Do("hold");
			Play.Until(() => ship.movement.Offset >= 0f, 500);
			Play.Do("release");
			Play.Until(() => Engine.Log.Any(l => l.Contains("action=hyperspace-checkpoint")), 1500);
			Play.Until(() => Play.Screen<ReviveMenu>() != null, 2000);
			Assert.Equal(0, ship.health);
			Engine.Step(2);
			Play.Click("buyButton");
			Play.Until(() => GameManager.Singleton.State == GameManager.GameState.Started && ship.gameObject.activeSelf, 500);
			Assert.True(ship.health > 0);
			Assert.Equal(0f, ship.movement.Distance);
			Assert.InRange(Object.FindObjectOfType<HyperspaceBoss>().health, 11, 20);
			Assert.DoesNotContain(Engine.Log, l => l.Contains("action=hyperspace-lose"));
			Assert.Empty(Play.Errors());
		}
	}
}
