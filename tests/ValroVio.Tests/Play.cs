using System;
using System.IO;
using System.Linq;
using Host;
using Soomla.Store;
using UnityEngine;
using ValroVio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValroVio.Tests
{
	/// <summary>Starts the game as the host does, in a data folder of its own, and plays it as a player would.</summary>
	public static class Play
	{
		public static string NewData()
		{
			string path = Path.Combine(Path.GetTempPath(), "valrovio-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			return path;
		}

		public static void StartToMainMenu(string data)
		{
			Boot.Start(data);
			Until(() => ScreenManager.CurrentScreen == "MainMenu" && UnityEngine.Object.FindObjectOfType<MainMenu>() != null);
			Engine.Step();
		}

		public static void Until(Func<bool> condition, int maxFrames = 3000)
		{
			Assert.True(Boot.RunUntil(condition, maxFrames), "waited in vain; log: " + string.Join("\n", Engine.Log.TakeLast(20)));
		}

		/// <summary>Clicks a button the player sees and can touch: a frame has shown it.</summary>
		public static void Click(string button)
		{
			Engine.Step();
			StringWriter said = new StringWriter();
			Device.Run("click " + button, said);
			Assert.Equal("", said.ToString());
		}

		public static void Do(string command)
		{
			Device.Run(command, TextWriter.Null);
		}

		public static T Screen<T>() where T : ScreenController
		{
			return UnityEngine.Object.FindObjectOfType<T>();
		}

		/// <summary>From the main menu of a new install to level select.</summary>
		public static LevelSelectMenu ToLevelSelect(string data)
		{
			StartToMainMenu(data);
			Click("startButton");
			Until(() => Screen<LevelSelectMenu>() != null);
			Engine.Step(2);
			return Screen<LevelSelectMenu>();
		}

		/// <summary>Through level select and pre-game (choosing the boost, which the first pre-game's tutorial holds to the shield) into a running level, tutorials off as the settings offer unless on is asked.</summary>
		public static void ToLevel(string data, string level, string boostButton = "shieldButton", bool tutorials = false)
		{
			ToLevelSelect(data);
			GameManager.Singleton.EnableTutorials = tutorials;
			Click(level);
			Until(() => Screen<PreGameMenu>() != null);
			Engine.Step(2);
			Click(boostButton);
			Click("playButton");
			Until(() => GameManager.Singleton.State == GameManager.GameState.Started && Player.Singleton != null && Player.Singleton.gameObject.activeSelf);
		}

		/// <summary>From the main menu of a new install, tutorials off, a level loaded by the host's level command (its layout from the given seed, if any).</summary>
		public static void LoadLevel(string level, int? seed = null)
		{
			StartToMainMenu(NewData());
			GameManager.Singleton.EnableTutorials = false;
			Do("level " + level + " " + seed);
		}

		/// <summary>A level loaded as level select would, until its run has started.</summary>
		public static Player StartLevel(string level)
		{
			LoadLevel(level);
			Until(() => GameManager.Singleton.State == GameManager.GameState.Started, 1500);
			return Player.Singleton;
		}

		/// <summary>Pauses the run and restarts the level from the pause menu.</summary>
		public static void Restart()
		{
			Do("press Pause");
			Until(() => Screen<PauseMenu>() != null);
			Click("restartButton");
		}

		/// <summary>Runs until the hero has run past x.</summary>
		public static void RunTo(float x)
		{
			Until(() => Player.Singleton.transform.position.x >= x, 1000);
		}

		/// <summary>Jumps both gaps of a runner level and runs to its finish, until the screen it leads to shows.</summary>
		public static void WinLevel1(string endScreen = "WinMenu")
		{
			RunTo(22.5f);
			Do("tap");
			RunTo(38.5f);
			Do("tap");
			Until(() => UnityEngine.Object.FindObjectsOfType<ScreenController>().Any(s => s.name == endScreen));
			Engine.Step(2);
		}

		public static int Balance(string itemId)
		{
			return StoreInventory.GetItemBalance(itemId);
		}

		public static string[] Errors()
		{
			return Engine.Log.Where(l => l.StartsWith("Exception") || l.StartsWith("Error")).ToArray();
		}
	}
}
