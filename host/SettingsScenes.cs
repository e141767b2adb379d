// The settings area's scenes: the intro cinematic with its fades, the hyperspace cinematic, the tutorial and tip screens the game pushes, the level preview, and a runner level with its song, a sound on the path and a tutorial step.
using UnityEngine;
using ValroVio;

namespace Host
{
	public static class SettingsScenes
	{
		public const string TutorialLevel = "TutorialLevel";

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
			Engine.RegisterScene(TutorialLevel, BuildTutorialLevel);
			if (!Engine.HasScene("HyperspaceCinematic"))
			{
				Engine.RegisterScene("HyperspaceCinematic", BuildHyperspaceCinematic);
			}
		}

		/// <summary>The intro cinematic with its fades: the white one only ever closes it, so it has no start effect.</summary>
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
				screenFade.startEffect = fadeName == "spiral" ? Scenes.Child(fade, "startEffect") : null;
				screenFade.endEffect = Scenes.Child(fade, "endEffect");
				fade.SetActive(true);
			}
		}

		/// <summary>The hyperspace cinematic opens from the intro's white: a fade with a start effect only.</summary>
		static void BuildHyperspaceCinematic()
		{
			GameObject root = Scenes.Root("HyperspaceCinematic");
			GameObject fade = Scenes.Child(root, "fadeWhite");
			fade.AddComponent<ScreenFade>().startEffect = Scenes.Child(fade, "startEffect");
			root.SetActive(true);
		}

		static void BuildLevelPreview()
		{
			LevelPreviewMenu preview = (LevelPreviewMenu)Scenes.BuildScreen(typeof(LevelPreviewMenu), "LevelPreviewMenu");
			preview.levelPreviews = new[] { Scenes.Child(preview.gameObject, "level1Preview").AddComponent<UISprite>(), Scenes.Child(preview.gameObject, "level2Preview").AddComponent<UISprite>() };
			preview.youtubeVideoIds = new[] { "level1video", "level2video" };
		}

		/// <summary>A runner level with its song, which waits for the run to start and plays while the level is loaded, a whoosh sounding on the path at 10, and a tutorial step at 14 to 18 that stops the run when the hero jumps in it and ends at a swipe.</summary>
		static void BuildTutorialLevel()
		{
			RunnerLevels.Build(false);
			GameObject root = GameObject.Find("Level");
			RunnerLevels.Box(root, "whoosh", new Vector3(10, 3, 0), new Vector3(1, 10, 4), true).AddComponent<SoundTrigger>().sound = new AudioClip { name = "whoosh" };
			RunnerLevels.Box(root, "tutorialStep", new Vector3(16, 3, 0), new Vector3(4, 10, 4), true).AddComponent<TutorialStep>();
			GameObject music = Scenes.Root("Music");
			music.AddComponent<AudioSource>().clip = new AudioClip { name = "tutorialSong" };
			BackgroundMusic song = music.AddComponent<BackgroundMusic>();
			song.persistAcrossScene = TutorialLevel;
			song.waitForGameStart = true;
			music.SetActive(true);
		}
	}
}
