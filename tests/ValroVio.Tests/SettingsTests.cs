/*
 * Drives the game through the Host harness (Play, Engine, Device) to check the settings screen and
 * the features around it. It covers volumes and the tutorial toggle surviving a restart, language
 * switching, link buttons, cinematics and fades, tutorial tips that pause the run, fog and light
 * volumes, level music, small library helpers and level previews. Several tests call
 * Play.StartToMainMenu or Play.ToLevel twice with one Play.NewData string, so the second half
 * reads back what the first half saved. Engine.Step and Play.Until advance the game between
 * actions so screen transitions can finish before the next click or assertion.
 */
using System.Linq;
using DarkTonic.MasterAudio;
using Host;
using SmartLocalization;
using UnityCloud;
using UnityEngine;
using Xunit;

namespace ValroVio.Tests
{
	public class SettingsTests
	{
		/// <summary>
		/// Picks the loaded component of type T whose GameObject has this name; First throws
		/// InvalidOperationException when none matches, which fails the test at the lookup.
		/// </summary>
		static T Find<T>(string name) where T : Component
		{
			return Object.FindObjectsOfType<T>().First(c => c.name == name);
		}

		static void OpenSettings()
		{
			Play.Click("settingsButton");
			Engine.Step(2);
		}

		static void Close(string screen)
		{
			// Sends the NGUI OnClick message straight to the screen's child named closeButton, so
			// the right close button is hit even when several screens each have one; the 20 steps
			// let the close transition finish.
			UICamera.Notify(Find<ScreenController>(screen).transform.Find("closeButton").gameObject, "OnClick", null);
			Engine.Step(20);
		}

		[Fact]
		public void SettingsKeepVolumesAndTutorialsAndOpenTheirScreens()
		{
			string data = Play.NewData();
			Play.StartToMainMenu(data);
			OpenSettings();
			Assert.Equal(1f, Find<UISlider>("musicVolume").value);
			// Runs the slider command through Device.Run with its output discarded to
			// TextWriter.Null, then checks that the music slider feeds MasterAudio's playlist
			// volume.
			Device.Run("slide musicVolume 0.3", System.IO.TextWriter.Null);
			Assert.Equal(0.3f, MasterAudio.PlaylistMasterVolume);
			Play.Do("slide sfxVolume 0.6");
			Play.Click("tutorialToggle");
			Assert.False(GameManager.Singleton.EnableTutorials);
			Play.Click("restoreButton");
			foreach (string screen in new[] { "LanguageMenu", "CreditsMenu", "SupportMenu" })
			{
				// Derives the button name from the screen name, e.g. "LanguageMenu" becomes
				// "LanguageButton", then "languagebutton", then "languageButton".
				Play.Click(screen.Replace("Menu", "Button").ToLower().Replace("button", "Button"));
				Engine.Step(2);
				Assert.Equal(screen, ScreenManager.CurrentScreen);
				Close(screen);
				Assert.Equal("SettingsMenu", ScreenManager.CurrentScreen);
			}
			Close("SettingsMenu");
			Assert.Equal("MainMenu", ScreenManager.CurrentScreen);
			Assert.Empty(Play.Errors());

			// Starts again on the same data, so the tutorial flag, both volumes and the two
			// controls must all come back as saved.
			Play.StartToMainMenu(data);
			Assert.False(GameManager.Singleton.EnableTutorials);
			Assert.Equal(0.3f, MasterAudio.PlaylistMasterVolume);
			OpenSettings();
			Assert.False(Find<UIToggle>("tutorialToggle").value);
			Assert.Equal(0.3f, Find<UISlider>("musicVolume").value);
			// The sfx slider set to 0.6 above must reach the mixer volume, and the jump sound in
			// level1 must later play at that volume.
			Assert.Equal(0.6f, MasterAudio.PersistentAudioSettings.MixerVolume);

			Play.ToLevel(data, "level1");
			Play.RunTo(5);
			Play.Do("tap");
			Assert.Equal("jump", MasterAudio.LastPlayedSound);
			Assert.Equal(0.6f, MasterAudio.LastPlayedVolume);
		}

