// Stand-in for UnityEngine.Social: no social platform; sign-in fails (calls back false) and every call logs.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		static readonly ILocalUser sLocalUser = new OfflineLocalUser();

		public static ILocalUser localUser
		{
			get { return sLocalUser; }
		}

		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			Debug.Log("Social: LoadAchievements (none)");
			if (callback != null)
			{
				callback(new IAchievement[0]);
			}
		}

		/// <summary>
		/// Only logs and shows nothing, unlike Unity, which opens the active social platform's
		/// leaderboard view.
		/// </summary>
		public static void ShowLeaderboardUI()
		{
			Debug.Log("Social: ShowLeaderboardUI");
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Debug.Log("Social: ReportScore " + score + " to " + board);
			if (callback != null)
			{
				callback(false);
			}
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Debug.Log("Social: ReportProgress " + achievementID + " " + progress);
			if (callback != null)
			{
				callback(false);
			}
		}

		class OfflineLocalUser : ILocalUser
		{
			public bool authenticated
			{
				get { return false; }
			}

			public void Authenticate(Action<bool> callback)
			{
				Debug.Log("Social: Authenticate (failed, no platform)");
				if (callback != null)
				{
					callback(false);
				}
			}
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }

		void Authenticate(Action<bool> callback);
	}

	public interface IAchievement
	{
		string id { get; }

		double percentCompleted { get; }

		bool completed { get; }
	}

	/// <summary>
	/// There is no Week value here, unlike Unity's TimeScope.
	/// </summary>
	public enum TimeScope
	{
		Today,
		AllTime
	}
}
