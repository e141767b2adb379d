// The host's scenes: what each scene holds, as a designer would have placed it. The boot scene holds the spawners with their prefabs; one generic builder makes a screen from the controller class whose screen name matches.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using ValroVio;

namespace Host
{
	public static class Scenes
	{
		/// <summary>Screens whose scene name is not their controller's class name.</summary>
		static readonly Dictionary<string, string> screenClasses = new Dictionary<string, string>
		{
			{ "DailyChallenge", "DailyChallengeMenu" },
			{ "Game", "GameInterface" },
			{ "DailyChallengeTokens", "DailyChallengeTokensMenu" },
			{ "IntroCinematic", "IntroCinematicMenu" },
			{ "PurchaseHardMenu", "PurchaseMenu" },
			{ "PurchaseSoftMenu", "PurchaseMenu" },
		};

		/// <summary>Full screens, which hold the "spotlight" and "spiral" fades.</summary>
		static readonly string[] fadeScreens = { "IntroMenu", "MainMenu", "LevelSelectMenu", "PreGameMenu", "WinMenu", "WinBossMenu", "IntroCinematic", "ReplayMenu" };

		public static Prefabs prefabs;

		public static void Register()
		{
			prefabs = new Prefabs();
			MenuScenes.Register();
			RunnerLevels.Register();
			RideLevels.Register();
			Assembly game = typeof(ScreenController).Assembly;
			foreach (Type type in game.GetTypes().Where(t => t.IsSubclassOf(typeof(ScreenController)) && !t.IsAbstract))
			{
				Type screen = type;
				Engine.RegisterScene(type.Name, () => BuildScreen(screen, screen.Name));
			}
			foreach (KeyValuePair<string, string> alias in screenClasses)
			{
				Type type = game.GetType("ValroVio." + alias.Value);
				string name = alias.Key;
				if (type != null)
				{
					Engine.RegisterScene(name, () => BuildScreen(type, name));
				}
			}
			MetaScenes.Register(prefabs);
			Engine.RegisterScene(Boot.FirstScene, BuildBoot);
			SettingsScenes.Register();
			HyperspaceScenes.Register();
		}

		/// <summary>The first scene: every spawner with its prefab, the frame rate setter, and the intro screen.</summary>
		static void BuildBoot()
		{
			GameObject spawners = Root("Spawners");
			spawners.AddComponent<GameManagerSpawner>().gmPrefab = prefabs.gameManager;
			spawners.AddComponent<LevelManagerSpawner>().lmPrefab = prefabs.levelManager;
			spawners.AddComponent<AchievementManagerSpawner>().amPrefab = prefabs.achievementManager;
			spawners.AddComponent<AccessoryManagerSpawner>().amPrefab = prefabs.accessoriesManager;
			spawners.AddComponent<AdManagerSpawner>().amPrefab = prefabs.adManager;
			spawners.AddComponent<AnalyticsManagerSpawner>().amPrefab = prefabs.analyticsManager;
			spawners.AddComponent<DailyChallengeSpawner>().dcPrefab = prefabs.dailyChallengeManager;
			spawners.AddComponent<LeaderboardManagerSpawner>().lmPrefab = prefabs.leaderboardManager;
			spawners.AddComponent<LoadingIndicatorSpawner>().prefab = prefabs.loadingIndicator;
			spawners.AddComponent<TargetFrameRate>();
			spawners.SetActive(true);
			BuildScreen(typeof(IntroMenu), "IntroMenu");
		}

		/// <summary>An inactive root: its scripts wake when it is activated, once its fields are set, as a loaded scene's do.</summary>
		public static GameObject Root(string name)
		{
			GameObject root = new GameObject(name);
			root.SetActive(false);
			return root;
		}

		public static GameObject Child(GameObject parent, string name, params Type[] components)
		{
			GameObject child = new GameObject(name, components);
			child.transform.SetParent(parent.transform, false);
			return child;
		}

