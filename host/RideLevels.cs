// The ride, combat and boss levels the host provides, built in code as a designer would lay them out: a long floor, the hero, and one of each pickup, ride, enemy and level object where the hero meets it.
using System;
using UnityEngine;
using ValroVio;

namespace Host
{
	public static class RideLevels
	{
		public static void Register()
		{
			Engine.RegisterScene("pickups1", () => Build(Pickups));
			Engine.RegisterScene("rides1", () => Build(Rides));
		}

		/// <summary>A level: the start at x 0, a floor to x 300, the boundary below, the finish at 290 and what place lays out.</summary>
		static void Build(Action<GameObject, Player> place)
		{
			GameObject root = Scenes.Root("Level");
			GameObject start = Scenes.Child(root, "LevelStart");
			start.transform.position = new Vector3(0, 1, 0);
			start.AddComponent<Level>();
			RunnerLevels.Platform(root, "floor", -5, 300);
			RunnerLevels.Box(root, "boundary", new Vector3(150, -20, 0), new Vector3(400, 4, 20), true).AddComponent<LevelBoundary>();
			LevelContinued finish = RunnerLevels.Box(root, "finish", new Vector3(290, 1, 0), new Vector3(1, 6, 4), true).AddComponent<LevelContinued>();
			finish.isLevelEnd = true;
			finish.nextSceneName = "WinMenu";
			Player hero = RunnerLevels.Hero(root, start.transform.position);
			place(root, hero);
			Scenes.Fades(root);
			root.SetActive(true);
		}

		/// <summary>An ability the hero carries, off until its pickup.</summary>
		static T Ability<T>(Player hero, string name) where T : Component
		{
			GameObject go = Scenes.Child(hero.gameObject, name);
			go.SetActive(false);
			T ability = go.AddComponent<T>();
			typeof(T).GetField("cargo").SetValue(ability, hero);
			Scenes.Fill(ability);
			return ability;
		}

		static T Pickup<T>(GameObject root, string name, float x, string label) where T : AbilityPickup
		{
			T pickup = RunnerLevels.Box(root, name, new Vector3(x, 1, 0), Vector3.one, true).AddComponent<T>();
			pickup.localizeText = label;
			return pickup;
		}

		/// <summary>Jetpack at 5, glider at 40, pogo stick at 70, gravity boots at 140 under a ceiling, shooter at 200, a second glider at 220 ended by a DeactivatePickup at 235.</summary>
		static void Pickups(GameObject root, Player hero)
		{
			hero.jetpack = Ability<Jetpack>(hero, "jetpack");
			hero.jetpack.xSpeed = 6f;
			hero.jetpack.thrustForce = 1000f;
			hero.jetpack.fallForce = -1000f;
			hero.glider = Ability<Glider>(hero, "glider");
			hero.glider.xSpeed = 6f;
			hero.pogoStick = Ability<PogoStick>(hero, "pogoStick");
			hero.pogoStick.xSpeed = 6f;
			hero.pogoStick.minBounce = 8f;
			hero.pogoStick.maxBounce = 12f;
			hero.gravityBoots = Ability<GravityBoots>(hero, "gravityBoots");
			hero.gravityBoots.riseForce = 1000f;
			hero.gravityBoots.fallForce = 1000f;
			hero.shooter = Ability<ShooterShip>(hero, "shooter");
			Pickup<JetpackPickup>(root, "jetpackPickup", 5, "JetpackLabel").duration = 2f;
			Pickup<GliderPickup>(root, "gliderPickup", 40, "GliderLabel").duration = 2f;
			Pickup<PogoStickPickup>(root, "pogoStickPickup", 70, "PogoStickLabel").duration = 5f;
			Pickup<GravityBootsPickup>(root, "gravityBootsPickup", 140, "GravityBootsLabel").duration = 4f;
			RunnerLevels.Platform(root, "ceiling", 135, 185).transform.position += Vector3.up * 8;
			Pickup<ShooterPickup>(root, "shooterPickup", 200, "ShooterLabel").duration = 1f;
			Pickup<GliderPickup>(root, "gliderPickup2", 220, "GliderLabel").duration = 10f;
			RunnerLevels.Box(root, "deactivatePickup", new Vector3(235, 10, 0), new Vector3(1, 30, 4), true).AddComponent<DeactivatePickup>();
		}

		static CurvySpline Spline(GameObject root, string name, params Vector3[] points)
		{
			CurvySpline spline = Scenes.Child(root, name).AddComponent<CurvySpline>();
			spline.Interpolation = CurvyInterpolation.Linear;
			spline.Add(points);
			return spline;
		}

		/// <summary>Launcher pad at 8, bounce pad at 30, portal at 50 to 70, balloon at 90 to 130, rope at 150, zipline at 175 to 195, water at 210 to 230, cannon at 250 under a ledge.</summary>
		static void Rides(GameObject root, Player hero)
		{
			LauncherPad pad = RunnerLevels.Box(root, "launcherPad", new Vector3(8, 0.5f, 0), new Vector3(1, 1, 4), true).AddComponent<LauncherPad>();
			pad.force = new Vector3(6, 12, 0);
			pad.damageOnImpact = false;
			Bounce bounce = RunnerLevels.Box(root, "bouncePad", new Vector3(30, 0.5f, 0), new Vector3(1, 1, 4), true).AddComponent<Bounce>();
			bounce.minBounceSpeed = 12f;
			Portal portal = RunnerLevels.Box(root, "portal", new Vector3(50, 1, 0), new Vector3(1, 2, 4), true).AddComponent<Portal>();
			portal.exit = Scenes.Child(root, "portalExit").transform;
			portal.exit.position = new Vector3(70, 3, 0);

			Balloon balloon = RunnerLevels.Box(root, "balloon", new Vector3(90, 1, 0), new Vector3(1, 2, 4), true).AddComponent<Balloon>();
			balloon.spline = Spline(root, "balloonPath", new Vector3(90, 1, 0), new Vector3(110, 6, 0), new Vector3(130, 6, 0));
			balloon.startTraverseSpeed = 8f;
			balloon.endTraverseSpeed = 6f;
			balloon.destroyedPrefab = Scenes.Child(root, "balloonBurst");

			Rope rope = RunnerLevels.Box(root, "rope", new Vector3(150, 6, 0), new Vector3(1, 10, 4), true).AddComponent<Rope>();
			rope.maxSwings = 3;
			rope.swingSpeed = 60f;

			ClimbPath zipline = Scenes.Child(root, "zipline").AddComponent<ClimbPath>();
			zipline.spline = Spline(root, "ziplinePath", new Vector3(175, 1.5f, 0), new Vector3(195, 5, 0));
			zipline.traverseSpeed = 8f;
			zipline.creatures = new ZiplineCreature[0];
			RunnerLevels.Box(root, "ziplineTrigger", new Vector3(175, 1, 0), new Vector3(1, 2, 4), true).AddComponent<ClimbPathTrigger>().path = zipline;

			RunnerLevels.Box(root, "water", new Vector3(220, 2, 0), new Vector3(20, 4, 4), true).AddComponent<WaterVolume>();

			Cannon cannon = RunnerLevels.Box(root, "cannon", new Vector3(250, 1, 0), new Vector3(1, 2, 4), true).AddComponent<Cannon>();
			cannon.transform.rotation = Quaternion.Euler(0, 0, -45);
			cannon.force = 12f;
			cannon.damageOnImpact = false;
			RunnerLevels.Platform(root, "cannonLedge", 256, 270).transform.position += Vector3.up * 9;
		}
	}
}
