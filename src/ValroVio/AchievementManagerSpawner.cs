/*
 * Creates the persistent achievement manager from a prefab when none exists and additively loads
 * the notification scene; the static flag keeps that scene load to once per run.
 */
using UnityEngine;

namespace ValroVio
{
	public class AchievementManagerSpawner : MonoBehaviour
	{
		static bool loadedAchievementNotif = false;

		public AchievementManager amPrefab;
		
		void Awake()
		{
			if (AchievementManager.Singleton == null)
			{
				AchievementManager.Singleton = Instantiate(this.amPrefab) as AchievementManager;
				DontDestroyOnLoad(AchievementManager.Singleton.gameObject);

				if (!loadedAchievementNotif)
				{
					Application.LoadLevelAdditive("AchievementNotification");
					loadedAchievementNotif = true;
				}
			}
		}
	}
}
