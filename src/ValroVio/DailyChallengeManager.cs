/*
 * Runs a daily challenge: Awake gathers the Reward components on this object, Start restores the
 * last refill time and best score from PlayerPrefs, and Update starts a new challenge once the
 * calendar day has passed. A new challenge clears the earned rewards and the best score, and tops
 * tokens back up to maxTokens. ReportScore grants each reward whose distance a new best score
 * reaches, at most once per challenge.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace ValroVio
{
	public class DailyChallengeManager : MonoBehaviour
	{
		//the singleton instance
		private static DailyChallengeManager dcm = null; 

		//the public singleton accessor property
		public static DailyChallengeManager Singleton
		{
			get
			{
				return DailyChallengeManager.dcm;
			}
			set
			{
				DailyChallengeManager.dcm = value;
			}
		}

		public int maxTokens = 3;

		[Tooltip("Metadata for all accessories in the game")]
		Reward[] rewards;

		DateTime lastTokenRefill = new DateTime();

		int bestScore = 0;

		// player prefs keys
		string bestScoreKey = "dc_best_score";
		/// <summary>
		/// The refill time is saved as a tick string because the value is a 64-bit long.
		/// </summary>
		string lastTokenKey = "last_token_refill";

		public void Awake()
		{
			rewards = this.GetComponents<Reward>();
		}

		public void Start()
		{	
			// Missing key parses as 0 ticks, so the first Update sees an earlier day than today
			// and starts a new challenge.
			string ticks = PlayerPrefs.GetString(lastTokenKey, "0");
			long val = Int64.Parse(ticks);
			lastTokenRefill = new DateTime(val);

			bestScore = PlayerPrefs.GetInt(bestScoreKey, 0);
			
			for(int i = 0; i < rewards.Length; i++)
			{
				Reward reward = rewards[i];
				// Rebuilds the earned flags from the saved best: with a best of 500, a reward at
				// 100 is earned and one at 1000 is not, so neither is granted again.
				reward.earned = bestScore >= reward.distance;
			}
		}

		public void Update()
		{
			// is it time to start a new challenge? a challenge ends at midnight
			if (GameStore.storeControllerInitialized && DateTime.Now.Date > this.LastTokenRefill.Date)
			{
				// This waits for the store, since the refill gives tokens through GameStore; only
				// dates are compared, so a refill at 23:59 followed by a check at 00:01 starts a
				// new challenge.
				this.StartNewChallenge();
				EventManager.TriggerNewDailyChallenge();
			}
		}

		public TimeSpan TimeRemaining
		{
			get
			{
				// Midnight tonight minus now: at 18:30 this is 5 hours 30 minutes.
				return DateTime.Today + TimeSpan.FromHours(24) - DateTime.Now;
			}
		}

		public int TokensRemaining
		{
			get
			{
				return GameStore.Singleton.GetItemBalance(StorePackages.TOKEN_CURRENCY_ITEM_ID);
			}
		}

		public DateTime LastTokenRefill
		{
			get
			{
				return this.lastTokenRefill;
			}
		}

		public int BestScore
		{
			get
			{
				return bestScore;
			}
			set
		    {
				bestScore = value;
				PlayerPrefs.SetInt(bestScoreKey, value);
			}
		}

		//the number of available rewards
		public int RewardCount
		{
			get
			{
				return this.rewards.Length;
			}
		}

		public Reward GetReward(int i)
		{
			if (i < 0 || i >= this.rewards.Length)
			{
				return null;
			}

			return this.rewards[i];
		}

		public List<Reward> GetRewardsAt(float distance)
		{
			List<Reward> ret = new List<Reward>();

			for (int i = 0; i < this.rewards.Length; i++)
			{
				Reward reward = this.rewards[i];
				
				if (distance >= reward.distance)
				{
					ret.Add(reward);
				}
			}

			return ret;
		}

		void GiveRewards(float distance)
		{
			List<Reward> rewards = this.GetRewardsAt(distance);

			for (int i = 0; i < rewards.Count; i++)
			{
				Reward reward = rewards[i];
				if (reward.earned == false)
				{
					reward.earned = true;
					string currency = reward.type == Reward.RewardType.Gems ? "currency_gem" : "currency_star";
					GameStore.Singleton.GiveItem(currency, reward.amount, "daily-challenge");
				}
			}
		}

		void StartNewChallenge()
		{
			for (int i = 0; i < rewards.Length; i++)
			{
				rewards[i].earned = false;
			}

			this.BestScore = 0;

			// Only tops up: a balance of 1 with a max of 3 gives 2, while a balance above the max
			// is left as is.
			if (this.TokensRemaining < this.maxTokens)
			{
				GameStore.Singleton.GiveItem(StorePackages.TOKEN_CURRENCY_ITEM_ID, this.maxTokens - this.TokensRemaining, "daily-challenge");
			}

			PlayerPrefs.SetString(this.lastTokenKey, string.Empty + DateTime.Now.Ticks);
			this.lastTokenRefill = new DateTime(DateTime.Now.Ticks);
		}

		public void ReportScore(int score)
		{
			if (score > this.BestScore)
			{
				this.BestScore = score;
				this.GiveRewards(score);

				//report top score to leaderboards
				if (LeaderboardManager.Singleton != null)
				{
					LeaderboardManager.Singleton.ReportDailyChallengeScore(score);
				}
			}
		}
	}
}
