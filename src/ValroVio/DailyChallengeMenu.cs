/*
 * Shows the daily challenge screen: a countdown, reward milestones with amounts and earned marks,
 * a best-distance progress bar, and one icon per remaining token. Start wires the buttons and
 * subscribes to store and challenge events, which OnDestroy removes. A one-second repeating timer
 * refreshes the countdown, and every refresh reads DailyChallengeManager.Singleton. Play spends a
 * token or opens the token screen.
 */
using UnityEngine;
using System.Collections.Generic;
using Soomla;
using Soomla.Store;

namespace ValroVio
{
	public class DailyChallengeMenu : ScreenController
	{
		#region inspector
		public UIButton closeButton;
		public UIButton playButton;
		public UIButton leaderboardButton;
		public UILabel timeleft;
		public UISlider progress;
		public List<Transform> tokens = new List<Transform>();
		public List<UILabel> rewardMilestones = new List<UILabel>();
		public List<UILabel> rewardAmount = new List<UILabel>();
		public List<Transform> earnedRewards = new List<Transform>();
		#endregion

		public override void Start ()
		{
			screenName = "DailyChallenge";

			base.Start();

			StoreEvents.OnCurrencyBalanceChanged += onCurrencyBalanceChanged;
			EventManager.OnNewDailyChallenge += OnNewDailyChallenge;

			EventDelegate.Add(closeButton.onClick, OnClose);
			EventDelegate.Add(playButton.onClick, OnPlay);
			EventDelegate.Add(leaderboardButton.onClick, OnLeaderboard);

			// Without a manager, the timer and the reward and token displays are never started,
			// though the buttons and events above are already wired.
			if(DailyChallengeManager.Singleton == null)
				return;

			InvokeRepeating("UpdateTimer",0f,1.0f);

			UpdateRewards();
			UpdateTokens();
		}
		
		public override void OnDestroy ()
		{
			EventManager.OnNewDailyChallenge -= OnNewDailyChallenge;
			StoreEvents.OnCurrencyBalanceChanged -= onCurrencyBalanceChanged;
			
			base.OnDestroy();
		}

		private void UpdateTimer()
		{
			System.TimeSpan ts = DailyChallengeManager.Singleton.TimeRemaining;
			// Under a day, the span's ticks are formatted as a time of day, so 3 h 5 m 9 s shows
			// 03:05:09; a day or more shows 24:00:00.
			timeleft.GetComponent<UILabel>().text = (ts.Days >= 1) ? "24:00:00" : new System.DateTime(ts.Ticks).ToString("HH:mm:ss");
		}

		private void OnNewDailyChallenge()
		{
			UpdateRewards();
			UpdateTokens();
		}

		private void UpdateRewards()
		{
			// Each list is checked against its own count, so a reward with no matching label or
			// mark is skipped.
			for(int i = 0; i < DailyChallengeManager.Singleton.RewardCount; ++i)
			{
				Reward reward = DailyChallengeManager.Singleton.GetReward(i);
				if(i < rewardMilestones.Count) rewardMilestones[i].text = reward.distance + "m";
				if(i < rewardAmount.Count) rewardAmount[i].text = reward.amount.ToString();
				if(i < earnedRewards.Count) earnedRewards[i].gameObject.SetActive(reward.earned);
			}

			Reward lastReward = DailyChallengeManager.Singleton.GetReward(DailyChallengeManager.Singleton.RewardCount-1);
			int bestDistance = DailyChallengeManager.Singleton.BestScore;

			// Fill is the best distance over the last reward's distance, e.g. 750 over 1500 gives
			// 0.5.
			progress.value = (float)bestDistance/(float)lastReward.distance;
		}

		private void UpdateTokens()
		{
			for(int i = 0; i < tokens.Count; ++i)
			{
				// Icons below the remaining count show: with 2 tokens and 3 icons, icons 0 and 1
				// show and icon 2 hides.
				tokens[i].gameObject.SetActive(i < DailyChallengeManager.Singleton.TokensRemaining);
			}
		}
		
		void OnClose()
		{
			// Inside a daily challenge level, closing returns to level select and ends the level
			// instead of just closing this screen.
			if(LevelManager.Singleton != null && LevelManager.Singleton.IsDailyChallenge)
			{
				StartCoroutine(ScreenManager.ReplaceScreen("LevelSelectMenu", false, true));
				EventManager.TriggerLevelExit();
				Object.Destroy(this.gameObject);
			}
			else
			{
				this.CloseScreen();
			}
		}
		
		void OnPlay()
		{
			// With tokens left one is spent on a run. With none it opens the token screen.
			if(DailyChallengeManager.Singleton.TokensRemaining <= 0)
			{
				ScreenManager.PushScreen("DailyChallengeTokens");
			}
			else if(GameStore.Singleton.TakeItem(StorePackages.TOKEN_CURRENCY_ITEM_ID, 1, "daily-challenge"))
			{
				TransitionLevel();
			}
		}

		void OnLeaderboard()
		{
			if(LeaderboardManager.Singleton != null)
			{
				LeaderboardManager.Singleton.ShowDailyChallengeLeaderboard();
			}
		}
		
		void  onCurrencyBalanceChanged (VirtualCurrency virtualCurrency, int balance, int amountAdded)
		{
			// Only the token currency triggers a refresh, so tokens granted on the token screen
			// update these icons.
			if(virtualCurrency.ItemId == StorePackages.TOKEN_CURRENCY_ITEM_ID)
				UpdateTokens();
		}
		
		void TransitionLevel()
		{
			LevelManager.Singleton.LoadLevel("DailyChallengeHyperspace", false);
		}
	}
}
