// The hyperspace levels and the minigames, as a designer would have placed them: a hyperspace level, a hyperspace boss level, the daily challenge's hyperspace run, a runner level with a minigame launch, and the FreeFall, SpaceJump and CannonFire scenes.
using System;
using UnityEngine;
using ValroVio;

namespace Host
{
	/// <summary>
	/// Register builds the prefabs once and registers a builder for each scene; every builder reads
	/// the static prefabs, so Register must run before any of these scenes loads.
	/// </summary>
	public static class HyperspaceScenes
	{
		public const string Hyperspace = "Hyperspace";
		public const string HyperspaceBoss = "HyperspaceBoss";
		public const string MinigameLevel = "MinigameLevel";
		public const string SpacePigLevel = "SpacePigLevel";
		public const string DailyChallengeHyperspace = "DailyChallengeHyperspace";

		/// <summary>
		/// These prefabs are made in Register and shared by all the builders, which hand them to
		/// generators, weapons and formations, so a change to one reaches every scene that uses it.
		/// </summary>
		static GameObject pigShotPrefab, starPrefab, obstaclePrefab, platformPrefab, cannonPrefab, minigameEndPrefab;
		static GameObject octopusPrefab, snakePrefab;
		static GameObject enemyPrefab, asteroidPrefab, lootPrefab, endGatePrefab, tutorialPrefab, zoneStartPrefab, shipProjectile, enemyProjectile;