		[Fact]
		public void LanguageButtonSwitchesTextsAndIsAppliedAtTheNextStart()
		{
			string data = Play.NewData();
			Play.StartToMainMenu(data);
			Assert.Equal("Level 1", LanguageManager.Instance.GetTextValue("Level 1"));
			OpenSettings();
			Play.Click("languageButton");
			Engine.Step(2);
			Play.Click("germanButton");
			// Choosing German only logs that it is unsupported; texts stay English until Spanish
			// is picked.
			Assert.Contains(Engine.Log, l => l.Contains("language de is not supported"));
			Assert.Equal("Level 1", LanguageManager.Instance.GetTextValue("Level 1"));
			Engine.Step(20);
			Play.Click("languageButton");
			Engine.Step(2);
			Play.Click("spanishButton");
			Engine.Step(20);
			Assert.Equal("Nivel 1", LanguageManager.Instance.GetTextValue("Level 1"));
			Assert.Equal("SettingsMenu", ScreenManager.CurrentScreen);

			Play.ToLevel(data, "level1");
			Assert.Equal("Nivel 1", LanguageManager.Instance.GetTextValue("Level 1"));
			Play.WinLevel1();
			Play.Until(() => Device.FindButton("menuButton") != null);
			Play.Click("menuButton");
			Play.Until(() => Play.Screen<LevelSelectMenu>() != null);
			Engine.Step(2);
			Play.Until(() => Device.FindButton("achievementsButton") != null);
			Play.Click("achievementsButton");
			Play.Until(() => Play.Screen<AchievementsMenu>() != null);
			Engine.Step();
			// Spanish must also reach screens opened after the level is won, such as the
			// achievement descriptions.
			Assert.Contains("label description: Gana una medalla de oro", Device.Show());
		}

		[Fact]
		public void CreditsAndSupportOpenTheirLinks()
		{
			Play.StartToMainMenu(Play.NewData());
			OpenSettings();
			Play.Click("creditsButton");
			Engine.Step(2);
			Play.Click("websiteButton");
			Close("CreditsMenu");
			Play.Click("supportButton");
			Engine.Step(2);
			// The first supportButton click opens the support screen, and the second, on that
			// screen, adds the mail entry to the log.
			Play.Click("supportButton");
			Play.Click("privacyButton");
			// Assert.Equal on the filtered log checks the exact count and order of the three
			// OpenURL entries.
			Assert.Equal(new[] { "OpenURL: http://www.studio.example", "OpenURL: mailto:support@gamestudio.example", "OpenURL: http://www.gamestudio.example/privacy" },
				Engine.Log.Where(l => l.StartsWith("OpenURL")));
		}

		[Fact]
		public void IntroCinematicLoadsHyperspaceFirstAndLevelSelectLater()
		{
			string data = Play.NewData();
			Play.StartToMainMenu(data);
			Engine.LoadScene("IntroCinematic");
			// RunUntil's second argument bounds the wait; a cinematic played to the end must load
			// the hyperspace scene, clear the white fade and store CompletedCinematic as 1.
			Assert.True(Boot.RunUntil(() => Application.loadedLevelName == "HyperspaceCinematic", 300));
			Assert.True(Boot.RunUntil(() => !Find<ScreenFade>("fadeWhite").startEffect.activeSelf, 100));
			Assert.Equal(1, PlayerPrefs.GetInt("CompletedCinematic"));

			Play.StartToMainMenu(data);
			// With the cinematic already completed, skipping starts the spiral end effect and
			// leads to level select instead.
			Engine.LoadScene("IntroCinematic");
			Engine.Step(2);
			Play.Click("skipButton");
			Assert.True(Find<ScreenFade>("spiral").endEffect.activeSelf);
			Assert.True(Boot.RunUntil(() => Application.loadedLevelName == "LevelSelectMenu", 100));
		}

		[Fact]
		public void StartFadeHidesItsEffectAndIsReported()
		{
			int completed = 0;
			Play.StartToMainMenu(Play.NewData());
			// The handler is added after the start and before stepping, so the counter only sees
			// fades that end during the 60 steps.
			EventManager.OnCompletedStartFade += () => completed++;
			Assert.Equal(Color.black, GL.LastColor);
			Engine.Step(60);
			Assert.True(completed > 0);
			Assert.False(Find<ScreenFade>("spotlight").startEffect.activeSelf);
			// The fade starts fully black and must end at alpha 0, with its start effect hidden.
			Assert.Equal(0f, GL.LastColor.a);
		}

