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
			Engine.RegisterScene("combat1", () => Build(Combat, 135, 141));
			Engine.RegisterScene("boss1", () => Build(BossLevel));
			Engine.RegisterScene("objects1", () => Build(Objects, 22, 28));
			Engine.RegisterScene("vehicle1", () => Build(VehicleLevel, 100, 110, 120, 130));
			Engine.RegisterScene("objects2", () => Build(MoreObjects));
			Action<ScreenController> dressGame = Scenes.dressing["Game"];
			Scenes.dressing["Game"] = screen =>
			{
				dressGame(screen);
				GameObject hudText = Asset("multiplierHudText", 1, true);
				Engine.BuildingAssets = true;
				hudText.AddComponent<UIFollowTarget>();
				hudText.AddComponent<HUDText>();
				Engine.BuildingAssets = false;
				((GameInterface)screen).multiplierHudTextPrefab = hudText;
			};
		}

		/// <summary>A level: the start at x 0, a floor to x 300 with pits (from, to) where given, the boundary below, the finish at 290 and what place lays out.</summary>
		static void Build(Action<GameObject, Player> place, params float[] pits)
		{
			GameObject root = Scenes.Root("Level");
			GameObject start = Scenes.Child(root, "LevelStart");
			start.transform.position = new Vector3(0, 1, 0);
			start.AddComponent<Level>();
			float from = -5;
			for (int i = 0; i < pits.Length; i += 2)
			{
				RunnerLevels.Platform(root, "floor" + i / 2, from, pits[i]);
				from = pits[i + 1];
			}
			RunnerLevels.Platform(root, "floor", from, 300);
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

		/// <summary>Jetpack at 5 ended by a DeactivatePickup at 16, a second one at 24, glider at 40, pogo stick at 70, a bat at 120 the sidekick zaps, gravity boots at 140 under a ceiling, shooter at 200 (the sidekick's blaster firing homing rockets at a drone at 215), a second glider at 220 ended by a DeactivatePickup at 235, a weapon pickup at 250 giving the sidekick a laser, a second shooter at 255, a second laser pickup at 262 within the first's countdown and a crab at 275 in the laser's path.</summary>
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
			hero.gravityBoots.riseForce = 400f;
			hero.gravityBoots.fallForce = 400f;
			hero.shooter = Ability<ShooterShip>(hero, "shooter");
			Pickup<JetpackPickup>(root, "jetpackPickup", 5, "JetpackLabel").duration = 4f;
			RunnerLevels.Box(root, "deactivateJetpack", new Vector3(16, 10, 0), new Vector3(1, 30, 4), true).AddComponent<DeactivatePickup>();
			Pickup<JetpackPickup>(root, "jetpackPickup2", 24, "JetpackLabel").duration = 2f;
			Pickup<GliderPickup>(root, "gliderPickup", 40, "GliderLabel").duration = 2f;
			Pickup<PogoStickPickup>(root, "pogoStickPickup", 70, "PogoStickLabel").duration = 5f;
			Pickup<GravityBootsPickup>(root, "gravityBootsPickup", 140, "GravityBootsLabel").duration = 6f;
			GameObject ceiling = RunnerLevels.Platform(root, "ceiling", 135, 185);
			ceiling.transform.position += Vector3.up * 8;
			ceiling.AddComponent<Ceiling>();
			Pickup<ShooterPickup>(root, "shooterPickup", 200, "ShooterLabel").duration = 1f;
			Pickup<GliderPickup>(root, "gliderPickup2", 220, "GliderLabel").duration = 10f;
			RunnerLevels.Box(root, "deactivatePickup", new Vector3(235, 10, 0), new Vector3(1, 30, 4), true).AddComponent<DeactivatePickup>();

			GameObject sidekick = Scenes.Child(root, "sidekick");
			sidekick.AddComponent<SideScrollerMovement>().trackTransform = true;
			sidekick.AddComponent<LineRenderer>();
			hero.sidekick = sidekick.AddComponent<Sidekick>();
			hero.sidekick.followAnchor = Scenes.Child(hero.gameObject, "sidekickAnchor").transform;
			hero.sidekick.sidearmAnchor = Scenes.Child(hero.gameObject, "sidearmAnchor").transform;
			hero.sidekick.weapon = Scenes.Child(sidekick, "blaster").AddComponent<Weapon>();
			hero.sidekick.groundAttackTrail = sidekick.GetComponent<LineRenderer>();
			hero.sidekick.groundEffectPrefab = Asset("zapSpark", 0.2f, true);
			hero.sidekick.groundImpactPrefab = Asset("zapImpact", 0.2f, true);
			GameObject rocket = Asset("rocket", 0.5f, true);
			Engine.BuildingAssets = true;
			rocket.AddComponent<Rigidbody>().useGravity = false;
			Projectile homing = rocket.AddComponent<Projectile>();
			homing.movementTrajectory = Projectile.Movement.Homing;
			homing.targetForce = 30f;
			Engine.BuildingAssets = false;
			hero.sidekick.weapon.projectilePrefab = rocket;
			hero.sidekick.weapon.transform.rotation = Quaternion.LookRotation(Vector3.right);
			hero.sidekick.weapon.owner = hero.collider;
			Enemy drone = Ent<Enemy>(root, "drone", new Vector3(215, 4, 0), Vector3.one, true);
			drone.moveBehavior = Enemy.MoveBehavior.Stationary;
			drone.damageOnImpact = false;
			drone.movement = drone.gameObject.AddComponent<SideScrollerMovement>();
			((SideScrollerMovement)drone.movement).trackTransform = true;
			Enemy bat = Ent<Enemy>(root, "zapBat", new Vector3(120, 5, 0), Vector3.one, true);
			bat.moveBehavior = Enemy.MoveBehavior.Stationary;
			bat.health = 3;
			bat.gameObject.AddComponent<SidekickTarget>().type = SidekickTarget.Action.Attack;
			Engine.BuildingAssets = true;
			Weapon laser = new GameObject("laser").AddComponent<LaserWeapon>();
			laser.iconName = "laser";
			Engine.BuildingAssets = false;
			WeaponPickup weapon = RunnerLevels.Box(root, "weaponPickup", new Vector3(250, 1, 0), Vector3.one, true).AddComponent<WeaponPickup>();
			weapon.weaponPrefab = laser;
			weapon.duration = 3f;
			weapon.displayName = "LaserLabel";
			WeaponPickup second = RunnerLevels.Box(root, "weaponPickup2", new Vector3(262, 1, 0), Vector3.one, true).AddComponent<WeaponPickup>();
			second.weaponPrefab = laser;
			second.duration = 4f;
			second.displayName = "LaserLabel";
			Pickup<ShooterPickup>(root, "shooterPickup2", 255, "ShooterLabel").duration = 3f;
			Enemy crab = Ent<Enemy>(root, "laserCrab", new Vector3(275, 1, 0), Vector3.one, true);
			crab.moveBehavior = Enemy.MoveBehavior.Stationary;
			crab.health = 3;
			crab.movement = crab.gameObject.AddComponent<SideScrollerMovement>();
			((SideScrollerMovement)crab.movement).trackTransform = true;
		}

		static CurvySpline Spline(GameObject root, string name, params Vector3[] points)
		{
			CurvySpline spline = Scenes.Child(root, name).AddComponent<CurvySpline>();
			spline.Interpolation = CurvyInterpolation.Linear;
			spline.Add(points);
			return spline;
		}

		/// <summary>Launcher pad at 8, bounce pad at 30, portal at 50 to 70, balloon at 90 to 130, rope at 150, a rope swinging from the start high over 20, zipline at 175 to 195 with a bat on it that flees, water at 210 to 230, cannon at 250 under a ledge.</summary>
		static void Rides(GameObject root, Player hero)
		{
			LauncherPad pad = RunnerLevels.Box(root, "launcherPad", new Vector3(8, 0.5f, 0), new Vector3(1, 1, 4), true).AddComponent<LauncherPad>();
			pad.force = new Vector3(6, 12, 0);
			pad.damageOnImpact = false;
			pad.canAttack = false;
			Bounce bounce = RunnerLevels.Box(root, "bouncePad", new Vector3(30, 0.5f, 0), new Vector3(1, 1, 4), true).AddComponent<Bounce>();
			bounce.minBounceSpeed = 12f;
			bounce.canAttack = false;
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
			Rope swingingRope = RunnerLevels.Box(root, "swingingRope", new Vector3(20, 30, 0), new Vector3(1, 10, 4), true).AddComponent<Rope>();
			swingingRope.startSwinging = true;
			swingingRope.swingSpeed = 60f;
			swingingRope.maxSwings = 3;

			ClimbPath zipline = Scenes.Child(root, "zipline").AddComponent<ClimbPath>();
			zipline.spline = Spline(root, "ziplinePath", new Vector3(175, 1.5f, 0), new Vector3(195, 5, 0));
			zipline.traverseSpeed = 8f;
			ZiplineCreature bat = Scenes.Child(root, "ziplineBat", typeof(Animator)).AddComponent<ZiplineCreature>();
			bat.transform.position = new Vector3(185, 4, 0);
			bat.animator = bat.GetComponent<Animator>();
			bat.endOffset = new Vector3(10, 10, 0);
			bat.tweenPos = bat.gameObject.AddComponent<TweenPosition>();
			bat.tweenRot = bat.gameObject.AddComponent<TweenRotation>();
			bat.tweenPos.duration = 0.5f;
			bat.tweenPos.enabled = false;
			bat.tweenRot.enabled = false;
			zipline.creatures = new[] { bat };
			RunnerLevels.Box(root, "ziplineTrigger", new Vector3(175, 1, 0), new Vector3(1, 2, 4), true).AddComponent<ClimbPathTrigger>().path = zipline;

			RunnerLevels.Box(root, "water", new Vector3(220, 2, 0), new Vector3(20, 4, 4), true).AddComponent<WaterVolume>();

			Cannon cannon = RunnerLevels.Box(root, "cannon", new Vector3(250, 1, 0), new Vector3(1, 2, 4), true).AddComponent<Cannon>();
			cannon.transform.rotation = Quaternion.Euler(0, 0, -45);
			cannon.force = 12f;
			cannon.damageOnImpact = false;
			RunnerLevels.Platform(root, "cannonLedge", 256, 270).transform.position += Vector3.up * 9;
		}

		/// <summary>A prefab: an asset object that never runs until spawned or cloned.</summary>
		static GameObject Asset(string name, float size, bool trigger)
		{
			Engine.BuildingAssets = true;
			GameObject go = new GameObject(name);
			go.AddComponent<BoxCollider>().size = Vector3.one * size;
			go.GetComponent<BoxCollider>().isTrigger = trigger;
			Engine.BuildingAssets = false;
			return go;
		}

		static T Ent<T>(GameObject root, string name, Vector3 position, Vector3 size, bool trigger) where T : GameEnt
		{
			GameObject go = RunnerLevels.Box(root, name, position, size, trigger);
			go.AddComponent<Rigidbody>().isKinematic = true;
			return go.AddComponent<T>();
		}

		/// <summary>Five bats at 10 to 48, a bounce apart, that pay a star each (the first with a hidden death effect and a side one), an armed bat high over the start firing once a second while the hero is within 10, a crab at 60 that hurts from the side and snaps its claw, splashing sand, as the hero nears, and one at 69 to land on, an obstacle at 80, a projectile spawner at 100 firing back along the floor, a bomb at 118 armed by a toggle trigger at 110 beside a crab, a vanishing platform over the pit at 135 to 141.</summary>
		static void Combat(GameObject root, Player hero)
		{
			hero.health = 5;
			Engine.BuildingAssets = true;
			GameObject star = Asset("starPrefab", 1, true);
			Engine.BuildingAssets = true;
			star.AddComponent<Collection>();
			Engine.BuildingAssets = false;
			float[] bats = { 10, 19.5f, 29, 38.6f, 48.2f };
			for (int i = 0; i < bats.Length; i++)
			{
				Enemy bat = Ent<Enemy>(root, "bat" + i, new Vector3(bats[i], 1, 0), Vector3.one, true);
				bat.moveBehavior = Enemy.MoveBehavior.Stationary;
				bat.damageOnImpact = false;
				bat.triggerMultiplier = true;
				bat.collectionPrefab = star;
			}
			Enemy firstBat = root.transform.Find("bat0").GetComponent<Enemy>();
			firstBat.poolDestroyedPrefab = false;
			firstBat.destroyedPrefab = Asset("batPuff", 1, true).transform;
			firstBat.sideDestroyedPrefab = Asset("batBurst", 1, true).transform;
			Enemy gunBat = Ent<Enemy>(root, "gunBat", new Vector3(5, 20, 0), Vector3.one, true);
			gunBat.moveBehavior = Enemy.MoveBehavior.Stationary;
			gunBat.shootBehavior = Enemy.ShootBehavior.AutoFire;
			gunBat.shootProximity = 10f;
			gunBat.shootDelay = 1f;
			gunBat.weapon = Scenes.Child(gunBat.gameObject, "gun").AddComponent<Weapon>();
			gunBat.weapon.projectilePrefab = Asset("shell", 0.5f, true);
			Engine.BuildingAssets = true;
			gunBat.weapon.projectilePrefab.AddComponent<Rigidbody>().useGravity = false;
			gunBat.weapon.projectilePrefab.AddComponent<Projectile>();
			Engine.BuildingAssets = false;
			Enemy crab = Ent<Enemy>(root, "crab", new Vector3(60, 0.5f, 0), new Vector3(1, 1, 4), false);
			crab.moveBehavior = Enemy.MoveBehavior.Stationary;
			crab.damageOrientation = Vector3.left;
			crab.anim = crab.gameObject.AddComponent<Animation>();
			crab.startledAnimationName = "snap";
			AnimationEffects effects = crab.gameObject.AddComponent<AnimationEffects>();
			effects.nodes.Add(Scenes.Child(crab.gameObject, "claw").transform);
			effects.nodes[0].localPosition = new Vector3(-0.5f, 0.5f, 0);
			GameObject sand = Asset("sandSplash", 0.2f, true);
			AnimationClip snap = new AnimationClip();
			snap.AddEvent(new AnimationEvent { functionName = "bindNode", intParameter = 0 });
			snap.AddEvent(new AnimationEvent { functionName = "positionEffect", objectReferenceParameter = sand });
			crab.anim.AddClip(snap, "snap");
			Enemy landingCrab = Ent<Enemy>(root, "landingCrab", new Vector3(68.8f, 0.5f, 0), new Vector3(1.6f, 1, 4), false);
			landingCrab.moveBehavior = Enemy.MoveBehavior.Stationary;
			landingCrab.damageOrientation = Vector3.left;
			Ent<Obstacle>(root, "obstacle", new Vector3(80, 1, 0), Vector3.one, true).canAttack = false;

			GameObject bullet = Asset("bulletPrefab", 0.5f, true);
			Engine.BuildingAssets = true;
			bullet.AddComponent<Rigidbody>().useGravity = false;
			Projectile shot = bullet.AddComponent<Projectile>();
			shot.lifetime = 3f;
			shot.canAttack = false;
			shot.deathOnImpact = true;
			Engine.BuildingAssets = false;
			ProjectileSpawner spawner = Scenes.Child(root, "projectileSpawner").AddComponent<ProjectileSpawner>();
			spawner.transform.position = new Vector3(100, 1, 0);
			spawner.transform.rotation = Quaternion.LookRotation(Vector3.left);
			spawner.projectilePrefab = bullet.transform;
			spawner.projectileSpeed = 10f;
			spawner.randomRadialSpeed = 0f;
			spawner.playerMinRange = 5f;
			spawner.playerMaxRange = 15f;
			spawner.spawnRate = 1.5f;

			GameObject blast = Asset("explosionPrefab", 1, true);
			Engine.BuildingAssets = true;
			Explosion explosion = blast.AddComponent<Explosion>();
			Engine.BuildingAssets = false;
			explosion.radius = 3f;
			explosion.target = Explosion.Target.NotPlayer;
			Bomb bomb = RunnerLevels.Box(root, "bomb", new Vector3(118, 1, 0), Vector3.one * 0.5f, true).AddComponent<Bomb>();
			bomb.explosionPrefab = explosion;
			bomb.lifetime = 0.5f;
			bomb.gameObject.SetActive(false);
			GameToggleTrigger toggle = RunnerLevels.Box(root, "bombTrigger", new Vector3(110, 1, 0), new Vector3(1, 6, 4), true).AddComponent<GameToggleTrigger>();
			toggle.toggleOn = bomb.gameObject;
			Enemy bombCrab = Ent<Enemy>(root, "bombCrab", new Vector3(119, 2.2f, 0), Vector3.one, true);
			bombCrab.moveBehavior = Enemy.MoveBehavior.Stationary;

			Vanishing vanishing = RunnerLevels.Platform(root, "vanishingPlatform", 134, 142).AddComponent<Vanishing>();
			vanishing.delay = 0.3f;
			vanishing.damageOnImpact = false;
		}

		/// <summary>The boss fight: its trigger at 10, the Giant hovering over the hero with its eye beams, projectiles and debris, and the level end to WinBossMenu it continues to when it dies.</summary>
		static void BossLevel(GameObject root, Player hero)
		{
			hero.health = 3;
			LevelContinued levelEnd = RunnerLevels.Box(root, "bossLevelEnd", new Vector3(1000, 1, 0), Vector3.one, true).AddComponent<LevelContinued>();
			levelEnd.isLevelEnd = true;
			levelEnd.nextSceneName = "WinBossMenu";
			Giant giant = Ent<Giant>(root, "giant", new Vector3(0, 5.8f, 0), new Vector3(2, 1.5f, 4), true);
			giant.health = 3;
			giant.damageOnImpact = false;
			giant.displayName = "Giant";
			giant.levelEnd = levelEnd;
			giant.projectileAnchor = Scenes.Child(giant.gameObject, "projectileAnchor").transform;
			giant.projectileAnchor.localPosition = new Vector3(1.5f, -1.2f, 0);
			giant.leftEyeBeam = Scenes.Child(giant.gameObject, "leftEyeBeam").transform;
			giant.rightEyeBeam = Scenes.Child(giant.gameObject, "rightEyeBeam").transform;
			GameObject shot = Asset("giantShot", 0.5f, true);
			Engine.BuildingAssets = true;
			shot.AddComponent<Rigidbody>();
			shot.AddComponent<Projectile>().deathOnImpact = true;
			GameObject debris = new GameObject("debris");
			debris.AddComponent<BoxCollider>();
			debris.AddComponent<Rigidbody>();
			Obstacle rock = debris.AddComponent<Obstacle>();
			rock.deathOnImpact = true;
			rock.damageOrientation = Vector3.down;
			Engine.BuildingAssets = false;
			giant.projectilePrefab = shot.transform;
			giant.debrisPrefab = debris.transform;
			BossFight fight = RunnerLevels.Box(root, "bossFight", new Vector3(10, 1, 0), new Vector3(4, 6, 4), true).AddComponent<BossFight>();
			fight.boss = giant;
		}

		/// <summary>A jump command at 3, a game text at 10, a move trigger at 16 raising the bridge over the pit at 22 to 28, a game trigger at 32 starting the chaser, a shake effect at 36, a direction trigger at 40 turning the hero, a shaking rock at 45, an egg at 47, a bird at 48 and spikes at 50; a tree at 35 that flies by in the foreground, it and the bridge in a scenery group placed at 30; the first floor plays its keys in turn as the hero runs along it; the bridge sags when landed on; a star at 60 randomised and a sign at 65 toggled on game start.</summary>
		static void Objects(GameObject root, Player hero)
		{
			RunnerLevels.Box(root, "jump", new Vector3(3, 1, 0), new Vector3(1, 6, 4), true).AddComponent<ActionCommand>().targetName = "Player";
			RunnerLevels.Box(root, "gameText", new Vector3(10, 3, 0), new Vector3(1, 10, 4), true).AddComponent<GameTextTrigger>().text = "Mind the gap!";
			GameObject scenery = Scenes.Child(root, "scenery");
			scenery.transform.position = new Vector3(30, 0, 0);
			GameObject bridge = RunnerLevels.Platform(scenery, "bridge", 22, 28);
			TweenPosition rise = bridge.AddComponent<TweenPosition>();
			rise.duration = 0.3f;
			rise.enabled = false;
			RunnerLevels.Box(root, "moveTrigger", new Vector3(16, 3, 0), new Vector3(1, 10, 4), true).AddComponent<MoveTrigger>().target = bridge.transform;

			Chaser chaser = Ent<Chaser>(root, "chaser", new Vector3(20, 6, 0), Vector3.one, true);
			chaser.damageOnImpact = false;
			chaser.spline = Spline(root, "chaserPath", new Vector3(20, 6, 0), new Vector3(120, 6, 0));
			foreach (CurvySplineSegment point in ((CurvySpline)chaser.spline).ControlPoints)
			{
				point.UserValues = new[] { new Vector3(0.1f, 0, 0) };
			}
			GameTrigger trigger = RunnerLevels.Box(root, "chaseTrigger", new Vector3(32, 3, 0), new Vector3(1, 10, 4), true).AddComponent<GameTrigger>();
			trigger.Action = new EventDelegate(chaser, "BeginChase");
			RunnerLevels.Box(root, "turnBack", new Vector3(40, 3, 0), new Vector3(1, 10, 4), true).AddComponent<PlayerDirectionTrigger>().direction = Vector3.left;
			Ent<Obstacle>(root, "spikes", new Vector3(50, 1, 0), Vector3.one, true).canAttack = false;

			CollisionReaction sag = bridge.AddComponent<CollisionReaction>();
			sag.localTarget = Scenes.Child(bridge, "bridgeModel").transform;
			TweenPosition sagTween = Scenes.Child(bridge, "sag").AddComponent<TweenPosition>();
			sagTween.to = Vector3.down * 0.3f;
			sagTween.duration = 0.2f;
			sag.tween = sagTween;
			ShakeEffect rumble = RunnerLevels.Box(root, "rumble", new Vector3(36, 3, 0), new Vector3(1, 10, 4), true).AddComponent<ShakeEffect>();
			rumble.effect = Scenes.Child(rumble.gameObject, "dust");
			GameObject rock = RunnerLevels.Box(root, "shakingRock", new Vector3(45, 5, 0), Vector3.one, false);
			rock.AddComponent<Rigidbody>().useGravity = false;
			rock.GetComponent<Rigidbody>().isKinematic = true;
			rock.AddComponent<Shaker>();
			GameEntEgg egg = Scenes.Child(root, "egg").AddComponent<GameEntEgg>();
			egg.transform.position = new Vector3(47, 3, 0);
			egg.normalState = Scenes.Child(egg.gameObject, "shell");
			egg.triggeredState = Scenes.Child(egg.gameObject, "cracked");
			egg.spawnInstance = Scenes.Child(root, "hatchling", typeof(Rigidbody), typeof(TweenRotation));
			egg.spawnInstance.SetActive(false);
			egg.spawnedOffset = new Vector3(-20, 0, 0);
			AvoidanceCreature bird = Scenes.Child(root, "bird", typeof(MeshRenderer)).AddComponent<AvoidanceCreature>();
			bird.transform.position = new Vector3(48, 3, 0);
			bird.startledTweenPos = Scenes.Child(bird.gameObject, "flyAway").AddComponent<TweenPosition>();
			bird.startledTweenPos.to = Vector3.up * 10;
			bird.startledTweenPos.enabled = false;
			GameObject keys = root.transform.Find("floor0").gameObject;
			keys.AddComponent<CollisionSequence>().tweens = new UITweener[4];
			for (int i = 0; i < 4; i++)
			{
				TweenScale key = Scenes.Child(keys, "key" + i).AddComponent<TweenScale>();
				key.to = new Vector3(1, 1.5f, 1);
				key.duration = 0.1f;
				keys.GetComponent<CollisionSequence>().tweens[i] = key;
			}
			Scenes.Child(root, "foreground").AddComponent<Foreground>();
			ForegroundElement tree = Scenes.Child(scenery, "tree").AddComponent<ForegroundElement>();
			tree.transform.position = new Vector3(35, 0, 5);
			tree.foregroundModel = Scenes.Child(tree.gameObject, "treeModel");
			RandomizeOnStart randomize = Scenes.Child(root, "randomStar").AddComponent<RandomizeOnStart>();
			randomize.transform.position = new Vector3(60, 3, 0);
			randomize.items = new[] { Scenes.Child(root, "starA").transform, Scenes.Child(root, "starB").transform };
			ToggleItems toggle = Scenes.Child(root, "blinkingSign").AddComponent<ToggleItems>();
			toggle.transform.position = new Vector3(65, 3, 0);
			toggle.loopItems = true;
			Engine.BuildingAssets = true;
			toggle.itemPrefabs = new[] { new GameObject("signOn", typeof(MeshRenderer)).transform, new GameObject("signOff", typeof(MeshRenderer)).transform };
			Engine.BuildingAssets = false;
		}

		/// <summary>A vehicle at 10 on two lanes to 70, a ramp on both lanes at 35, a tilting platform over the pit at 100 to 110 and a spinning one over the pit at 120 to 130, and a platform generator from 140 laying steps overhead, a spiral of stars at 170, a cannon with a fuse at 210, one on a conveyor at 240 and a platform transition from 265 over to 278.</summary>
		static void VehicleLevel(GameObject root, Player hero)
		{
			hero.body.gameObject.AddComponent<MeshRenderer>();
			Vehicle vehicle = Ent<Vehicle>(root, "vehicle", new Vector3(10, 0.5f, 0), new Vector3(1, 1, 4), true);
			vehicle.damageOnImpact = false;
			vehicle.normalSpeed = 8f;
			vehicle.turnBehavior = Vehicle.TurnBehavior.SwitchLanes;
			vehicle.splines = new CurvySplineBase[] { Spline(root, "lane0", new Vector3(10, 0.5f, 0), new Vector3(70, 0.5f, 0)), Spline(root, "lane1", new Vector3(10, 0.5f, 2), new Vector3(70, 0.5f, 2)) };
			foreach (CurvySplineBase lane in vehicle.splines)
			{
				foreach (CurvySplineSegment point in ((CurvySpline)lane).ControlPoints)
				{
					point.UserValues = new[] { Vector3.right };
				}
			}
			RunnerLevels.Box(root, "ramp", new Vector3(35, 0.5f, 1), new Vector3(1, 2, 6), true).AddComponent<VehicleRamp>().force = 10f;
			RunnerLevels.Platform(root, "seesaw", 99, 111).GetComponent<Wall>().tilts = true;
			Wall spinner = RunnerLevels.Platform(root, "spinner", 119, 131).GetComponent<Wall>();
			spinner.spins = true;
			spinner.spinChild = Scenes.Child(spinner.gameObject, "wheel").transform;
			PlatformGenerator generator = Scenes.Child(root, "platformGenerator").AddComponent<PlatformGenerator>();
			generator.transform.position = new Vector3(140, 0, 0);
			generator.minVerticalOffset = 3f;
			generator.maxVerticalOffset = 5f;
			generator.generateAheadDistance = 20f;
			GameObject step = Asset("stepPrefab", 1, false);
			Engine.BuildingAssets = true;
			step.GetComponent<BoxCollider>().size = new Vector3(4, 1, 4);
			step.AddComponent<Rigidbody>().isKinematic = true;
			step.AddComponent<Wall>();
			Engine.BuildingAssets = false;
			generator.platformPrefab = step.transform;
			SpiralPlatform spiral = RunnerLevels.Box(root, "spiral", new Vector3(170, 3, 0), new Vector3(2, 6, 4), true).AddComponent<SpiralPlatform>();
			spiral.GetComponent<Rigidbody>().isKinematic = true;
			spiral.layout = "s s s";
			spiral.keys.Add("s");
			GameObject star = Asset("spiralStar", 1, true);
			Engine.BuildingAssets = true;
			star.AddComponent<Collection>();
			Engine.BuildingAssets = false;
			spiral.values.Add(star.transform);
			Cannon fuseCannon = RunnerLevels.Box(root, "fuseCannon", new Vector3(210, 1, 0), new Vector3(1, 2, 4), true).AddComponent<Cannon>();
			fuseCannon.damageOnImpact = false;
			fuseCannon.transform.rotation = Quaternion.Euler(0, 0, -100);
			fuseCannon.force = 10f;
			fuseCannon.fuse = Scenes.Child(fuseCannon.gameObject, "fuse", typeof(LineRenderer)).AddComponent<Fuse>();
			Cannon conveyor = RunnerLevels.Box(root, "conveyorCannon", new Vector3(240, 1, 0), new Vector3(1, 2, 4), true).AddComponent<Cannon>();
			conveyor.damageOnImpact = false;
			conveyor.transform.rotation = Quaternion.Euler(0, 0, -100);
			conveyor.force = 10f;
			conveyor.autoFire = true;
			conveyor.conveyorOffset = new Vector3(5, 2, 0);
			PlatformTransition lift = RunnerLevels.Box(root, "platformTransition", new Vector3(265, 1, 0), new Vector3(1, 2, 4), true).AddComponent<PlatformTransition>();
			CurvySpline liftPath = lift.GetComponent<CurvySpline>();
			liftPath.Interpolation = CurvyInterpolation.Linear;
			liftPath.Add(new Vector3(265, 1, 0), new Vector3(270, 8, 0), new Vector3(278, 1, 0));
			lift.duration = 1.5f;
			lift.activeTarget = Scenes.Child(root, "liftCar");
			lift.startTarget = Scenes.Child(root, "liftDock");
		}

		/// <summary>A runner camera with no rigidbody given and a path recorder that flies it back along its path in the pre-game of a restart, turned to the hero's back by a camera switch at 8 and back to the side, 20 away, by one at 50, a marker pointing at a chest at 60, a jump command at 12 and a smash command at 14 over a projectile launcher lobbing at the owl, a toggle trigger at 20 lighting a blinking lamp with a spark that burns out, a floating star spinning backwards, a swimming fish, a gull flying from 20 to 80 at the speed its path's points give, an owl that looks at the hero, a sign whose shadow label matches it, a scrolling river, a chain of light tweens, a white flash at 40 fading from the screen, a snake at 45 and a weapon rack.</summary>
		static void MoreObjects(GameObject root, Player hero)
		{
			root.transform.Find("Main Camera").gameObject.SetActive(false);
			GameObject view = Scenes.Child(root, "runnerCamera");
			view.tag = "MainCamera";
			view.AddComponent<Camera>();
			RunnerCamera runner = view.AddComponent<RunnerCamera>();
			runner.targetSide = hero.sideCamAnchor;
			runner.targetSide.localPosition = new Vector3(0, 2, -15);
			runner.targetBack = Scenes.Child(hero.gameObject, "backCamAnchor").transform;
			runner.targetBack.localPosition = new Vector3(-8, 3, 0);
			runner.targetBack.localRotation = Quaternion.Euler(0, 90, 0);
			runner.pathRecorder = view.AddComponent<PathRecorder>();
			runner.pathRecorder.target = view.transform;
			view.AddComponent<PreRenderNoClipping>();
			ScreenAspectRatioFOV fov = view.AddComponent<ScreenAspectRatioFOV>();
			fov.defaultScreenWidth = 2f;
			fov.defaultScreenHeight = 1f;
			ColorFade flash = view.AddComponent<ColorFade>();
			flash.start = 1f;
			flash.end = 0f;
			flash.enabled = false;
			RunnerLevels.Box(root, "flash", new Vector3(40, 3, 0), new Vector3(1, 10, 4), true).AddComponent<GameTrigger>().Action = new EventDelegate(flash, "RestartEffect");
			RunnerLevels.Box(root, "cameraSwitch", new Vector3(8, 3, 0), new Vector3(1, 10, 4), true).AddComponent<CameraSwitch>().type = CameraSwitch.Type.Back;
			RunnerLevels.Box(root, "sideSwitch", new Vector3(50, 3, 0), new Vector3(1, 10, 4), true).AddComponent<CameraSwitch>().distance = 20f;

			WorldObjectIndicator marker = Scenes.Child(root, "chestMarker").AddComponent<WorldObjectIndicator>();
			marker.indicator = Scenes.Child(marker.gameObject, "arrow").transform;
			marker.worldTarget = Scenes.Child(root, "chest").transform;
			marker.worldTarget.position = new Vector3(60, 1, 0);

			RunnerLevels.Box(root, "jump", new Vector3(12, 1, 0), new Vector3(1, 6, 4), true).AddComponent<ActionCommand>().targetName = "Player";
			RunnerLevels.Box(root, "ballsmash", new Vector3(14, 3, 0), new Vector3(1, 6, 4), true).AddComponent<ActionCommand>().targetName = "Player";
			GameObject ball = Asset("ballPrefab", 0.5f, true);
			Engine.BuildingAssets = true;
			ball.AddComponent<Rigidbody>();
			Engine.BuildingAssets = false;
			ProjectileLauncher launcher = RunnerLevels.Box(root, "launcher", new Vector3(14, 0.5f, 0), new Vector3(2, 1, 4), true).AddComponent<ProjectileLauncher>();
			launcher.projectile = ball.transform;
			launcher.damageOnImpact = false;
			launcher.canAttack = false;
			GameObject owl = Scenes.Child(root, "owl");
			owl.transform.position = new Vector3(30, 6, 0);
			owl.AddComponent<LookAtPlayer>();
			launcher.target = owl.transform;

			GameObject lamp = Scenes.Child(root, "lamp", typeof(MeshRenderer));
			lamp.GetComponent<MeshRenderer>().material = new Material("lampOff") { name = "lampOff" };
			lamp.SetActive(false);
			Blink blink = lamp.AddComponent<Blink>();
			blink.targetRenderer = lamp.GetComponent<MeshRenderer>();
			blink.mat = new Material("lampFlash") { name = "lampFlash" };
			RunnerLevels.Box(root, "lampTrigger", new Vector3(20, 3, 0), new Vector3(1, 10, 4), true).AddComponent<GameToggleTrigger>().toggleOn = lamp;

			GameObject spark = Scenes.Child(lamp, "spark", typeof(TrailRenderer));
			spark.AddComponent<RestartTrail>();
			spark.AddComponent<DisableAfterTime>().lifetime = 1f;
			GameObject floating = Scenes.Child(root, "floatingStar", typeof(MeshRenderer));
			floating.transform.position = new Vector3(25, 3, 0);
			Component floatingMotion = floating.AddComponent(typeof(Player).Assembly.GetType("ValroVio.FloatingMotion"));
			floatingMotion.GetType().GetField("angleY").SetValue(floatingMotion, -90f);
			GameObject fish = Scenes.Child(root, "fish");
			fish.transform.position = new Vector3(28, 2, 0);
			SideScrollerMovement swim = fish.AddComponent<SideScrollerMovement>();
			swim.torque = 2f;
			swim.moveRange = 0f;
			CurvySpline flight = Scenes.Child(root, "flight").AddComponent<CurvySpline>();
			foreach (CurvySplineSegment point in flight.Add(new Vector3(20, 8, 0), new Vector3(80, 8, 0)))
			{
				point.UserValues = new[] { new Vector3(5, 0, 0) };
			}
			Scenes.Child(root, "gull").AddComponent<FluffyUnderware.Curvy.Examples.FollowSplineVariableSpeed>().Spline = flight;

			UILabel sign = Scenes.Child(root, "sign").AddComponent<UILabel>();
			sign.text = "Keep running!";
			Scenes.Child(sign.gameObject, "signShadow", typeof(UILabel)).AddComponent<MatchParentLabel>();
			GameObject river = Scenes.Child(root, "river", typeof(MeshRenderer));
			river.GetComponent<MeshRenderer>().material = new Material("water");
			river.AddComponent<ScrollingUVs>().uvAnimationRate = new Vector2(0.5f, 0);

			TweenChain lights = Scenes.Child(root, "lights").AddComponent<TweenChain>();
			for (int i = 0; i < 2; i++)
			{
				TweenScale light = Scenes.Child(lights.gameObject, "light" + i).AddComponent<TweenScale>();
				light.to = Vector3.one * 2;
				light.duration = 0.5f;
				light.enabled = false;
				light.onFinished.Add(new EventDelegate(lights, "NextTween"));
				lights.tweens.Add(light);
			}

			SlitherCreature snake = Scenes.Child(root, "snake", typeof(MeshRenderer), typeof(LineRenderer)).AddComponent<SlitherCreature>();
			snake.transform.position = new Vector3(45, 1, 0);
			snake.lineRenderer = snake.GetComponent<LineRenderer>();
			snake.startledTweenPos = Scenes.Child(snake.gameObject, "slitherAway").AddComponent<TweenPosition>();
			snake.startledTweenPos.to = Vector3.forward * 10;
			snake.startledTweenPos.enabled = false;

			GameObject rack = Scenes.Child(root, "weaponRack");
			WeaponFactory factory = rack.AddComponent<WeaponFactory>();
			for (int i = 0; i < factory.weapons.Length; i++)
			{
				factory.weapons[i] = Scenes.Child(rack, ((WeaponFactory.Type)i).ToString()).AddComponent<Weapon>();
			}
		}
	}
}
