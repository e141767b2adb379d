// The achievements, daily challenge and replay scenes as a designer laid them out: the achievement descriptions and daily rewards on the managers' prefabs, the notification popup, the achievement rows, the challenge's milestones and tokens, and the token packs.
using UnityEngine;
using ValroVio;

namespace Host
{
	public static class MetaScenes
	{
		/// <summary>The achievement descriptions and the daily challenge's rewards on their managers' prefabs.</summary>
		public static void AddPrefabData(Prefabs prefabs)
		{
			// Every achievement except the gold-medal one passes -1 as its subtype; that one
			// passes the Gold mastery value cast to int. These five calls give the manager prefab
			// five AchievementDescription components, so BuildAchievements later builds rows
			// achievement0 to achievement4.
			AddAchievement(prefabs.achievementManager, "stars_100", AchievementDescription.Metric.TotalStars, -1, 100, AchievementDescription.Reward.Gems, 5);
			AddAchievement(prefabs.achievementManager, "enemies_10", AchievementDescription.Metric.TotalRunnerEnemiesKilled, -1, 10, AchievementDescription.Reward.Stars, 50);
			AddAchievement(prefabs.achievementManager, "gold_medal", AchievementDescription.Metric.TotalMastery, (int)LevelManager.LevelMastery.Gold, 1, AchievementDescription.Reward.Gems, 10);
			AddAchievement(prefabs.achievementManager, "replay_shared", AchievementDescription.Metric.TotalReplaysShared, -1, 1, AchievementDescription.Reward.Stars, 25);
			AddAchievement(prefabs.achievementManager, "hat_bought", AchievementDescription.Metric.AccessoryPurchased, -1, 1, AchievementDescription.Reward.Gems, 5);
			// These three calls put milestones at distances 100, 250 and 500, so
			// BuildDailyChallenge later builds three sets of milestone, amount and earned objects,
			// indexed 0 to 2.
			AddReward(prefabs.dailyChallengeManager, 100, Reward.RewardType.Stars, 25);
			AddReward(prefabs.dailyChallengeManager, 250, Reward.RewardType.Stars, 50);
			AddReward(prefabs.dailyChallengeManager, 500, Reward.RewardType.Gems, 5);
		}

		/// <summary>
		/// Each call adds one more AchievementDescription component to the manager's own
		/// GameObject. Nothing here checks for a repeated id. The icon name is the id itself, and
		/// both text keys are built from it: "hat_bought" gives "Achievement_hat_bought" and
		/// "Achievement_hat_bought_done".
		/// </summary>
		static void AddAchievement(AchievementManager manager, string id, AchievementDescription.Metric metric, int subtype, int target, AchievementDescription.Reward reward, int amount)
		{
			AchievementDescription desc = manager.gameObject.AddComponent<AchievementDescription>();
			desc.id = id;
			desc.iconName = id;
			desc.description = "Achievement_" + id;
			desc.completedDescription = "Achievement_" + id + "_done";
			desc.metric = metric;
			desc.metricSubtype = subtype;
			desc.targetValue = target;
			desc.reward = reward;
			desc.rewardAmount = amount;
		}

		/// <summary>
		/// Each call adds one more Reward component to the manager's own GameObject. The number of
		/// these components sets how many milestones the daily challenge screen builds.
		/// </summary>
		static void AddReward(DailyChallengeManager manager, int distance, Reward.RewardType type, int amount)
		{
			Reward reward = manager.gameObject.AddComponent<Reward>();
			reward.distance = distance;
			reward.type = type;
			reward.amount = amount;
		}

		/// <summary>
		/// The lambdas capture prefabs, so the achievement and reward counts are read from the
		/// prefab components each time a scene is built. AddPrefabData has already run by then,
		/// because the Prefabs constructor calls it.
		/// </summary>
		public static void Register(Prefabs prefabs)
		{
			Engine.RegisterScene("AchievementNotification", BuildNotification);
			Engine.RegisterScene("AchievementsMenu", () => BuildAchievements(prefabs));
			Engine.RegisterScene("DailyChallenge", () => BuildDailyChallenge(prefabs));
			Engine.RegisterScene("DailyChallengeTokens", BuildTokens);
			Engine.RegisterScene("ReplayMenu", () => Scenes.BuildScreen(typeof(ReplayMenu), "ReplayMenu").gameObject.AddComponent<UIPanel>());
		}