		public static void Register()
		{
			// BuildingAssets is on only while the prefabs are made; the finally turns it off even
			// when a build throws, and before any scene is registered.
			Engine.BuildingAssets = true;
			try
			{
				// Ship shots get a positive speed and enemy shots a negative one, so the two
				// travel in opposite directions.
				shipProjectile = ProjectilePrefab("shipShot", 60f);
				enemyProjectile = ProjectilePrefab("enemyShot", -20f);

				// Loot is made before the warp ship because the ship's lootDrops points to it.
				lootPrefab = Ent("healthLoot", typeof(SphereCollider), typeof(HyperspaceMovement), typeof(HealthPickup));
				lootPrefab.GetComponent<SphereCollider>().isTrigger = true;
				lootPrefab.GetComponent<HyperspaceMovement>().startDepth = 5f;
				lootPrefab.GetComponent<SphereCollider>().radius = 1f;

				enemyPrefab = Ent("warpShip", typeof(SphereCollider), typeof(MeshRenderer), typeof(Rigidbody), typeof(HyperspaceMovement), typeof(WarpShip));
				enemyPrefab.GetComponent<Rigidbody>().isKinematic = true;
				HyperspaceMovement enemyMovement = enemyPrefab.GetComponent<HyperspaceMovement>();
				enemyMovement.startDepth = 5f;
				// A placed warp ship has speed 0; the chaser copy in BuildHyperspace sets its own
				// speed.
				enemyMovement.speed = 0f;
				WarpShip warpShip = enemyPrefab.GetComponent<WarpShip>();
				warpShip.health = 10;
				warpShip.triggerMultiplier = true;
				warpShip.lootDrops = new Transform[] { lootPrefab.transform };
				// DropRates pairs with lootDrops by index, so the one loot prefab has rate 1.
				warpShip.dropRates = new float[] { 1f };
				// Warp ships fire enemy shots with a fireDelay of 1.5.
				warpShip.weapon = WeaponChild(enemyPrefab, enemyProjectile, 1.5f);

				GameObject inkProjectile = ProjectilePrefab("inkShot", -40f);
				// Ink shots last 4 instead of the 2 that ProjectilePrefab sets.
				inkProjectile.GetComponent<Projectile>().lifetime = 4f;
				octopusPrefab = Octopus(inkProjectile);
				snakePrefab = Snake();

				asteroidPrefab = Ent("asteroid", typeof(SphereCollider), typeof(HyperspaceMovement), typeof(Obstacle));
				asteroidPrefab.GetComponent<SphereCollider>().isTrigger = true;
				asteroidPrefab.GetComponent<SphereCollider>().radius = 1f;
				asteroidPrefab.GetComponent<HyperspaceMovement>().startDepth = 5f;
				asteroidPrefab.GetComponent<Obstacle>().health = 100;

				endGatePrefab = Ent("endGate", typeof(BoxCollider), typeof(HyperspaceMovement), typeof(LevelContinued));
				endGatePrefab.GetComponent<BoxCollider>().isTrigger = true;
				endGatePrefab.GetComponent<BoxCollider>().size = new Vector3(30f, 30f, 2f);
				// Reaching the end gate ends the level and names WinMenu as the next scene.
				endGatePrefab.GetComponent<LevelContinued>().isLevelEnd = true;
				endGatePrefab.GetComponent<LevelContinued>().nextSceneName = "WinMenu";

				tutorialPrefab = Ent("tutorialGate", typeof(BoxCollider), typeof(HyperspaceMovement), typeof(HyperspaceTutorial));
				tutorialPrefab.GetComponent<BoxCollider>().isTrigger = true;
				tutorialPrefab.GetComponent<BoxCollider>().size = new Vector3(30f, 30f, 2f);

				// ZoneStart is the only prefab here without a collider; generators take its
				// ZoneStart component.
				zoneStartPrefab = new GameObject("zoneStart", typeof(ZoneStart));

				// This empty object serves as both the space pig's fire effect and its fire
				// impact.
				pigShotPrefab = new GameObject("pigShot");

				starPrefab = Ent("star", typeof(SphereCollider), typeof(Collection));
				starPrefab.GetComponent<SphereCollider>().isTrigger = true;
				starPrefab.GetComponent<SphereCollider>().radius = 1f;
				obstaclePrefab = Ent("rock", typeof(SphereCollider), typeof(Obstacle));
				obstaclePrefab.GetComponent<SphereCollider>().isTrigger = true;
				platformPrefab = Ent("platform", typeof(BoxCollider), typeof(Bounce));
				platformPrefab.GetComponent<BoxCollider>().isTrigger = true;
				platformPrefab.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
				cannonPrefab = Ent("cannon", typeof(BoxCollider), typeof(Cannon));
				cannonPrefab.GetComponent<BoxCollider>().isTrigger = true;
				cannonPrefab.GetComponent<BoxCollider>().size = new Vector3(4f, 4f, 4f);
				// Cannons fire by themselves with force 60 and deal no damage on impact.
				cannonPrefab.GetComponent<Cannon>().autoFire = true;
				cannonPrefab.GetComponent<Cannon>().force = 60f;
				cannonPrefab.GetComponent<Cannon>().damageOnImpact = false;
				minigameEndPrefab = Ent("minigameEnd", typeof(BoxCollider), typeof(MinigameEnd));
				minigameEndPrefab.GetComponent<BoxCollider>().isTrigger = true;
				// The minigame end has a 60 by 60 by 8 trigger box and is shared by all three
				// minigames.
				minigameEndPrefab.GetComponent<BoxCollider>().size = new Vector3(60f, 60f, 8f);
			}
			finally
			{
				Engine.BuildingAssets = false;
			}
			// Scenes are registered only after the prefabs exist; the two hyperspace names share
			// one builder and differ only by the boss flag.
			Engine.RegisterScene(Hyperspace, () => BuildHyperspace(false));
			Engine.RegisterScene(HyperspaceBoss, () => BuildHyperspace(true));
			Engine.RegisterScene(MinigameLevel, BuildMinigameLevel);
			Engine.RegisterScene(SpacePigLevel, BuildSpacePigLevel);
			Engine.RegisterScene(DailyChallengeHyperspace, BuildDailyChallenge);
			Engine.RegisterScene("FreeFall", BuildFreeFall);
			Engine.RegisterScene("SpaceJump", BuildSpaceJump);
			Engine.RegisterScene("CannonFire", BuildCannonFire);
		}

		static GameObject Ent(string name, params Type[] components)
		{
			// This is shorthand for a GameObject with the given components.
			return new GameObject(name, components);
		}