		[Fact]
		public void MechanicTutorialShowsOnceAcrossStartsAndItsTipPausesTheRun()
		{
			string data = Play.NewData();
			Play.ToLevel(data, "level1", tutorials: true);
			foreach (string tip in new[] { "TipJumpMenu", "HowToBoostMenu", "HowToKeysMenu01" })
			{
				Play.Until(() => ScreenManager.CurrentScreen == tip);
				Play.Click("continueButton");
				// The first continue click, made straight away, is ignored: the tip stays open and
				// time stays frozen until the 40 steps pass and the second click closes it.
				Assert.Equal(tip, ScreenManager.CurrentScreen);
				Assert.Equal(0f, Time.timeScale);
				Engine.Step(40);
				Play.Click("continueButton");
			}
			// After the three tips the hero has to be between x 19 and 20, which shows the tips
			// paused the run rather than letting it advance.
			Assert.InRange(Player.Singleton.transform.position.x, 19f, 20f);
			Play.Until(() => ScreenManager.CurrentScreen == "Game", 20);
			Assert.True(Time.timeScale > 0f);

			// The second run on the same data shows only the jump tip; by x 20 the later tips have
			// not opened and the screen is still Game.
			Play.ToLevel(data, "level1", tutorials: true);
			Play.Until(() => ScreenManager.CurrentScreen == "TipJumpMenu");
			Engine.Step(40);
			Play.Click("continueButton");
			Play.RunTo(20f);
			Assert.Null(GameObject.Find("key"));
			Assert.Equal("Game", ScreenManager.CurrentScreen);
		}

		[Fact]
		public void TipTriggerInALevelOpensItsTipWhileTutorialsAreOn()
		{
			string data = Play.NewData();
			Play.ToLevel(data, "level1");
			Play.RunTo(4);
			Assert.Equal("Game", ScreenManager.CurrentScreen);

			Play.StartToMainMenu(data);
			// The flag is set directly here, so the level's tip trigger is tested on its own,
			// apart from the settings toggle; the tip must open with the hero between x 2 and 4.
			GameManager.Singleton.EnableTutorials = true;
			Play.Click("startButton");
			Play.Until(() => Device.FindButton("level1") != null && Device.FindButton("level1").GetComponent<Collider>().enabled);
			Play.Click("level1");
			Play.Until(() => Play.Screen<PreGameMenu>() != null);
			Engine.Step(2);
			Play.Click("playButton");
			Play.Until(() => Object.FindObjectOfType<TipMenu>() != null);
			Assert.Equal("TipJumpMenu", ScreenManager.CurrentScreen);
			Assert.InRange(Player.Singleton.transform.position.x, 2, 4);
		}

		[Fact]
		public void ATutorialStepStopsTheRunWhenTheHeroJumpsInItAndASwipeEndsIt()
		{
			Play.StartLevel(SettingsScenes.TutorialLevel);
			Play.RunTo(14.5f);
			Assert.Equal(1f, Time.timeScale);
			Play.Do("tap");
			// A tap inside the tutorial step slows time below 0.1, and the swipe restores it to
			// exactly 1.
			Play.Until(() => Time.timeScale < 0.1f, 20);
			Play.Do("swipe 200 0");
			Assert.Equal(1f, Time.timeScale);

			Play.Until(() => !Player.Singleton.gameObject.activeSelf);
			// After the death and respawn the same tap at x 14.5 must no longer slow the run,
			// which is checked frame by frame for 20 frames.
			Play.Until(() => GameManager.Singleton.State == GameManager.GameState.Started && Player.Singleton.gameObject.activeSelf);
			Play.RunTo(14.5f);
			Play.Do("tap");
			for (int i = 0; i < 20; i++)
			{
				Engine.Step(1);
				Assert.Equal(1f, Time.timeScale);
			}
		}

