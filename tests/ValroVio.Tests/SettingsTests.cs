using System.Linq;
using DarkTonic.MasterAudio;
using FluffyUnderware.Curvy;
using FluffyUnderware.Curvy.Examples;
using Host;
using SmartLocalization;
using UnityCloud;
using UnityEngine;
using Xunit;

namespace ValroVio.Tests
{
	public class SettingsTests
	{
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
			UICamera.Notify(Find<ScreenController>(screen).transform.Find("closeButton").gameObject, "OnClick", null);
			Engine.Step(20);
		}

		/// <summary>A player stand-in for trigger volumes: a collider with the Player script, never woken.</summary>
		static Collider NewPlayer()
		{
			GameObject go = Scenes.Root("Player");
			go.AddComponent<Player>();
			Player.Singleton = go.GetComponent<Player>();
			return go.AddComponent<BoxCollider>();
		}

		[Fact]
		public void SettingsKeepVolumesAndTutorialsAndOpenTheirScreens()
		{
			string data = Play.NewData();
			Play.StartToMainMenu(data);
			OpenSettings();
			Assert.Equal(1f, Find<UISlider>("musicVolume").value);
			Device.Run("slide musicVolume 0.3", System.IO.TextWriter.Null);
			Assert.Equal(0.3f, MasterAudio.PlaylistMasterVolume);
			Find<UISlider>("sfxVolume").value = 0.6f;
			Find<UIToggle>("tutorialToggle").value = true;
			Play.Click("tutorialToggle");
			Assert.False(GameManager.Singleton.EnableTutorials);
			Play.Click("restoreButton");
			foreach (string screen in new[] { "LanguageMenu", "CreditsMenu", "SupportMenu" })
			{
				Play.Click(screen.Replace("Menu", "Button").ToLower().Replace("button", "Button"));
				Engine.Step(2);
				Assert.Equal(screen, ScreenManager.CurrentScreen);
				Close(screen);
				Assert.Equal("SettingsMenu", ScreenManager.CurrentScreen);
			}
			Close("SettingsMenu");
			Assert.Equal("MainMenu", ScreenManager.CurrentScreen);
			Assert.Empty(Play.Errors());

			Play.StartToMainMenu(data);
			Assert.False(GameManager.Singleton.EnableTutorials);
			OpenSettings();
			Assert.Equal(0.3f, Find<UISlider>("musicVolume").value);
			Assert.Equal(0.6f, MasterAudio.PersistentAudioSettings.MixerVolume);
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
			Assert.Contains(Engine.Log, l => l.Contains("language de is not supported"));
			Assert.Equal("Level 1", LanguageManager.Instance.GetTextValue("Level 1"));
			Engine.Step(20);
			Play.Click("languageButton");
			Engine.Step(2);
			Play.Click("spanishButton");
			Engine.Step(20);
			Assert.Equal("Nivel 1", LanguageManager.Instance.GetTextValue("Level 1"));
			Assert.Equal("SettingsMenu", ScreenManager.CurrentScreen);

			Play.StartToMainMenu(data);
			Assert.Equal("Nivel 1", LanguageManager.Instance.GetTextValue("Level 1"));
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
			Play.Click("supportButton");
			Play.Click("privacyButton");
			Assert.Equal(new[] { "OpenURL: http://www.studio.example", "OpenURL: mailto:support@gamestudio.example", "OpenURL: http://www.gamestudio.example/privacy" },
				Engine.Log.Where(l => l.StartsWith("OpenURL")));
		}

		[Fact]
		public void IntroCinematicLoadsHyperspaceFirstAndLevelSelectLater()
		{
			string data = Play.NewData();
			Play.StartToMainMenu(data);
			Engine.LoadScene("IntroCinematic");
			Assert.True(Boot.RunUntil(() => Application.loadedLevelName == "HyperspaceCinematic", 300));
			Assert.Equal(1, PlayerPrefs.GetInt("CompletedCinematic"));

			Play.StartToMainMenu(data);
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
			EventManager.OnCompletedStartFade += () => completed++;
			Engine.Step(60);
			Assert.True(completed > 0);
			Assert.False(Find<ScreenFade>("spotlight").startEffect.activeSelf);
		}
	}
}
