using System;
using Host;
using UnityEngine;
using Xunit;

namespace ValroVio.Tests
{
	public class LaserTests
	{
		[Fact]
		public void TheSidekicksLaserFromTheWeaponPickupDamagesTheCrabAlongItsPath()
		{
			Player hero = Play.StartLevel("pickups1");
			GameEnt crab = GameObject.Find("laserCrab").GetComponent<GameEnt>();
			Play.Until(() => hero.sidekick.weapon is LaserWeapon && hero.sidekick.useAsSidearm, 3000);
			Play.Until(() => crab.Health < 3, 100);
			Assert.True(hero.transform.position.x < 273f);
			Assert.Null(UnityEngine.Object.FindObjectOfType<Projectile>());
			Play.Until(() => !crab.gameObject.activeInHierarchy, 100);
			Assert.Empty(Play.Errors());
		}
	}
}