		[Fact]
		public void RenderVolumeInALevelBlendsFogAndLightInAndBackAndLosingResetsThem()
		{
			Play.ToLevel(Play.NewData(), "level1");
			Color ambient = RenderSettings.ambientLight;
			Assert.False(RenderSettings.fog);
			Play.RunTo(20.5f);
			Engine.Step(3);
			Assert.True(RenderSettings.fog);
			// Three steps into the volume, the fog is only partway in, then it settles at 0.5 with
			// red ambient light.
			Assert.InRange(RenderSettings.fogDensity, 0.01f, 0.49f);
			Engine.Step(20);
			Assert.Equal(0.5f, RenderSettings.fogDensity);
			Assert.True(Color.red == RenderSettings.ambientLight);

			Play.Until(() => !Player.Singleton.gameObject.activeSelf);
			Engine.Step(30);
			// Losing must switch fog off and restore the ambient colour recorded at the level
			// start.
			Assert.False(RenderSettings.fog);
			Assert.True(ambient == RenderSettings.ambientLight);

			Play.Until(() => GameManager.Singleton.State == GameManager.GameState.Started && Player.Singleton.gameObject.activeSelf);
			Play.RunTo(22.5f);
			Play.Do("tap");
			// On the next attempt, the jump at 22.5 carries the hero to 32, where fog is off and
			// the light is white; by 37 the starting ambient is back.
			Play.RunTo(32);
			Engine.Step(20);
			Assert.False(RenderSettings.fog);
			Assert.True(Color.white == RenderSettings.ambientLight);
			Play.RunTo(37);
			Engine.Step(20);
			Assert.True(ambient == RenderSettings.ambientLight);
		}

		[Fact]
		public void TheLevelsSongPlaysFromTheRunsStartUntilTheLevelIsLeftAndASoundPlaysOnThePath()
		{
			Play.LoadLevel(SettingsScenes.TutorialLevel);
			Play.Until(() => Application.loadedLevelName == SettingsScenes.TutorialLevel, 100);
			// Loading the level does not start the song; it only plays once the game state reaches
			// Started.
			Assert.False(BackgroundMusic.currentSource.isPlaying);
			Play.Until(() => GameManager.Singleton.State == GameManager.GameState.Started, 1500);
			Assert.Equal("tutorialSong", BackgroundMusic.currentSource.clip.name);
			Assert.True(BackgroundMusic.currentSource.isPlaying);
			Play.RunTo(10.5f);
			Assert.Equal("whoosh", MasterAudio.LastPlayedSound);
			Assert.Equal(GameObject.Find("whoosh").transform, MasterAudio.LastPlayedTransform);

			Play.Do("press Pause");
			Play.Until(() => Play.Screen<PauseMenu>() != null);
			Assert.True(BackgroundMusic.currentSource.isPlaying);
			Play.Click("menuButton");
			Play.Until(() => Play.Screen<LevelSelectMenu>() != null);
			// Pausing keeps the song playing, but leaving to level select clears currentSource to
			// null.
			Assert.Null(BackgroundMusic.currentSource);
		}

		[Fact]
		public void LibraryPiecesWorkAsTheirCallersUseThem()
		{
			Play.StartToMainMenu(Play.NewData());
			BuildManifestObject manifest = BuildManifestObject.LoadCloudBuildManifest();
			// A freshly loaded manifest is empty; one set value must read back and serialise as a
			// one-key JSON object.
			Assert.Empty(manifest.ToDictionary());
			manifest.SetValue("buildNumber", "7");
			Assert.Equal("7", manifest.GetValue("buildNumber"));
			Assert.Equal("{\"buildNumber\":\"7\"}", manifest.ToJson());

			System.DateTime asked = new System.DateTime(2020, 5, 1, 12, 0, 0);
			UniRatePlayerPrefs.SetDate("UniRateFirstUse", asked);
			// A date stored through UniRatePlayerPrefs must read back equal to the one stored.
			Assert.Equal(asked, UniRatePlayerPrefs.GetDate("UniRateFirstUse"));

		}

		[Fact]
		public void LevelPreviewButtonOpensThePreviewOfItsLevelAndItsVideo()
		{
			Play.ToLevelSelect(Play.NewData());
			Play.Until(() => Device.FindButton("level2Preview") != null);
			Play.Click("level2Preview");
			Engine.Step(2);
			Assert.Equal("LevelPreviewMenu", ScreenManager.CurrentScreen);
			Assert.Equal("Level 2", Play.Screen<LevelPreviewMenu>().levelTitle.text);
			// Only the chosen level's preview opens; no level1 preview sprite is created.
			Assert.DoesNotContain(Object.FindObjectsOfType<UISprite>(), u => u.name == "level1Preview");
			Play.Click("watchButton");
			Assert.Contains("OpenURL: https://www.youtube.com/watch?v=level2video", Engine.Log);
			Play.Click("closeButton");
			Play.Until(() => Play.Screen<LevelPreviewMenu>() == null);
			Assert.Equal("LevelSelectMenu", ScreenManager.CurrentScreen);
		}
	}
}
