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

		/// <summary>Full screens that fade through a "spotlight" effect.</summary>
		static readonly string[] fadeScreens = { "IntroMenu", "MainMenu", "LevelSelectMenu", "PreGameMenu" };

		static Prefabs prefabs;

		public static void Register()
		{
			prefabs = new Prefabs();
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
			Engine.RegisterScene(Boot.FirstScene, BuildBoot);
			HyperspaceScenes.Register();
		}

		/// <summary>The first scene: every spawner with its prefab, and the intro screen.</summary>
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

		/// <summary>A screen from its controller: each empty UI field gets a child of that field's name with that component.</summary>
		public static ScreenController BuildScreen(Type controllerType, string name)
		{
			GameObject root = Root(name);
			ScreenController controller = (ScreenController)root.AddComponent(controllerType);
			FillWidgets(root, controller, 2);
			if (fadeScreens.Contains(name))
			{
				GameObject fade = Child(root, "spotlight");
				ScreenFade screenFade = fade.AddComponent<ScreenFade>();
				screenFade.startEffect = Child(fade, "startEffect");
				screenFade.endEffect = Child(fade, "endEffect");
			}
			root.SetActive(true);
			return controller;
		}

		/// <summary>Gives each empty UI field of the component a widget; the widgets made get theirs, depth levels down.</summary>
		static void FillWidgets(GameObject parent, Component component, int depth)
		{
			foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (field.GetValue(component) == null)
				{
					object made = MakeWidget(parent, field.Name, field.FieldType);
					if (made != null)
					{
						field.SetValue(component, made);
						if (made is Component widget && depth > 0 && !(made is Transform))
						{
							FillWidgets(widget.gameObject, widget, depth - 1);
						}
					}
				}
			}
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
			if (type == typeof(UIButton))
			{
				child.AddComponent<BoxCollider>();
				child.AddComponent<UISprite>();
			}
			return child.AddComponent(type);
		}
	}
}
