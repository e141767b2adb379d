using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace ValroVio
{
	public class AchievementDescription : MonoBehaviour
	{
		//unique identifier for achievement information
		public string id;

		//unique name for achievement icon
		public string iconName;

		//user facing achievement description
		public string description;

		//user facing achievement description after the achievement is met
		public string completedDescription;

		//the type of reward to be given when an achievement is met
		public Reward reward;

		//how much the user earns upon completing the achievement
		public int rewardAmount;

		//current progress made towards the achievement	
		public int progress;

		//has the achievement been met
		public bool completed;

		//the type of event that provides progress
		public Metric metric;

		//the subtype of event that provides progress
		public int metricSubtype = -1;

		//target value to evaluate achievement against
		public int targetValue = 1;

		//how to evaluate target against progress
		public MetricComparison comparison = MetricComparison.GreaterThanOrEqual;

		//has the achievement manager already registered this for event handling
		private bool isListening;

		//enum that represents the kinds of things to check against when evaluating the achievement
		public enum Metric
		{
			TotalBoostUpgrades,			
			TotalCollections,
			TotalMastery,
			TotalStars,
			TotalCombos,
			TotalRunnerEnemiesKilled,
			TotalHyperspaceEnemiesKilled,
			TotalRevives,
			TotalDeaths,
			TotalReplaysShared,
			AccessoryEquipped,
			AccessoryPurchased,
			FacebookLogin
		}

		//enum that represents an evaluation of the metric against a target value
		public enum MetricComparison
		{
			LessThan,
			Equal,
			GreaterThanOrEqual,
			None,
		}

		//enum that describes the type of reward
		public enum Reward
		{
			None,
			Stars,
			Gems
		}

		public void Initialize(IAchievement achievement)
		{
			// A description only accepts platform data for its own id; anything else is logged and
			// ignored.
			if (this.id != achievement.id)
			{
				Debug.Log("mismatched achievement");
				return;
			}

			// the api returns percent complete - we need to convert that into actually progress made
			this.completed = achievement.completed;
			// Converts the platform's percent back to a count, e.g. 40% of a target of 25 gives
			// 10. Completion is copied from the platform as is.
			this.progress = Mathf.RoundToInt((float)(achievement.percentCompleted * this.targetValue / 100.0));
		}

		public void Reset()
		{
			this.progress = 0;
			this.completed = false;
			this.ListenForEvent();
		}

		/// <summary>
		/// Once completed, an achievement is never re-evaluated, so rewards are granted at most
		/// once per completion. Rewards and notifications only fire when reportCompleted is true.
		/// </summary>
		public void Evaluate(bool reportCompleted = false)
		{
			if (this.completed)
			{
				return;
			}

			switch(this.comparison)
			{
				case MetricComparison.LessThan:
					// LessThan is true from the start when progress is 0, so such an achievement
					// completes on its first evaluation.
					this.completed = this.progress < this.targetValue;
					break;
				case MetricComparison.Equal:
					this.completed = this.progress == this.targetValue;
					break;
				case MetricComparison.GreaterThanOrEqual:
				default:
					// Progress is clamped to the target here, so stored and reported progress
					// never exceeds it.
					this.progress = Mathf.Min(this.progress, this.targetValue);
					this.completed = this.progress >= this.targetValue;
					break;
			}
			
			if (reportCompleted && this.completed)
			{
				switch(this.reward)
				{
					case Reward.Gems:
						GameStore.Singleton.GiveItem("currency_gem", this.rewardAmount, "achievement");
						break;
					case Reward.Stars:
						GameStore.Singleton.GiveItem("currency_star", this.rewardAmount, "achievement");
						break;
				}

				if (AnalyticsManager.Singleton != null)
				{
					AnalyticsManager.Singleton.LogEvent("achievement", "completed", this.id, 1);
				}

				AchievementManager.TriggerAchievementCompleted(this.id);
			}
		}

		public void LoadLocal()
		{
			this.progress = PlayerPrefs.GetInt("achievement_progress_" + this.id);
			// Evaluate without reporting, so loading saved progress never grants rewards again;
			// must run before ListenForEvent so completed achievements skip subscribing.
			this.Evaluate(false);
			this.ListenForEvent();
		}

		public void SaveLocal()
		{
			PlayerPrefs.SetInt("achievement_progress_" + this.id, this.progress);
		}

		/// <summary>
		/// Subscribes at most once per instance and never for completed ones; handlers are never
		/// removed, so a Reset after completion relies on isListening still being set to avoid
		/// double subscription.
		/// </summary>
		private void ListenForEvent()
		{
			if (this.completed || this.isListening)
			{
				return;
			}

			// sign up for events that might match the metric
			switch(this.metric)
			{
				case Metric.TotalBoostUpgrades:
					EventManager.OnBoostUpgraded += this.OnBoostUpgraded;
					break;
				case Metric.TotalCollections:
					EventManager.OnCollectable += this.OnCollectable;
					break;
				case Metric.TotalMastery:
					EventManager.OnMasteryEarned += this.OnMasteryEarned;
					break;
				case Metric.TotalStars:
					EventManager.OnUpdatedCollection += this.OnUpdatedCollection;
					break;
				case Metric.TotalCombos:
					EventManager.OnMultiplier += this.OnMultiplier;
					break;
				case Metric.TotalRunnerEnemiesKilled:
					EventManager.OnEnemyKilled += this.OnEnemyKilled;
					break;
				case Metric.TotalHyperspaceEnemiesKilled:
					EventManager.OnWarpShipKilled += this.OnWarpShipKilled;
					break;
				case Metric.TotalRevives:
					EventManager.OnRevive += this.IncrementEvent;
					break;
				case Metric.TotalDeaths:
					EventManager.OnPlayerDeath += this.IncrementEvent;
					break;
				case Metric.TotalReplaysShared:
					EventManager.OnSharedReplay += this.IncrementEventAndSave;
					break;
				case Metric.AccessoryEquipped:
					AccessoriesManager.OnAccessoryBundleEquipped += this.OnAccessoryBundleEquipped;
					break;
				case Metric.AccessoryPurchased:
					AccessoriesManager.OnAccessoryBundlePurchased += this.OnAccessoryBundlePurchased;
					break;
				case Metric.FacebookLogin:
					EventManager.OnFacebookLoginCompleted += this.IncrementEventAndSave;
					break;
			}

			this.isListening = true;
		}

		private void OnCollectable(Collectable collectable)
		{
			if (collectable == null)
			{
				return;
			}

			// was this the last collectable of its type?
			if (Collectable.IsCompleted)
			{
				this.IncrementEvent();
			}
		}

		/// <summary>
		/// Boost level replaces progress rather than adding to it, so the target is a level number.
		/// </summary>
		private void OnBoostUpgraded(Powerup.PowerupType type, int level)
		{
			this.SetState(level, (int)type);
		}

		private void OnMasteryEarned(LevelManager.LevelMastery mastery)
		{
			this.SetState(this.progress + 1, (int)mastery);
		}

		private void OnUpdatedCollection(Collection collection, int amount)
		{
			if (collection == null)
			{
				return;
			}

			if (collection.rarity == Collection.Rarity.Common)
			{
				// Star amounts are summed, so a negative amount lowers progress.
				this.SetState(this.progress + amount, -1);
			}
		}

		private void OnMultiplier(int multiplier, Transform target)
		{
			// Only multipliers above 1 count as a combo; the multiplier value is passed as the
			// subtype.
			if (multiplier > 1)
			{
				this.SetState(this.progress + 1, multiplier);
			}
		}

		private void OnEnemyKilled(Enemy enemy, GameEnt attacker)
		{
			if (enemy == null)
			{
				return;
			}

			this.SetState(this.progress + 1, (int)enemy.subtype);
		}

		private void OnWarpShipKilled(WarpShip ship, GameEnt attacker)
		{
			if (ship == null)
			{
				return;
			}

			this.SetState(this.progress + 1, (int)ship.subtype);
		}

		private void OnAccessoryBundleEquipped(string id)
		{
			this.IncrementEventAndSave();
		}

		private void OnAccessoryBundlePurchased(string id)
		{
			this.IncrementEventAndSave();
		}

		private void IncrementEvent()
		{
			this.SetState(this.progress + 1, -1);
		}

		/// <summary>
		/// Forces PlayerPrefs to disk right away for these rare events, instead of waiting for the
		/// normal save.
		/// </summary>
		private void IncrementEventAndSave()
		{
			this.IncrementEvent();

			PlayerPrefs.Save();
		}

		// update progress information
		private void SetState(int value, int type)
		{
			if (this.completed)
			{
				return;
			}

			// if this achievement is tracking a specific subtype of events, only process if declared
			if (this.metricSubtype >= 0 && type >= 0 && this.metricSubtype != type)
			{
				return;
			}

			this.progress = value;
			this.Evaluate(true);
			// Saves after evaluating, so the clamped progress is what gets stored.
			this.SaveLocal();
		}
	}
}
