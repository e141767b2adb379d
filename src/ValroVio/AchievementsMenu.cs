/*
 * Fills the achievements screen once, when it starts. Each child of achievementRoot is a prebuilt
 * slot matched by index to an achievement. A slot gets its achievement's localized text, icon,
 * reward and progress, and slots beyond the achievement count are hidden. Completed entries are
 * counted for the overall bar and the "completed/total" label.
 */
using UnityEngine;
using SmartLocalization;

namespace ValroVio
{
	public class AchievementsMenu : ScreenController
	{
		public UIButton closeButton;
		
		public Transform achievementRoot;
		public UILabel achievementProgress;
		public UISlider achievementBar;
		
		public override void Start()
		{
			screenName = "AchievementsMenu";
			
			base.Start();
			EventDelegate.Add(closeButton.onClick, CloseScreen);
			
			PopulateAchievements();
		}
		
		void PopulateAchievements()
		{
			// Without the manager the slots and overall bar are left as they are.
			if (AchievementManager.Singleton == null) return;
			
			int count = 0;
			for (int i = 0; i < achievementRoot.childCount; ++i)
			{
				Transform child = achievementRoot.GetChild(i);
				if (i < AchievementManager.Singleton.AchievementCount)
				{
					AchievementDescription desc = AchievementManager.Singleton.GetAchievementDescription(i);
					// A missing description skips the slot without activating or hiding it.
					if (desc == null) continue;
					
					child.FindChild("description").GetComponent<UILabel>().text = LanguageManager.Instance.GetTextValue(desc.description);
					child.FindChild("icon").GetComponent<UISprite>().spriteName = desc.iconName;
					// MarkAsChanged makes the sprite redraw with its new name.
					child.FindChild("icon").GetComponent<UISprite>().MarkAsChanged();
					
					child.FindChild("stars").gameObject.SetActive(desc.reward == AchievementDescription.Reward.Stars);
					child.FindChild("gems").gameObject.SetActive(desc.reward == AchievementDescription.Reward.Gems);
					
					// Reward None shows no amount; any other reward shows the amount, even zero.
					child.FindChild("rewardAmount").GetComponent<UILabel>().text = (desc.reward == AchievementDescription.Reward.None) ? string.Empty : desc.rewardAmount.ToString();
					
					if (desc.completed) count++;
					
					child.gameObject.SetActive(true);

					// The guard avoids dividing by zero; e.g. progress 3 of target 10 sets the
					// slider to 0.3 and the text to "3/10".
					if (desc.targetValue > 0)
					{
						Transform progressBar = child.FindChild("progress");
						progressBar.GetComponent<UISlider>().value = (float)desc.progress / (float)desc.targetValue;
						progressBar.FindChild("amount").GetComponent<UILabel>().text = desc.progress + "/" + desc.targetValue;
					}
					else
					{
						Debug.Log("achievement does not have target value defined");
					}
				}
				else
				{
					child.gameObject.SetActive(false);
				}
			}

			// Example: 4 completed out of 16 achievements gives 0.25 and "4/16".
			achievementBar.value = (float)count / (float)AchievementManager.Singleton.AchievementCount;
			achievementProgress.text = count + "/" + AchievementManager.Singleton.AchievementCount;
		}
	}
}
