/*
 * Opens the platform leaderboard UI through Unity's Social API and reports scores to it. The
 * shared instance in Singleton is assigned from outside. Opening a leaderboard first signs the
 * local user in when needed; reporting a score does not.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace ValroVio
{
	public class LeaderboardManager : MonoBehaviour
	{
		private string DailyChallengeId = "daily_challenge";

		private static LeaderboardManager lm = null;

		public static LeaderboardManager Singleton
		{
			get{ return lm; }
			set{lm = value;}
		}

		public bool SupportsLeaderboard()
		{
			return true;
		}
		
		public void ShowLevelLeaderboard(string leaderboardId, TimeScope timescope)
		{
			ShowLeaderboard(leaderboardId, timescope);
		}

		public void ShowDailyChallengeLeaderboard()
		{
			ShowLeaderboard(DailyChallengeId, TimeScope.Today);
		}

		public void ShowDefaultLeaderboard()
		{
			if(!SupportsLeaderboard())
				return;
			
			Social.ShowLeaderboardUI();
		}

		private void ShowLeaderboard(string leaderboardId, TimeScope timescope)
		{
			if(!SupportsLeaderboard()) return;

			if(!Social.localUser.authenticated)
			{
				// Authentication is asynchronous. The login result is broadcast either way, and
				// the leaderboard opens only if sign-in succeeded.
				Social.localUser.Authenticate((bool success) =>
				{
					EventManager.TriggerSocialLogin(success);
					if(success)
						ShowLeaderboardHelper(leaderboardId, timescope);
				});
			}
			else {
				ShowLeaderboardHelper(leaderboardId, timescope);
			}
		}

		private void ShowLeaderboardHelper(string leaderboardId, TimeScope timescope)
		{
			Social.ShowLeaderboardUI();
		}

		public void ReportScore(int score, string leaderboardId)
		{
			ReportScoreHelper(score, leaderboardId);
		}

		public void ReportDailyChallengeScore(int score)
		{
			ReportScoreHelper(score, DailyChallengeId);
		}



		private void ReportScoreHelper(int score, string leaderboardId)
		{
			// A score sent while signed out is dropped, and the report's result is ignored.
			if(!Social.localUser.authenticated) return;

			Social.ReportScore(score, leaderboardId, (bool success) => {});
		}


	}
}