		static GameObject ProjectilePrefab(string name, float speed)
		{
			// Every projectile is a kinematic trigger sphere of radius 1 without gravity, so it
			// moves only through its HyperspaceMovement with no sideways range.
			GameObject shot = Ent(name, typeof(SphereCollider), typeof(Rigidbody), typeof(HyperspaceMovement), typeof(Projectile));
			shot.GetComponent<SphereCollider>().isTrigger = true;
			shot.GetComponent<SphereCollider>().radius = 1f;
			shot.GetComponent<Rigidbody>().isKinematic = true;
			shot.GetComponent<Rigidbody>().useGravity = false;
			HyperspaceMovement movement = shot.GetComponent<HyperspaceMovement>();
			movement.speed = speed;
			movement.moveRange = 0f;
			// Lifetime 2 and nextDamageDelay 5 are defaults that a caller may override, as the ink
			// shot does.
			shot.GetComponent<Projectile>().lifetime = 2f;
			shot.GetComponent<Projectile>().nextDamageDelay = 5f;
			return shot;
		}

		static Weapon WeaponChild(GameObject owner, GameObject projectile, float fireDelay)
		{
			// The weapon sits on a child named weapon, and its owner is the parent's collider;
			// every caller here passes an object with one. The weapon starts at full shot energy.
			Weapon weapon = Scenes.Child(owner, "weapon").AddComponent<Weapon>();
			weapon.projectilePrefab = projectile;
			weapon.fireDelay = fireDelay;
			weapon.shotEnergy = weapon.shotEnergyMax;
			weapon.owner = owner.GetComponent<Collider>();
			weapon.cachedTransform = weapon.transform;
			return weapon;
		}

		/// <summary>An octopus whose four limbs circle it, each with a weapon on its tip.</summary>
		static GameObject Octopus(GameObject ink)
		{
			GameObject body = Ent("octopus", typeof(SphereCollider), typeof(Rigidbody), typeof(HyperspaceMovement));
			body.GetComponent<Rigidbody>().isKinematic = true;
			body.GetComponent<HyperspaceMovement>().startDepth = 5f;
			Octopus octopus = body.AddComponent<Octopus>();
			octopus.health = 20;
			octopus.shootRange = 80f;
			octopus.limbs = new OctopusArm[4];
			// There are four arms, each a child limb with its own collider, movement at depth 5, a
			// 10-point line and an ink weapon firing every 0.5. Each arm points back to the
			// octopus and is stored at its index in limbs.
			for (int i = 0; i < octopus.limbs.Length; i++)
			{
				GameObject limb = Scenes.Child(body, "limb" + i, typeof(SphereCollider), typeof(LineRenderer), typeof(HyperspaceMovement));
				limb.GetComponent<HyperspaceMovement>().startDepth = 5f;
				limb.GetComponent<LineRenderer>().SetVertexCount(10);
				OctopusArm arm = limb.AddComponent<OctopusArm>();
				arm.health = 5;
				arm.octopus = octopus;
				arm.weapon = WeaponChild(limb, ink, 0.5f);
				octopus.limbs[i] = arm;
			}
			return body;
		}

		/// <summary>A snake: a warp ship whose three body segments sway behind its head, drawn by its line.</summary>
		static GameObject Snake()
		{
			GameObject head = Ent("snake", typeof(SphereCollider), typeof(Rigidbody), typeof(LineRenderer), typeof(HyperspaceMovement));
			head.GetComponent<Rigidbody>().isKinematic = true;
			head.GetComponent<LineRenderer>().SetVertexCount(3);
			head.GetComponent<HyperspaceMovement>().startDepth = 5f;
			Snake snake = head.AddComponent<Snake>();
			snake.health = 10;
			// There are three segments, each a child whose HyperspaceMovement is stored as an
			// EntMovement; the head's line has three vertices, one for each segment.
			snake.segments = new EntMovement[3];
			for (int i = 0; i < snake.segments.Length; i++)
			{
				snake.segments[i] = Scenes.Child(head, "segment" + i).AddComponent<HyperspaceMovement>();
			}
			return head;
		}

		/// <summary>
		/// Each entity gets probability 1/count, and every caller here passes one prefab, so its p
		/// is 1; offsets are never randomized.
		/// </summary>
		static HyperspaceGenerator.Zone Zone(float length, float spacing, params GameObject[] ents)
		{
			HyperspaceGenerator.Zone zone = new HyperspaceGenerator.Zone();
			zone.totalDistance = length;
			zone.spacing = spacing;
			zone.ents = new HyperspaceGenerator.Zone.ZoneEnt[ents.Length];
			for (int i = 0; i < ents.Length; i++)
			{
				zone.ents[i] = new HyperspaceGenerator.Zone.ZoneEnt();
				zone.ents[i].prefab = ents[i].transform;
				zone.ents[i].p = 1f / ents.Length;
				zone.ents[i].randomizeOffset = false;
			}
			return zone;
		}

