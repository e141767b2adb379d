// The settings area's scenes: the intro cinematic with its fades, the hyperspace cinematic, the tutorial and tip screens the game pushes, and the level preview.
using UnityEngine;
using ValroVio;

namespace Host
{
	public static class SettingsScenes
	{
		/// <summary>Screens the game pushes by name that a TipMenu shows: the mechanic tutorials, the keys tutorials of the host's levels and the level tips.</summary>
		public static readonly string[] TipScreens =
		{
			"HowToBoostMenu", "HowToJetpackMenu", "HowToGravityBootsMenu", "HowToGliderMenu", "HowToCannonMenu", "HowToSwimMenu", "HowToVehicleMenu", "HowToSuperWeaponMenu",
			"HowToKeysMenu01", "HowToKeysMenu02", "TipJumpMenu",
		};

		public static void Register()
		{
			foreach (string tip in TipScreens)
			{
				string name = tip;
				Engine.RegisterScene(name, () => Scenes.BuildScreen(typeof(TipMenu), name));
			}
			Engine.RegisterScene("IntroCinematic", BuildIntroCinematic);
			Engine.RegisterScene("LevelPreviewMenu", BuildLevelPreview);
			if (!Engine.HasScene("HyperspaceCinematic"))
			{
				Engine.RegisterScene("HyperspaceCinematic", () => Scenes.Root("HyperspaceCinematic").SetActive(true));
			}
		}

		static void BuildIntroCinematic()
		{
			ScreenController intro = Scenes.BuildScreen(typeof(IntroCinematicMenu), "IntroCinematic");
			((IntroCinematicMenu)intro).delaySeconds = 3f;
			foreach (string fadeName in new[] { "fadeWhite", "spiral" })
			{
				GameObject fade = Scenes.Child(intro.gameObject, fadeName);
				fade.SetActive(false);
				ScreenFade screenFade = fade.AddComponent<ScreenFade>();
				screenFade.autoStart = false;
				screenFade.startEffect = Scenes.Child(fade, "startEffect");
				screenFade.endEffect = Scenes.Child(fade, "endEffect");
				fade.SetActive(true);
			}
		}

		static void BuildLevelPreview()
		{
			LevelPreviewMenu preview = (LevelPreviewMenu)Scenes.BuildScreen(typeof(LevelPreviewMenu), "LevelPreviewMenu");
			preview.levelPreviews = new[] { Scenes.Child(preview.gameObject, "level1Preview").AddComponent<UISprite>(), Scenes.Child(preview.gameObject, "level2Preview").AddComponent<UISprite>() };
			preview.youtubeVideoIds = new[] { "level1video", "level2video" };
		}
	}
}
