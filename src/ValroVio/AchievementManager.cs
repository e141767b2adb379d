using UnityEngine;
using System;
using UnityEngine.SocialPlatforms;

namespace ValroVio
{
	public class AchievementManager : MonoBehaviour
	{
		//the singleton instance
		private static AchievementManager am = null; 

		//this delegate represents a function that responds to the achievements event
		public delegate void AchievementCompleted(string achievementId);

		//this event notifies important managers that an achievement has been completed
		public static event AchievementCompleted OnAchievementCompleted;
		public static void TriggerAchievementCompleted(string achievementId)
		{
			if (OnAchievementCompleted != null)
			{
				OnAchievementCompleted(achievementId);
			}
		}

		//the public singleton accessor property
		public static AchievementManager Singleton
		{
			get
			{
				return AchievementManager.am;
			}
			set
			{
				AchievementManager.am = value;
			}
		}

		[Tooltip("Metadata for all achievements in the game")]
		AchievementDescription[] achievementDescriptions;

		/// <summary>
		/// Runs when the spawner instantiates the prefab, so local progress is loaded before any
		/// social login result arrives.
		/// </summary>
		void Awake()
		{
			this.achievementDescriptions = this.GetComponents<AchievementDescription>();

			for (int i = 0; i < this.achievementDescriptions.Length; i++)
			{
				this.achievementDescriptions[i].LoadLocal();
			}
			
			EventManager.OnSocialLogin += this.OnSocialLogin;
		}

		void OnDestroy()
		{
			EventManager.OnSocialLogin -= this.OnSocialLogin;
		}

		//the number of available achievements
		public int AchievementCount
		{
			get
			{
				return this.achievementDescriptions.Length;
			}
		}

		//the number of achievements that have been completed
		public int CompleteAchievementCount
		{
			get
			{
				int count = 0;
				for(int i = 0; i < this.achievementDescriptions.Length; i++)
				{
					if (this.achievementDescriptions[i].completed)
					{
						count ++;
					}
				}

				return count;
			}
		}

		//the number of achievements that are incomplete
		public int IncompleteAchievementCount
		{
			get
			{
				// Counts every description, including ones with no target.
				return this.achievementDescriptions.Length - this.CompleteAchievementCount;
			}
		}

		//get an achievement by index
		public AchievementDescription GetAchievementDescription(int i)
		{
			if (i < 0 || i >= this.AchievementCount)
			{
				return null;
			}

			return this.achievementDescriptions[i];
		}

		//get an achievement by id
		public AchievementDescription GetAchievementDescription(string achievementID)
		{
			return this.FindAchievementDescription(achievementID);
		}

		// should be called whenever user wants to view achievements menu
		public void ShowAchievementsUI()
		{
			ScreenManager.PushScreen("AchievementsMenu");
		}

		//debug methods

		// for debugging
		public void ResetAchievements()
		{
			for(int i = 0; i < this.achievementDescriptions.Length; i++)
			{
				this.achievementDescriptions[i].Reset();
			}
		}
		
		private void OnGCAchievementsReset(bool status)
		{
		}

		/// <summary>
		/// 
		/// Social Network Callbacks
		/// 
		/// </summary>

		//callback for the social network authentication
		private void OnSocialLogin(bool success)
		{
			if (success)
			{
				Debug.Log("Authenticated: checking achievements");

				// get any prior achievement data from the social platform and update the local progress
				Social.LoadAchievements(this.ProcessLoadedAchievements);
			}
			else
			{
				Debug.Log ("Failed to authenticate");
			}
		}
		
		// update achievement local state with information from social network api
		private void ProcessLoadedAchievements (IAchievement[] achievements)
		{
			if (achievements.Length == 0)
			{
				Debug.Log ("No achievements found");
			} 
			else
			{
				Debug.Log ("Got " + achievements.Length + " achievements");
			}
			
			for(int i = 0; i < this.achievementDescriptions.Length; i++)
			{
				AchievementDescription desc = this.achievementDescriptions[i];
				// only update achievement if it contains a goal
				if (desc.targetValue > 0)
				{
					IAchievement achievement = Array.Find(achievements, delegate(IAchievement a) { 
						return a.id == desc.id;
					});

					// Capped at 100, e.g. progress 3 of target 4 gives 75.
					float percentComplete = Mathf.Min(100.0f * (desc.progress / (float)desc.targetValue), 100.0f);

					// if social network doesn't have achievement or we have more progress, report it
					if (achievement == null || achievement.percentCompleted < percentComplete)
					{
						// Local progress wins when it is ahead or the platform has no record;
						// equal values leave both sides alone.
						this.ReportProgress(desc.id, percentComplete);
					}
					else if (achievement != null && achievement.percentCompleted > percentComplete)
					{
						// social network may have more progress than we do, so go ahead and update local state
						desc.Initialize(achievement);
					}
				}
			}
		}
		
		private void ReportProgress(string achievementId, float progress)
		{
			Social.ReportProgress(achievementId, progress, (bool success) => {});
		}
		
		// find description for a given achievement id
		private AchievementDescription FindAchievementDescription(string id)
		{
			for(int i = 0; i < this.achievementDescriptions.Length; i++)
			{
				AchievementDescription desc = this.achievementDescriptions[i];
				if (id == desc.id)
				{
					return desc;
				}
			}
			
			return null;
		}
	}
}