		/// <summary>The level root with its spline: one control point to grow from, a path mesh, the turbo effect.</summary>
		static GameObject LevelRoot(string name, out HyperspaceGenerator generator)
		{
			// Level goes on the root; the spline child starts with the single control point CP0,
			// and the generator sits on the spline beside the mesh builder and renderer.
			GameObject root = Scenes.Root(name);
			root.AddComponent<Level>();
			GameObject spline = Scenes.Child(root, "spline", typeof(CurvySpline), typeof(MeshRenderer), typeof(SplinePathMeshBuilder));
			Scenes.Child(spline, "CP0", typeof(CurvySplineSegment));
			generator = spline.AddComponent<HyperspaceGenerator>();
			HyperspaceTurbo turbo = Scenes.Child(root, "turbo").AddComponent<HyperspaceTurbo>();
			// The turbo effect gets its own material named turbo.
			turbo.targetMaterial = new Material("turbo");
			turbo.targetMaterial.name = "turbo";
			return root;
		}

		static HyperspaceShip Ship(GameObject root)
		{
			// The ship is a kinematic sphere without gravity, moving at speed 15 at depth 5,
			// facing forward, with no sideways range.
			GameObject ship = Scenes.Child(root, "ship", typeof(SphereCollider), typeof(Rigidbody), typeof(HyperspaceMovement));
			ship.GetComponent<Rigidbody>().isKinematic = true;
			ship.GetComponent<Rigidbody>().useGravity = false;
			HyperspaceMovement movement = ship.GetComponent<HyperspaceMovement>();
			movement.speed = 15f;
			movement.moveRange = 0f;
			movement.startDepth = 5f;
			movement.faceForward = true;
			HyperspaceShip hyperspaceShip = ship.AddComponent<HyperspaceShip>();
			// The ship has three health, takes no damage on impact, steers with tilt sensitivity
			// 40 and has a weapon firing every 0.25.
			hyperspaceShip.health = 3;
			hyperspaceShip.damageOnImpact = false;
			hyperspaceShip.tiltSensitivity = 40f;
			hyperspaceShip.weapon = WeaponChild(ship, shipProjectile, 0.25f);
			// The target line hangs from the root rather than from the ship, and covers a distance
			// of 20.
			hyperspaceShip.targetLine = Scenes.Child(root, "targetLine", typeof(LineRenderer)).AddComponent<SplineLineRenderer>();
			hyperspaceShip.targetLine.totalDistance = 20f;
			return hyperspaceShip;
		}

