// The prefabs the boot scene's spawners instantiate, with their fields set as a designer would set them. Built as assets: they never run until cloned.
using UnityEngine;
using ValroVio;

namespace Host
{
	/// <summary>
	/// The fields are readonly, so each manager prefab is created exactly once, in the constructor,
	/// and shared by everything that holds this instance.
	/// </summary>
	public class Prefabs
	{
		public readonly GameManager gameManager;
		public readonly LevelManager levelManager;
		public readonly AchievementManager achievementManager;
		public readonly AccessoriesManager accessoriesManager;
		public readonly AdManager adManager;
		public readonly AnalyticsManager analyticsManager;
		public readonly DailyChallengeManager dailyChallengeManager;
		public readonly LeaderboardManager leaderboardManager;
		public readonly LoadingIndicator loadingIndicator;

		public Prefabs()
		{
			// The finally block clears the flag even if a step throws, so objects created later
			// are not built as assets by mistake.
			Engine.BuildingAssets = true;
			try
			{
				gameManager = new GameObject("GameManager").AddComponent<GameManager>();
				gameManager.comboBonus = 10;
				gameManager.freeSpinMultiplier = 5;
				// The boost energy array holds five entries, each set to 5.
				gameManager.boostEnergyRequired = new int[] { 5, 5, 5, 5, 5 };

				levelManager = new GameObject("LevelManager").AddComponent<LevelManager>();
				// level2 names level1 as its requirement, while level1 has an empty requirement.
				// With stars = 5, the bronze, silver and gold requirements come out as 1, 2 and 5.
				AddLevel(levelManager.gameObject, "level1", "Level 1", "", 5);
				AddLevel(levelManager.gameObject, "level2", "Level 2", "level1", 5);

				achievementManager = new GameObject("AchievementManager").AddComponent<AchievementManager>();
				accessoriesManager = new GameObject("AccessoriesManager").AddComponent<AccessoriesManager>();
				// The "none" bundle has an empty store id, so it gets no accessory. Each of the
				// other three bundles gets exactly one hat.
				AddBundle(accessoriesManager.gameObject, "none", "", 0);
				AddBundle(accessoriesManager.gameObject, "radar", StorePackages.HAT_RADAR_ID, 1);
				AddBundle(accessoriesManager.gameObject, "cowboy", StorePackages.HAT_COWBOY_ID, 1);
				AddBundle(accessoriesManager.gameObject, "samurai", StorePackages.HAT_SAMURAI_ID, 2);
				adManager = new GameObject("AdManager").AddComponent<AdManager>();
				analyticsManager = new GameObject("AnalyticsManager").AddComponent<AnalyticsManager>();
				dailyChallengeManager = new GameObject("DailyChallengeManager").AddComponent<DailyChallengeManager>();
				leaderboardManager = new GameObject("LeaderboardManager").AddComponent<LeaderboardManager>();
				loadingIndicator = new GameObject("LoadingIndicator").AddComponent<LoadingIndicator>();
				// This call runs inside the try block while the asset flag is still set. The
				// achievement and reward components it adds therefore belong to these prefabs.
				MetaScenes.AddPrefabData(this);
			}
			finally
			{
				Engine.BuildingAssets = false;
			}
		}

		/// <summary>
		/// Unlike levels, each bundle is a child GameObject of the manager. Its accessories start
		/// as an empty array and are replaced by a one-hat array only when the store id is not
		/// empty.
		/// </summary>
		static void AddBundle(GameObject manager, string id, string storeId, float bonus)
		{
			GameObject go = new GameObject(id);
			go.transform.SetParent(manager.transform, false);
			AccessoryBundle bundle = go.AddComponent<AccessoryBundle>();
			bundle.id = id;
			bundle.storeId = storeId;
			bundle.displayName = id;
			bundle.bonus = bonus;
			// Every bundle gets the Magnet bonus type. The bonus values passed in are 0, 1, 1 and
			// 2.
			bundle.bonusType = Powerup.PowerupType.Magnet;
			bundle.accessories = new Accessory[0];
			if (storeId != "")
			{
				Accessory hat = new GameObject(id + "Hat").AddComponent<Accessory>();
				hat.transform.SetParent(go.transform, false);
				hat.type = Accessory.AccessoryType.Hat;
				hat.modelPrefab = new GameObject(id + "Model").transform;
				bundle.accessories = new[] { hat };
			}
		}

		static void AddLevel(GameObject manager, string id, string displayName, string requirement, int stars)
		{
			LevelDescription level = manager.AddComponent<LevelDescription>();
			level.levelId = id;
			level.displayName = displayName;
			level.requirementLevelId = requirement;
			level.collectableCount = 2;
			level.bronzeStarRequirement = 1;
			// Integer division rounds down, so stars = 5 gives a silver requirement of 2.
			level.silverStarRequirement = stars / 2;
			level.goldStarRequirement = stars;
		}
	}
}