		/// <summary>What a screen holds beyond its controller's UI fields, by screen name.</summary>
		public static readonly Dictionary<string, Action<ScreenController>> dressing = new Dictionary<string, Action<ScreenController>>();

		/// <summary>A screen from its controller: each empty UI field gets a child of that field's name with that component.</summary>
		public static ScreenController BuildScreen(Type controllerType, string name)
		{
			GameObject root = Root(name);
			ScreenController controller = (ScreenController)root.AddComponent(controllerType);
			if (dressing.TryGetValue(name, out Action<ScreenController> dress))
			{
				dress(controller);
			}
			Fill(controller);
			StoreScenes.Dress(name, controller);
			if (fadeScreens.Contains(name))
			{
				Fades(root);
			}
			root.SetActive(true);
			return controller;
		}

		/// <summary>Gives each empty UI field of a component a child of that field's name with that component.</summary>
		public static void Fill(Component component)
		{
			foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (field.GetValue(component) == null)
				{
					object made = MakeWidget(component.gameObject, field.Name, field.FieldType);
					if (made != null)
					{
						field.SetValue(component, made);
					}
				}
			}
		}

		/// <summary>A child holding a component of the game's, its own UI fields filled.</summary>
		public static T Widget<T>(GameObject parent, string name) where T : Component
		{
			T made = (T)MakeWidget(parent, name, typeof(T)) ?? Child(parent, name).AddComponent<T>();
			Fill(made);
			return made;
		}

		/// <summary>The screen fades the game names: "spotlight" and "spiral".</summary>
		public static void Fades(GameObject root)
		{
			foreach (string name in new[] { "spotlight", "spiral" })
			{
				GameObject fade = Child(root, name);
				ScreenFade screenFade = fade.AddComponent<ScreenFade>();
				screenFade.startEffect = FadeEffect(fade, "startEffect", true);
				screenFade.endEffect = FadeEffect(fade, "endEffect", false);
			}
		}

		/// <summary>A camera drawing its fade over the screen: a spotlight's hole or a spiral's width tweening between shut (black) and open.</summary>
		static GameObject FadeEffect(GameObject fade, string name, bool opening)
		{
			GameObject effect = Child(fade, name, typeof(Camera));
			TweenPosition centre = effect.AddComponent<TweenPosition>();
			centre.from = centre.to = new Vector3(0.5f, 0.5f, 0);
			TweenScale size = effect.AddComponent<TweenScale>();
			bool spiral = fade.name == "spiral";
			size.from = opening != spiral ? Vector3.zero : Vector3.one;
			size.to = Vector3.one - size.from;
			if (!spiral)
			{
				effect.AddComponent<Spotlight>();
				return effect;
			}
			Spiral draw = effect.AddComponent<Spiral>();
			draw.tweenPos = centre;
			draw.tweenWidth = size;
			draw.tweenGrowth = effect.AddComponent<TweenScale>();
			draw.tweenSpirals = effect.AddComponent<TweenScale>();
			draw.tweenSpirals.from = draw.tweenSpirals.to = new Vector3(0, 1, 1);
			return effect;
		}

		static object MakeWidget(GameObject parent, string name, Type type)
		{
			if (type == typeof(GameObject))
			{
				return Child(parent, name);
			}
			if (type == typeof(Transform))
			{
				return Child(parent, name).transform;
			}
			if (type.IsArray)
			{
				return Array.CreateInstance(type.GetElementType(), 0);
			}
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.Namespace != null)
			{
				return null;
			}
			GameObject child = Child(parent, name);
			if (type == typeof(UIButton) || type == typeof(UIToggle))
			{
				child.AddComponent<BoxCollider>().isTrigger = true;
				child.AddComponent<UISprite>();
				Child(child, "glow", typeof(UISprite));
			}
			return child.AddComponent(type);
		}
	}
}