		static void BuildHyperspace(bool boss)
		{
			HyperspaceGenerator generator;
			// The root takes the scene's own name, chosen by the boss flag.
			GameObject root = LevelRoot(boss ? HyperspaceBoss : Hyperspace, out generator);
			generator.splineLength = 300f;
			Scenes.Fades(root);
			if (boss)
			{
				// The boss level has no zones; its spline is pregenerated and kept growing by
				// HyperspaceInfiniteGenerator.
				generator.zones = new HyperspaceGenerator.Zone[0];
				generator.isPregeneratedSpline = true;
				generator.gameObject.AddComponent<HyperspaceInfiniteGenerator>();
				BossFight(root);
				HyperspaceShip ship = Ship(root);
				// Against the boss the ship has 10 health and speed 0, at depth 7.5 like the boss.
				ship.health = 10;
				ship.GetComponent<HyperspaceMovement>().speed = 0f;
				ship.GetComponent<HyperspaceMovement>().startDepth = 7.5f;
				// Each builder activates the root last, after every child and setting is in place.
				root.SetActive(true);
				return;
			}
			generator.endGate = endGatePrefab.transform;
			generator.zoneStartPrefab = zoneStartPrefab.GetComponent<ZoneStart>();
			// The five zones come in order: tutorial, asteroids, loot, warp ships, asteroids;
			// their lengths add up to 280, within the spline length of 300.
			generator.zones = new[] { Zone(40f, 20f, tutorialPrefab), Zone(20f, 10f, asteroidPrefab), Zone(60f, 20f, lootPrefab), Zone(120f, 40f, enemyPrefab), Zone(40f, 10f, asteroidPrefab) };
			Ship(root);
			// The chaser is a copy of the warp ship prefab, so the changes below touch only the
			// copy.
			GameObject chaser = (GameObject)UnityEngine.Object.Instantiate(enemyPrefab);
			chaser.transform.parent = root.transform;
			HyperspaceMovement chase = chaser.GetComponent<HyperspaceMovement>();
			// The chaser comes from behind, starting 150 away at speed 20 against the ship's 15,
			// with a moveRange of 5 and no weapon.
			chase.comeFromBehind = true;
			chase.startDistance = 150f;
			chase.moveRange = 5f;
			chase.speed = 20f;
			chaser.GetComponent<WarpShip>().weapon = null;
			// The indicator tracks the chaser's movement, and its behindArrow child serves as the
			// indicator.
			RadialWorldObjectIndicator indicator = Scenes.Child(root, "chaserIndicator").AddComponent<RadialWorldObjectIndicator>();
			indicator.worldTarget = chase;
			indicator.indicator = Scenes.Child(indicator.gameObject, "behindArrow").transform;
			// The space pig starts 60 ahead at depth 8.
			GameObject pig = Scenes.Child(root, "spacePig", typeof(HyperspaceMovement));
			pig.GetComponent<HyperspaceMovement>().startDistance = 60f;
			pig.GetComponent<HyperspaceMovement>().startDepth = 8f;
			SpacePigWarpEnemy pigEnemy = pig.AddComponent<SpacePigWarpEnemy>();
			pigEnemy.retreatDistance = 30f;
			pigEnemy.retreatSpeed = 30f;
			pigEnemy.disableDistance = 60f;
			root.SetActive(true);
		}

		/// <summary>The daily challenge's run, which has no end: the spline grows ahead of the ship while it meets asteroids, health loot, warp ships that fire at it and a last asteroid field.</summary>
		static void BuildDailyChallenge()
		{
			HyperspaceGenerator generator;
			GameObject root = LevelRoot(DailyChallengeHyperspace, out generator);
			generator.splineLength = 300f;
			generator.zoneStartPrefab = zoneStartPrefab.GetComponent<ZoneStart>();
			// The four zones add up to 260 and no endGate is set; the infinite generator keeps the
			// spline growing.
			generator.zones = new[] { Zone(20f, 10f, asteroidPrefab), Zone(60f, 20f, lootPrefab), Zone(120f, 40f, enemyPrefab), Zone(60f, 10f, asteroidPrefab) };
			generator.gameObject.AddComponent<HyperspaceInfiniteGenerator>();
			Ship(root);
			root.SetActive(true);
		}

