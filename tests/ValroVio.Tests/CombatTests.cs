using System;
using Host;
using UnityEngine;
using Xunit;

namespace ValroVio.Tests
{
	public class CombatTests
	{
		static void Until(Func<bool> condition, int frames)
		{
			Assert.True(Boot.RunUntil(condition, frames), Device.Show());
		}

		static float X { get { return Player.Singleton.transform.position.x; } }

		static bool Gone(string name)
		{
			return GameObject.Find(name) == null;
		}

		[Fact]
		public void KillsPayStarsAndAFreeSpinHitsHurtTheHeroAndSpawnersBombsAndVanishingPlatformsDoTheirPart()
		{
			Player hero = Play.StartLevel("combat1");
			Until(() => X > 50f, 1000);
			Assert.Equal(5, GameManager.Singleton.NumCollections(Collection.Rarity.Common));
			Assert.Equal(1, GameManager.Singleton.Spins);
			Assert.True(Gone("bat4"));

			Until(() => hero.health == 4, 300);
			Device.Run("tap", System.IO.TextWriter.Null);
			Until(() => Gone("landingCrab"), 200);
			Until(() => X > 81f, 300);
			Assert.Equal(3, hero.health);
			Until(() => UnityEngine.Object.FindObjectOfType<Projectile>() != null, 300);
			Until(() => hero.health == 2, 300);
			Until(() => Gone("bombCrab"), 600);
			Until(() => X > 134f, 600);
			Until(() => Gone("vanishingPlatform"), 100);
			Until(() => hero.transform.position.y < -5f, 200);
			Assert.Empty(Play.Errors());
		}
	}
}
