/*
 * Plays hyperspace, boss and minigame levels end to end, mostly with fixed seeds, and checks what
 * they lead to. These outcomes are win and lose log lines, health, menus, and stars paid into the
 * soft-currency balance on top of NEW_INSTALL_STARS. Several tests also check that a run started
 * again after a loss or restart behaves as it did at first. The waits use Play.Until or
 * Boot.RunUntil, whose lambdas are called repeatedly while the game runs. A test can therefore
 * both watch state and steer in them, as the free-fall test does with tilts.
 */
using Object = UnityEngine.Object;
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
		public void HyperspaceShipIsHealedByLootKillsWarpShipsIntoTurboSteersPastTheAsteroidsAndWinsAtTheEndGateToTheWinMenu()
		{
			Play.LoadLevel(HyperspaceScenes.Hyperspace, 7);
			int bestStreak = 0;
			bool turbo = false, loot = false, chaserBehind = false, hurt = false, flashedAtHit = false, flashedAtHeal = false;
			int health = 3;
			SpacePigWarpEnemy pig = null;
			GameObject arrow = Object.FindObjectOfType<RadialWorldObjectIndicator>().indicator.gameObject;
			// Each flag only ever goes from false to true, so it records whether something
			// happened at any call before the ship passes distance 220.
			Assert.True(Boot.RunUntil(() =>
			{
				chaserBehind |= arrow.activeSelf;
				// If no GameInterface exists, ?. makes the left side null, and a null compared
				// with 0 is false, so flash is false.
				bool flash = Object.FindObjectOfType<GameInterface>()?.screenFlash.alpha > 0;
				// health still holds the value from the previous call here. For example, a drop
				// from 3 to 2 while the flash alpha is above 0 counts as a hit flash. Updating
				// health before these two lines would make both comparisons equal and never set
				// either flag.
				flashedAtHit |= HyperspaceShip.Singleton.health < health && flash;
				flashedAtHeal |= HyperspaceShip.Singleton.health > health && flash;
				health = HyperspaceShip.Singleton.health;
				hurt |= HyperspaceShip.Singleton.health < 3;
				pig = pig ?? Object.FindObjectOfType<SpacePigWarpEnemy>();
				bestStreak = Mathf.Max(bestStreak, GameManager.Singleton.KillStreak);
				// The ?. leaves the comparison false while the renderer has no material.
				turbo |= Object.FindObjectOfType<SplinePathMeshBuilder>().renderer.material?.name == "turbo";
				loot |= Object.FindObjectsOfType<HealthPickup>().Any(h => h.gameObject.activeInHierarchy);
				return HyperspaceShip.Singleton.Distance > 220f;
			}, 2000));
			// The pig must have travelled past distance 80 and then been switched off.
			Assert.True(pig.GetComponent<HyperspaceMovement>().Distance > 80f && !pig.gameObject.activeSelf);
			Device.Run("hold", TextWriter.Null);
			Assert.True(Boot.RunUntil(() => Engine.Log.Any(l => l.Contains("action=hyperspace-win")), 500));
			Assert.Equal(3, HyperspaceShip.Singleton.health);
			// flashedAtHeal must stay false: a heal may not flash the screen, while a hit must.
			Assert.True(bestStreak > 0 && turbo && loot && chaserBehind && hurt && flashedAtHit && !flashedAtHeal);
			// The star count is read before the win menu, so the payout must add exactly this many
			// to the new-install balance.
			int stars = GameManager.Singleton.NumCollections(Collection.Rarity.Common);
			Play.Until(() => Play.Screen<WinMenu>() != null, 500);
			Engine.Step(2);
			Play.Until(() => Device.FindButton("menuButton") != null, 1000);
			Assert.True(stars > 0);
			Assert.Equal(GameManager.NEW_INSTALL_STARS + stars, Play.Balance(StorePackages.SOFT_CURRENCY_ITEM_ID));
			Play.Click("menuButton");
			Play.Until(() => Play.Screen<LevelSelectMenu>() != null);
			Assert.Empty(Play.Errors());
		}

		[Fact]
		public void HyperspaceBossRetreatsBehindItsWarpShipsReturnsAtACheckpointAndItsDeathWinsTheLevel()
		{
			Play.LoadLevel(HyperspaceScenes.HyperspaceBoss);
			Play.Until(() => WarpShip.ShipsRemaining > 0, 1500);
			HyperspaceBoss boss = Object.FindObjectOfType<HyperspaceBoss>();
			Assert.Equal(20, boss.health);
			// While its warp ships are out, the boss is at its full 20 health with its collider
			// switched off.
			Assert.False(boss.GetComponent<Collider>().enabled);
			Play.Until(() => Engine.Log.Any(l => l.Contains("action=hyperspace-checkpoint")), 1500);
			Assert.Equal(0, WarpShip.ShipsRemaining);
			Play.Until(() => ScreenManager.CurrentScreen == "WinBossMenu", 1500);
			Assert.Empty(Play.Errors());
		}

		[Fact]
		public void FlyingStraightIntoTheAsteroidsKillsTheShipAndLosesTheLevel()
		{
			Play.LoadLevel(HyperspaceScenes.Hyperspace, 7);
			// With no input, the ship must first drop to health 2, then log a loss, then start
			// again at health 3.
			Assert.True(Boot.RunUntil(() => HyperspaceShip.Singleton.health == 2, 1500));
			Assert.True(Boot.RunUntil(() => Engine.Log.Any(l => l.Contains("action=hyperspace-lose")), 1500));
			Assert.True(Boot.RunUntil(() => GameManager.Singleton.State == GameManager.GameState.Started && HyperspaceShip.Singleton.health == 3, 500));
		}

		[Fact]
		public void FreeFallerTiltsAlongTheStarsPastTheObstaclesAndReturnsAtTheEnd()
		{
			Play.LoadLevel(HyperspaceScenes.MinigameLevel, 29);
			Play.Until(() => Application.loadedLevelName == "FreeFall" && !FreeFaller.Singleton.gameObject.activeSelf);
			Play.Until(() => FreeFaller.Singleton.gameObject.activeSelf);
			int stars = 0;
			Assert.True(Boot.RunUntil(() =>
			{
				// This check comes before stars is read, so stars keeps the count from the last
				// call while the faller was still active.
				if (!FreeFaller.Singleton.gameObject.activeSelf)
				{
					return true;
				}
				stars = GameManager.Singleton.NumCollections(Collection.Rarity.Common);
				Vector3 at = FreeFaller.Singleton.transform.position;
				// Takes the highest star below the faller, which is the nearest one under it.
				// Stars above are ignored, and null means none remain.
				Collection next = Object.FindObjectsOfType<Collection>().Where(c => c.transform.position.y < at.y).OrderByDescending(c => c.transform.position.y).FirstOrDefault();
				// The gap is clamped to [-1, 1] and sent negated: a star 0.4 to the right gives
				// "tilt -0.4", and one 3 to the left gives "tilt 1". InvariantCulture keeps the
				// decimal point a dot on any machine.
				float dx = next == null ? 0f : Mathf.Clamp(next.transform.position.x - at.x, -1f, 1f);
				Device.Run("tilt " + (-dx).ToString(System.Globalization.CultureInfo.InvariantCulture), TextWriter.Null);
				return false;
			}, 1500));
			Assert.Equal(1, FreeFaller.Singleton.health);
			Assert.True(stars > 3 + 5);
			Assert.True(Boot.RunUntil(() => Application.loadedLevelName == HyperspaceScenes.MinigameLevel, 500));
		}

		[Fact]
		public void SpaceJumperBouncesUpThroughThePlatformsToTheTop()
		{
			Play.LoadLevel(HyperspaceScenes.MinigameLevel, 2);
			Play.Until(() => Application.loadedLevelName == "SpaceJump" && !SpaceJumper.Singleton.gameObject.activeSelf);
			Play.Until(() => SpaceJumper.Singleton.gameObject.activeSelf);
			// A small tilt held for ten steps must give a sideways speed of 1.2, to two decimals.
			// The tilt is then reset to 0 for the climb.
			Device.Run("tilt 0.1", TextWriter.Null);
			Engine.Step(10);
			Assert.Equal(1.2f, SpaceJumper.Singleton.rigidbody.velocity.x, 2);
			Device.Run("tilt 0", TextWriter.Null);
			Assert.True(Boot.RunUntil(() => !SpaceJumper.Singleton.gameObject.activeSelf, 1000));
			Assert.True(SpaceJumper.Singleton.transform.position.y > 50f);
			Assert.True(Boot.RunUntil(() => Application.loadedLevelName == HyperspaceScenes.MinigameLevel, 500));
		}

		[Theory]
		[InlineData(7, "FreeFall")]
		[InlineData(2, "SpaceJump")]
		[InlineData(3, "CannonFire")]
		public void RunnerEntersTheLaunchPlaysTheSeedsMinigameAndReturnsAtTheCheckpointWithItsStarsPaidAtTheWin(int seed, string minigame)
		{
			Play.LoadLevel(HyperspaceScenes.MinigameLevel, seed);
			Play.Until(() => Application.loadedLevelName == minigame);
			// The runner must arrive at the minigame with exactly three common stars.
			Assert.Equal(3, GameManager.Singleton.NumCollections(Collection.Rarity.Common));
			int stars = 0;
			Play.Until(() =>
			{
				// While the minigame is loaded, stars follows the live count. Once back in the
				// level it keeps its last value, so the next checks show the count carried over
				// unchanged.
				stars = Application.loadedLevelName == minigame ? GameManager.Singleton.NumCollections(Collection.Rarity.Common) : stars;
				return Application.loadedLevelName == HyperspaceScenes.MinigameLevel && Player.Singleton != null && Player.Singleton.transform.position.x > 25f;
			});
			// The runner must come back at x 30 exactly, a fixed point, not wherever it left.
			Assert.Equal(30f, Player.Singleton.transform.position.x);
			Assert.Equal(stars, GameManager.Singleton.NumCollections(Collection.Rarity.Common));
			Play.RunTo(38.5f);
			Play.Do("tap");
			Play.Until(() => Play.Screen<WinMenu>() != null);
			Assert.Equal(GameManager.NEW_INSTALL_STARS + stars, Play.Balance(StorePackages.SOFT_CURRENCY_ITEM_ID));
			Assert.Empty(Play.Errors());
		}

		[Fact]
		public void ALossInAMinigameLaunchedFromALevelOffersTheReviveAtItsCheckpoint()
		{
			Play.LoadLevel(HyperspaceScenes.MinigameLevel, 1);
			Play.Until(() => Application.loadedLevelName == "FreeFall");
			Play.Until(() => Play.Screen<ReviveMenu>() != null, 1500);
		}

		[Fact]
		public void CannonFireShotsThatMeetTheCannonsReachTheEndAndAShotThatMissesLeavesTheLevelAndLoses()
		{
			Play.LoadLevel("CannonFire", 4);
			Play.Until(() => Object.FindObjectsOfType<Collection>().Length > 0);
			// At least one star must sit more than 1 away from y 0, so the seed-4 stars are not
			// all on one line.
			Assert.Contains(Object.FindObjectsOfType<Collection>(), c => Mathf.Abs(c.transform.position.y) > 1f);
			Play.Until(() => CannonFirePlayer.Singleton != null && !CannonFirePlayer.Singleton.gameObject.activeSelf, 1000);
			Assert.True(CannonFirePlayer.Singleton.transform.position.x > 55f);
			Assert.Equal(5, GameManager.Singleton.NumCollections(Collection.Rarity.Common));
			Play.LoadLevel("CannonFire", 11);
			Play.Until(() => Object.FindObjectsOfType<Cannon>().Length > 0);
			Cannon[] cannons = Object.FindObjectsOfType<Cannon>();
			// Each cannon's height is recorded before 25 steps, and at least one must then have
			// moved by more than 0.5.
			float[] heights = cannons.Select(c => c.transform.position.y).ToArray();
			Engine.Step(25);
			Assert.Contains(Enumerable.Range(0, cannons.Length), i => Mathf.Abs(cannons[i].transform.position.y - heights[i]) > 0.5f);
			Play.Until(() => Engine.Log.Any(l => l.Contains("action=run-lose")), 1000);
			Vector3 at = CannonFirePlayer.Singleton.transform.position;
			// The lost shot must end far out: beyond 20 in y, or more than 50 in x from 30. For
			// example, x 85 passes and x 75 does not, unless y is out of range.
			Assert.True(Mathf.Abs(at.y) > 20f || Mathf.Abs(at.x - 30f) > 50f);
		}

		[Fact]
		public void SpacePigFiresAtTheGroundUnderTheHeroAgainAfterARestart()
		{
			Play.LoadLevel(HyperspaceScenes.SpacePigLevel);
			Play.Until(() => PigShots() > 0, 300);
			Play.Until(() => !Player.Singleton.gameObject.activeSelf);
			// No shots may remain between the death and the restart, so the final wait is met only
			// by a shot fired after the restart.
			Play.Until(() => PigShots() == 0);
			Play.Until(() => GameManager.Singleton.State == GameManager.GameState.Started && Player.Singleton.gameObject.activeSelf);
			Play.Until(() => PigShots() > 0, 300);
		}

		static int PigShots()
		{
			// Matches every Transform by the clone name and skips inactive ones.
			return Object.FindObjectsOfType<Transform>().Count(t => t.name == "pigShot(Clone)" && t.gameObject.activeInHierarchy);
		}
	}
}