		/// <summary>The boss ahead of the ship, a weapon on each side, one stage of a warp ship, an octopus and a snake it retreats behind, and the level end its death opens.</summary>
		static void BossFight(GameObject root)
		{
			// The boss stands still at depth 7.5 with a collider of radius 2.
			GameObject bossObject = Scenes.Child(root, "boss", typeof(SphereCollider), typeof(MeshRenderer), typeof(HyperspaceMovement));
			bossObject.GetComponent<SphereCollider>().radius = 2f;
			bossObject.GetComponent<HyperspaceMovement>().startDepth = 7.5f;
			bossObject.GetComponent<HyperspaceMovement>().speed = 0f;
			HyperspaceBoss boss = bossObject.AddComponent<HyperspaceBoss>();
			boss.health = 30;
			// The boss has health 30 and attackStageHealth 10; its only entry in enemyStages is
			// the formation below.
			boss.attackStageHealth = 10;
			boss.fireDelay = 1f;
			GameObject fireball = ProjectilePrefab("bossShot", -60f);
			// Each side gets its own weapon child, both named weapon under the boss, firing shots
			// of speed -60 with a delay of 1.
			boss.weaponsLeft = new[] { WeaponChild(bossObject, fireball, 1f) };
			boss.weaponsRight = new[] { WeaponChild(bossObject, fireball, 1f) };

			GameObject stage = Scenes.Child(root, "stage1", typeof(HyperspaceMovement));
			stage.GetComponent<HyperspaceMovement>().startDistance = 50f;
			stage.GetComponent<HyperspaceMovement>().speed = 0f;
			stage.GetComponent<HyperspaceMovement>().startDepth = 2.5f;
			Formation formation = stage.AddComponent<Formation>();
			// The layout puts A, O and S on three rows. Keys and values are parallel lists, so A
			// maps to the warp ship, O to the octopus and S to the snake by index, and their order
			// must match.
			formation.layout = "A\nO\nS";
			formation.offsetSpacing = 0f;
			formation.distanceSpacing = 5f;
			formation.createOnGameStart = false;
			formation.keys.AddRange(new[] { "A", "O", "S" });
			formation.values.Add(enemyPrefab.GetComponent<HyperspaceMovement>());
			formation.values.Add(octopusPrefab.GetComponent<HyperspaceMovement>());
			formation.values.Add(snakePrefab.GetComponent<HyperspaceMovement>());
			boss.enemyStages = new[] { formation };

			// The level end, with WinBossMenu as its next scene, is given to the boss, and
			// BossFight links back to the boss.
			LevelContinued end = Scenes.Child(root, "levelEnd", typeof(BoxCollider)).AddComponent<LevelContinued>();
			end.isLevelEnd = true;
			end.nextSceneName = "WinBossMenu";
			boss.levelEnd = end;
			BossFight fight = Scenes.Child(root, "bossFight").AddComponent<BossFight>();
			fight.boss = boss;
		}

		static T Player<T>(GameObject root, bool gravity) where T : GameEnt
		{
			// When gravity is true the body is dynamic and falls; when it is false the body is
			// kinematic and has no gravity.
			GameObject player = Scenes.Child(root, "player", typeof(SphereCollider), typeof(Rigidbody));
			player.GetComponent<Rigidbody>().useGravity = gravity;
			player.GetComponent<Rigidbody>().isKinematic = !gravity;
			return player.AddComponent<T>();
		}

		/// <summary>A runner level with, on its first platform, a launch into a minigame the game picks at random, which returns to the checkpoint past the gap.</summary>
		static void BuildMinigameLevel()
		{
			// The runner level is built first, then its root is found by the name Level and its
			// direct child by the name checkpoint, so RunnerLevels.Build must make both.
			RunnerLevels.Build(false);
			GameObject root = GameObject.Find("Level");
			MinigameLaunch launch = Scenes.Child(root, "minigameLaunch").AddComponent<MinigameLaunch>();
			// The launch trigger stands at x 14, is 6 high and 4 deep, and has difficulty 0.5.
			launch.transform.position = new Vector3(14f, 1f, 0f);
			BoxCollider box = launch.gameObject.AddComponent<BoxCollider>();
			box.size = new Vector3(1f, 6f, 4f);
			box.isTrigger = true;
			launch.difficulty = 0.5f;
			launch.returnCheckpoint = root.transform.Find("checkpoint").GetComponent<Checkpoint>();
		}

		/// <summary>A runner level with the space pig flying over the hero, firing at the ground under it.</summary>
		static void BuildSpacePigLevel()
		{
			RunnerLevels.Build(false);
			SpacePigAttack pig = Scenes.Child(GameObject.Find("Level"), "spacePig").AddComponent<SpacePigAttack>();
			// The weapons and the fire trail are children of the pig, and the empty pigShot prefab
			// stands for both its effect and its impact.
			pig.playerFollowOffset = new Vector3(5f, 8f, 0f);
			pig.followDistance = 60f;
			pig.leftWeapon = Scenes.Child(pig.gameObject, "leftWeapon").transform;
			pig.rightWeapon = Scenes.Child(pig.gameObject, "rightWeapon").transform;
			pig.fireTrail = Scenes.Child(pig.gameObject, "fireTrail").AddComponent<LineRenderer>();
			pig.fireEffectPrefab = pigShotPrefab;
			pig.fireImpactPrefab = pigShotPrefab;
		}

