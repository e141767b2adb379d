/*
 * Shows achievement-completed popups one at a time. Completion events from AchievementManager add
 * ids to a pending list. Whenever no popup is visible, Update takes the oldest pending id, fills
 * the label and reward from its description, fades the popup in and moves the id to the informed
 * list. HidePopup runs three seconds later and clears the visible flag, which lets the next
 * pending id show.
 */
using UnityEngine;
using System.Collections.Generic;
using SmartLocalization;

namespace ValroVio
{
	public class AchievementPopup : MonoBehaviour
	{
		public UILabel achievementLabel;
		
		public Transform starsIcon;
		public Transform gemsIcon;
		public UILabel rewardAmount;
		
		/// <summary>
		/// An id sits in only one of these two lists, so each id is queued at most once while this
		/// object lives.
		/// </summary>
		public List<string> uninformedAchievements = new List<string>();
		public List<string> informedAchievements = new List<string>();
		
		private bool isVisible = false;
		
		// Use this for initialization
		void Start()
		{
			// The popup persists across scene loads, so pending popups survive scene changes, and
			// it starts hidden.
			DontDestroyOnLoad(gameObject);
			HidePopup();
			
			AchievementManager.OnAchievementCompleted += 
				new AchievementManager.AchievementCompleted(OnAchievementCompleted);
		}
		
		void OnDestroy()
		{
			AchievementManager.OnAchievementCompleted -= 
				new AchievementManager.AchievementCompleted(OnAchievementCompleted);
		}
		
		void OnAchievementCompleted(string achievementId)
		{
			AddAchievement(achievementId);
		}
		
		// Update is called once per frame
		void Update()
		{
			if (uninformedAchievements.Count > 0 && !isVisible)
			{
				InformAchievement(uninformedAchievements[0]);
				informedAchievements.Add(uninformedAchievements[0]);
				uninformedAchievements.RemoveAt(0);
			}
		}
		
		public void AddAchievement(string achievementID)
		{
			if (!informedAchievements.Contains(achievementID) &&
				!uninformedAchievements.Contains(achievementID))
			{
				uninformedAchievements.Add(achievementID);
			}
		}
		
		private void InformAchievement(string achievementID)
		{
			if (AchievementManager.Singleton == null) return;
			
			AchievementDescription desc = AchievementManager.Singleton.GetAchievementDescription(achievementID);
			
			// A zero duration sets the alpha to 1 at once instead of fading.
			TweenAlpha.Begin(gameObject, 0.0f, 1.0f);
			achievementLabel.text = LanguageManager.Instance.GetTextValue(desc.completedDescription);
			
			// set reward values and icons
			starsIcon.gameObject.SetActive(desc.reward == AchievementDescription.Reward.Stars);
			gemsIcon.gameObject.SetActive(desc.reward == AchievementDescription.Reward.Gems);
			
			// A zero or negative amount leaves the amount text blank.
			rewardAmount.text = (desc.rewardAmount > 0 ? desc.rewardAmount.ToString() : string.Empty);

			isVisible = true;
			
			// Cancelling first keeps a single pending hide, so each popup stays up for the full
			// three seconds.
			CancelInvoke("HidePopup");
			Invoke("HidePopup", 3.0f);
		}
		
		private void HidePopup()
		{
			TweenAlpha.Begin(gameObject, 0.0f, 0.0f);
			
			isVisible = false;
		}
	}
}
