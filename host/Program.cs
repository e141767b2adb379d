// The start command: boots the game, runs it to the main menu and shows it, then takes the player's commands from standard input until it ends.
using System;
using System.IO;
using UnityEngine;
using ValroVio;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string data = args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), "data");
			Boot.Start(data);
			if (!Boot.RunUntil(() => ScreenManager.CurrentScreen == "MainMenu" && UnityEngine.Object.FindObjectOfType<MainMenu>() != null))
			{
				Console.WriteLine("the main menu did not come up");
				return 1;
			}
			Engine.Step();
			Console.Write(Device.Show());
			string line;
			while ((line = Console.ReadLine()) != null && Device.Run(line, Console.Out))
			{
			}
			return 0;
		}
	}
}