		/// <summary>A minigame's root: its level, and the screen fades that a loss after the launching level's checkpoint waits for.</summary>
		static GameObject MinigameRoot(string name)
		{
			// All three minigames share this setup of a Level component and the fades.
			GameObject root = Scenes.Root(name);
			root.AddComponent<Level>();
			Scenes.Fades(root);
			return root;
		}

		static void BuildFreeFall()
		{
			GameObject root = MinigameRoot("FreeFall");
			GameObject spline = Scenes.Child(root, "spline", typeof(CurvySpline));
			// The single control point is turned 90 degrees about x.
			Scenes.Child(spline, "CP0", typeof(CurvySplineSegment)).transform.rotation = Quaternion.Euler(90f, 0f, 0f);
			FreeFallGenerator generator = spline.AddComponent<FreeFallGenerator>();
			generator.endPrefab = minigameEndPrefab.transform;
			generator.starPrefab = starPrefab.transform;
			generator.obstaclePrefab = obstaclePrefab.transform;
			FluffyUnderware.Curvy.FollowSpline follow = Scenes.Child(root, "follow").AddComponent<FluffyUnderware.Curvy.FollowSpline>();
			// One FollowSpline at speed 15 drives the fall, and the generator and the kinematic
			// faller hold that same instance.
			follow.Spline = spline.GetComponent<CurvySpline>();
			follow.Speed = 15f;
			generator.playerFollow = follow;
			Player<FreeFaller>(root, false).follow = follow;
			root.SetActive(true);
		}

		static void BuildSpaceJump()
		{
			GameObject root = MinigameRoot("SpaceJump");
			SpaceJumpGenerator generator = Scenes.Child(root, "generator").AddComponent<SpaceJumpGenerator>();
			generator.endPrefab = minigameEndPrefab.transform;
			generator.starPrefab = starPrefab.transform;
			generator.platformPrefab = platformPrefab.transform;
			// Platforms rise to a maxHeight of 60, with at least one star each.
			generator.maxHeight = 60f;
			generator.minStarsPerPlatform = 1;
			// The jumper falls under gravity and steers by tilt with sensitivity 600; its camera
			// is a bare transform.
			SpaceJumper jumper = Player<SpaceJumper>(root, true);
			jumper.cameraTransform = Scenes.Child(root, "camera").transform;
			jumper.tiltSensitivity = 600f;
			// The boundary is centred at y 35 with size 200 by 100 by 20, so it spans x -100 to
			// 100 and y -15 to 85, covering the 60 of height.
			Boundary(root, new Vector3(0f, 35f, 0f), new Vector3(200f, 100f, 20f));
			root.SetActive(true);
		}

		/// <summary>The level boundary: a player leaving it is out of the level.</summary>
		static void Boundary(GameObject root, Vector3 center, Vector3 size)
		{
			// The trigger box is sized by the caller, and LevelBoundary sits on the same object.
			BoxCollider boundary = Scenes.Child(root, "levelBoundary", typeof(BoxCollider), typeof(LevelBoundary)).GetComponent<BoxCollider>();
			boundary.isTrigger = true;
			boundary.center = center;
			boundary.size = size;
		}

		static void BuildCannonFire()
		{
			GameObject root = MinigameRoot("CannonFire");
			CannonFireGenerator generator = Scenes.Child(root, "generator").AddComponent<CannonFireGenerator>();
			generator.endPrefab = minigameEndPrefab.transform;
			generator.starPrefab = starPrefab.transform;
			generator.cannonPrefab = cannonPrefab.transform;
			generator.maxLength = 60f;
			CannonFirePlayer player = Player<CannonFirePlayer>(root, false);
			// The kinematic player starts at x -10, inside the boundary below, which runs from x
			// -20 to 80 and from y -20 to 20.
			player.transform.position = new Vector3(-10f, 0f, 0f);
			// The follow camera tracks a separate cameraTarget child rather than the player.
			player.gameCamera = Scenes.Child(root, "camera").AddComponent<GameFollowCamera>();
			player.gameCamera.target = Scenes.Child(root, "cameraTarget").transform;
			Boundary(root, new Vector3(30f, 0f, 0f), new Vector3(100f, 40f, 20f));
			root.SetActive(true);
		}
	}
}
