using Object = UnityEngine.Object;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace ValroVio.Tests
{
	public class HyperspaceFormationTests
	{
		[Fact]
		public void TheBossFormationsOctopusAndSnakeFightAndTheOctopusFiresAgainAfterARestart()
		{
			Play.StartToMainMenu(Play.NewData());
			GameManager.Singleton.EnableTutorials = false;
			Device.Run("level " + HyperspaceScenes.HyperspaceBoss, TextWriter.Null);
			Play.Until(() => InkShots() > 0, 1500);
			Snake snake = Object.FindObjectOfType<Snake>();
			float sway = snake.segments[1].Offset;
			Engine.Step(10);
			Assert.NotEqual(sway, snake.segments[1].Offset);
			Play.Do("press Pause");
			Play.Until(() => Play.Screen<PauseMenu>() != null);
			Play.Click("restartButton");
			Play.Until(() => GameManager.Singleton.State == GameManager.GameState.Started && InkShots() == 0);
			Play.Until(() => InkShots() > 0, 1500);
			Assert.Empty(Play.Errors());
		}

		static int InkShots()
		{
			return Object.FindObjectsOfType<Projectile>().Count(p => p.name.StartsWith("inkShot") && p.gameObject.activeInHierarchy);
		}
	}
}