		/// <summary>
		/// Each popup field is wired to a child created right here. Activating the root is the last
		/// step, after all four fields are assigned.
		/// </summary>
		static void BuildNotification()
		{
			GameObject root = Scenes.Root("AchievementNotification");
			root.AddComponent<UIPanel>();
			AchievementPopup popup = root.AddComponent<AchievementPopup>();
			popup.achievementLabel = Scenes.Child(root, "achievementLabel", typeof(UILabel)).GetComponent<UILabel>();
			popup.starsIcon = Scenes.Child(root, "starsIcon", typeof(UISprite)).transform;
			popup.gemsIcon = Scenes.Child(root, "gemsIcon", typeof(UISprite)).transform;
			popup.rewardAmount = Scenes.Child(root, "rewardAmount", typeof(UILabel)).GetComponent<UILabel>();
			root.SetActive(true);
		}

		/// <summary>One row for each achievement the manager holds.</summary>
		static void BuildAchievements(Prefabs prefabs)
		{
			AchievementsMenu menu = (AchievementsMenu)Scenes.BuildScreen(typeof(AchievementsMenu), "AchievementsMenu");
			// The row count comes from the AchievementDescription components on the prefab rather
			// than a fixed number. Each row is only given named children; none of them is assigned
			// to a field of the menu.
			int count = prefabs.achievementManager.GetComponents<AchievementDescription>().Length;
			for (int i = 0; i < count; i++)
			{
				GameObject row = Scenes.Child(menu.achievementRoot.gameObject, "achievement" + i);
				Scenes.Child(row, "description", typeof(UILabel));
				Scenes.Child(row, "icon", typeof(UISprite));
				Scenes.Child(row, "stars");
				Scenes.Child(row, "gems");
				Scenes.Child(row, "rewardAmount", typeof(UILabel));
				// The "amount" label is a child of the progress slider, not of the row.
				GameObject progress = Scenes.Child(row, "progress", typeof(UISlider));
				Scenes.Child(progress, "amount", typeof(UILabel));
			}
		}

		/// <summary>A milestone for each reward and a token for each of the day's tokens.</summary>
		static void BuildDailyChallenge(Prefabs prefabs)
		{
			DailyChallengeMenu menu = (DailyChallengeMenu)Scenes.BuildScreen(typeof(DailyChallengeMenu), "DailyChallenge");
			// For each reward, the three lists get one entry, so index i in rewardMilestones,
			// rewardAmount and earnedRewards all refer to the same reward. With three rewards,
			// each list gains entries 0 to 2.
			int count = prefabs.dailyChallengeManager.GetComponents<Reward>().Length;
			for (int i = 0; i < count; i++)
			{
				menu.rewardMilestones.Add(Scenes.Child(menu.gameObject, "milestone" + i, typeof(UILabel)).GetComponent<UILabel>());
				menu.rewardAmount.Add(Scenes.Child(menu.gameObject, "rewardAmount" + i, typeof(UILabel)).GetComponent<UILabel>());
				menu.earnedRewards.Add(Scenes.Child(menu.gameObject, "earned" + i).transform);
			}
			// The number of token objects comes from the prefab manager's maxTokens, not from the
			// reward count.
			for (int i = 0; i < prefabs.dailyChallengeManager.maxTokens; i++)
			{
				menu.tokens.Add(Scenes.Child(menu.gameObject, "token" + i).transform);
			}
		}

		/// <summary>A button for each token pack.</summary>
		static void BuildTokens()
		{
			ScreenController menu = Scenes.BuildScreen(typeof(DailyChallengeTokensMenu), "DailyChallengeTokens");
			// TokenPacks() is called again on every loop check. Pack i gets packageIndex i, so
			// each button's index matches its position in the returned array.
			for (int i = 0; i < StorePackages.TokenPacks().Length; i++)
			{
				GameObject pack = Scenes.Child(menu.gameObject, "tokenPack" + i, typeof(BoxCollider), typeof(UISprite), typeof(UIButton));
				BuyTokensButton button = pack.AddComponent<BuyTokensButton>();
				button.packageIndex = i;
				// The price and amount labels are children of their pack, and their names carry
				// the same index as the pack.
				button.priceLabel = Scenes.Child(pack, "price" + i, typeof(UILabel)).GetComponent<UILabel>();
				button.amountLabel = Scenes.Child(pack, "amount" + i, typeof(UILabel)).GetComponent<UILabel>();
			}
		}
	}
}
