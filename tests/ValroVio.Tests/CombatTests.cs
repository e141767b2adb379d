/*
 * Runs the hero through combat1 and checks its hazards in the order they are met. A shell
 * projectile and a bat burst appear early, and after a restart the burst still exists. Kills pay
 * five common stars and one spin. A sand splash appears at the claw. Hits bring health from 4 down
 * to 2, the crabs go, and a vanishing platform drops the hero below y -5.
 */
using System;
using Host;
using UnityEngine;
using Xunit;

namespace ValroVio.Tests
{
	public class CombatTests
	{
		/// <summary>
		/// The hero's x, used as the measure of progress through the level.
		/// </summary>
		static float X { get { return Player.Singleton.transform.position.x; } }

		static bool Gone(string name)
		{
			return GameObject.Find(name) == null;
		}

		[Fact]
		public void KillsPayStarsAndAFreeSpinHitsHurtTheHeroAndSpawnersBombsAndVanishingPlatformsDoTheirPart()
		{
			Player hero = Play.StartLevel("combat1");
			Play.Until(() => X > 15f, 300);
			Assert.Single(UnityEngine.Object.FindObjectsOfType<Projectile>(), p => p.name == "shell(Clone)");
			GameObject burst = GameObject.Find("batBurst(Clone)");
			Assert.NotNull(burst);
			Play.Restart();
			Play.Until(() => GameManager.Singleton.State == GameManager.GameState.Started && X < 2f, 300);
			// The != here is UnityEngine.Object's operator, so this holds only if the burst found
			// before the restart was not destroyed by it.
			Assert.True(burst != null);
			Play.Until(() => X > 50f, 1000);
			Assert.Equal(5, GameManager.Singleton.NumCollections(Collection.Rarity.Common));
			Assert.Equal(1, GameManager.Singleton.Spins);
			Assert.True(Gone("bat4"));
			Play.Until(() => !Gone("sandSplash(Clone)"), 100);
			// The splash must sit exactly at the claw's position, not merely near it.
			Assert.Equal(GameObject.Find("claw").transform.position, GameObject.Find("sandSplash(Clone)").transform.position);

			Play.Until(() => hero.health == 4, 300);
			Device.Run("tap", System.IO.TextWriter.Null);
			Play.Until(() => Gone("landingCrab"), 200);
			Play.Until(() => X > 81f, 300);
			Assert.Equal(3, hero.health);
			Play.Until(() => UnityEngine.Object.FindObjectOfType<Projectile>() != null, 300);
			Play.Until(() => hero.health == 2, 300);
			Play.Until(() => Gone("bombCrab"), 600);
			Play.Until(() => X > 134f, 600);
			Play.Until(() => Gone("vanishingPlatform"), 100);
			Play.Until(() => hero.transform.position.y < -5f, 200);
			Assert.Empty(Play.Errors());
		}
	}
}
