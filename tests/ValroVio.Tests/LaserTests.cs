/*
 * Plays the pickups1 level and checks that the sidekick's attacks hit their targets. Both tests
 * start through Play.StartLevel, wait a bounded number of frames for a sidekick state, and assert
 * its effect on a named enemy and where the hero is at that moment. Both end by requiring that no
 * log line starts with Exception or Error.
 */
using System;
using Host;
using UnityEngine;
using Xunit;

namespace ValroVio.Tests
{
	public class LaserTests
	{
		[Fact]
		public void TheSidekickZapsTheBatItTargetsWithLightning()
		{
			Player hero = Play.StartLevel("pickups1");
			GameObject bat = GameObject.Find("zapBat");
			// The trail gets up to 2000 frames to turn on; once it does, the bat must still be
			// active and must vanish within the next 10 frames.
			Play.Until(() => hero.sidekick.groundAttackTrail.enabled, 2000);
			Assert.True(bat.activeInHierarchy);
			Play.Until(() => !bat.activeInHierarchy, 10);
			Assert.NotNull(GameObject.Find("zapImpact(Clone)"));
			Assert.True(hero.transform.position.x < 120f);
			Assert.Empty(Play.Errors());
		}

		[Fact]
		public void TheSidekicksLaserFromTheWeaponPickupDamagesTheCrabAlongItsPath()
		{
			Player hero = Play.StartLevel("pickups1");
			GameEnt crab = GameObject.Find("laserCrab").GetComponent<GameEnt>();
			Play.Until(() => hero.sidekick.weapon is LaserWeapon && hero.sidekick.useAsSidearm, 3000);
			Play.Until(() => crab.Health < 3, 100);
			Assert.True(hero.transform.position.x < 273f);
			// No Projectile exists while the crab is losing health, so the damage comes without
			// any fired shot.
			Assert.Null(UnityEngine.Object.FindObjectOfType<Projectile>());
			Play.Until(() => !crab.gameObject.activeInHierarchy, 100);
			Play.Until(() => hero.transform.position.x > 263f, 200);
			Assert.Single(hero.sidekick.GetComponentsInChildren<LaserWeapon>(true));
			Assert.Empty(Play.Errors());
		}
	}
}
