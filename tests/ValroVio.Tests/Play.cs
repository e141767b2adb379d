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
	/// <summary>Starts the game as the host does, in a data folder of its own, and plays it.</summary>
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
			Assert.True(Boot.RunUntil(() => ScreenManager.CurrentScreen == "MainMenu" && UnityEngine.Object.FindObjectOfType<MainMenu>() != null));
			Engine.Step();
		}

		public static void Click(string button)
		{
			Assert.NotNull(Device.FindButton(button));
			Device.Run("click " + button, TextWriter.Null);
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
