// The runner levels the host provides, small and built in code as a designer would lay them out: the level start, the hero, platforms to run on with a gap to fall through, stars, two key collectables (one up high), a checkpoint, the level boundary, the finish and the camera.
using UnityEngine;
using ValroVio;

namespace Host
{
	public static class RunnerLevels
	{
		public static void Register()
		{
			Engine.RegisterScene("level1", () => Build(false));
			Engine.RegisterScene("level2", () => Build(true));
			Engine.RegisterScene("ExitLevelMenu", () => Scenes.Child(Scenes.Root("ExitLevelMenu"), "loading", typeof(LoadingScreen)).transform.parent.gameObject.SetActive(true));
		}

		public static GameObject Box(GameObject parent, string name, Vector3 position, Vector3 size, bool trigger)
		{
			GameObject go = Scenes.Child(parent, name);
			go.transform.position = position;
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = size;
			box.isTrigger = trigger;
			return go;
		}

		public static GameObject Platform(GameObject root, string name, float fromX, float toX)
		{
			GameObject go = Box(root, name, new Vector3((fromX + toX) / 2f, -0.5f, 0), new Vector3(toX - fromX, 1, 4), false);
			Rigidbody body = go.AddComponent<Rigidbody>();
			body.isKinematic = true;
			go.AddComponent<Wall>().movementSpeed = 6f;
			return go;
		}

		static TweenScale ScaleTween(GameObject holder, float to)
		{
			TweenScale tween = holder.AddComponent<TweenScale>();
			tween.to = Vector3.one * to;
			tween.duration = 0.2f;
			tween.enabled = false;
			return tween;
		}

		static GameObject flyingStar;

		/// <summary>A star, with the flying star the HUD counts in when it is collected.</summary>
		static void Star(GameObject root, int i, float x, float y)
		{
			if (flyingStar == null)
			{
				Engine.BuildingAssets = true;
				flyingStar = new GameObject("flyingStar");
				Engine.BuildingAssets = false;
			}
			GameObject star = Box(root, "star" + i, new Vector3(x, y, 0), Vector3.one, true);
			star.AddComponent<Collection>().collectedPrefab = flyingStar;
		}

		/// <summary>A level (the second opens with an intro and has a ball smash tip up in the air at x 10): start at x 0, a jump tip at 3, a fog volume over the first gap and a white light volume overlapping it from 28 to 36, platforms to x 60 with gaps at 24 to 27 and 40 to 43, two stars up high at 19 and 21 that only a magnet reaches, the checkpoint at 30 between them, the finish at 55 (to the win screen; the second's to the replay screen first).</summary>
		internal static void Build(bool intro)
		{
			GameObject root = Scenes.Root("Level");
			GameObject start = Scenes.Child(root, "LevelStart");
			start.transform.position = new Vector3(0, 1, 0);
			start.AddComponent<Level>();

			Platform(root, "platformA", -5, 24);
			Platform(root, "platformB", 27, 40);
			Platform(root, "platformC", 43, 60);
			for (int i = 0; i < 5; i++)
			{
				Star(root, i, 6 + 3 * i, 1);
			}
			Star(root, 5, 19, 4);
			Star(root, 6, 21, 4);
			Box(root, "keyHigh", new Vector3(12, 5, 0), Vector3.one, true).AddComponent<Collectable>();
			Box(root, "key", new Vector3(20, 1, 0), Vector3.one, true).AddComponent<Collectable>();

			Box(root, "jumpTip", new Vector3(3, 1, 0), new Vector3(1, 6, 4), true).AddComponent<TipTrigger>().screenName = "TipJumpMenu";
			root.AddComponent<RenderManager>();
			RenderSettingsVolume fog = Box(root, "fogVolume", new Vector3(26, 0, 0), new Vector3(10, 12, 4), true).AddComponent<RenderSettingsVolume>();
			fog.fog = true;
			fog.fogDensity = 0.5f;
			fog.ambientLight = Color.red;
			Box(root, "lightVolume", new Vector3(32, 0, 0), new Vector3(8, 12, 4), true).AddComponent<RenderSettingsVolume>().ambientLight = Color.white;
			Box(root, "checkpoint", new Vector3(30, 1, 0), new Vector3(1, 6, 4), true).AddComponent<Checkpoint>();
			Box(root, "boundary", new Vector3(30, -20, 0), new Vector3(200, 4, 20), true).AddComponent<LevelBoundary>();
			LevelContinued finish = Box(root, "finish", new Vector3(55, 1, 0), new Vector3(1, 6, 4), true).AddComponent<LevelContinued>();
			finish.isLevelEnd = true;
			finish.nextSceneName = intro ? "ReplayMenu" : "WinMenu";

			if (intro)
			{
				Scenes.Child(root, "intro").AddComponent<LevelIntro>().startEffect = Scenes.Child(root, "introEffect");
				Box(root, "smashTip", new Vector3(10, 4, 0), new Vector3(1, 3, 4), true).AddComponent<BasicTip>();
			}
			Hero(root, start.transform.position);
			Scenes.Fades(root);
			root.SetActive(true);
		}

		/// <summary>The hero with its children (the magnet off, on a kinematic body of its own so its touches are not the hero's), its tweens at the level start, and the camera following it.</summary>
		public static Player Hero(GameObject root, Vector3 position)
		{
			GameObject player = Scenes.Child(root, "Player");
			player.transform.position = position;
			player.AddComponent<Rigidbody>();
			player.AddComponent<SphereCollider>().radius = 0.5f;
			Player hero = player.AddComponent<Player>();
			hero.animRoot = Scenes.Child(player, "animRoot").transform;
			hero.anim = Scenes.Child(hero.animRoot.gameObject, "anim").AddComponent<Animator>();
			hero.body = Scenes.Child(player, "body").transform;
			hero.sideCamAnchor = Scenes.Child(player, "sideCamAnchor").transform;
			hero.movementSpeed = 1f;
			hero.jumpForce = 10f;
			hero.jumpClip = new AudioClip { name = "jump" };
			MenuScenes.Hat(hero.body.gameObject);
			GameObject magnet = Scenes.Child(player, "magnet", typeof(Rigidbody));
			magnet.GetComponent<Rigidbody>().isKinematic = true;
			hero.magnet = magnet.AddComponent<Magnet>();
			magnet.GetComponent<SphereCollider>().isTrigger = true;
			magnet.SetActive(false);
			GameObject tweens = Scenes.Child(player, "tweens");
			hero.expandTween = ScaleTween(tweens, 1.2f);
			hero.shrinkTween = ScaleTween(tweens, 0.8f);
			hero.pancakeTween = ScaleTween(tweens, 0.5f);
			hero.springyTween = ScaleTween(tweens, 1.3f);
			hero.stretchyTween = ScaleTween(tweens, 1.1f);
			hero.stretchVerticalTween = ScaleTween(tweens, 1.4f);

			GameObject camera = Scenes.Child(root, "Main Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			camera.AddComponent<GameFollowCamera>().target = hero.sideCamAnchor;
			return hero;
		}
	}
}
