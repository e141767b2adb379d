/*
 * Shows the preview sprite and localized title for the level named in the static LevelId, and
 * opens its video on request.
 */
using UnityEngine;

using SmartLocalization;

namespace ValroVio
{
	public class LevelPreviewMenu : ScreenController
	{
		/// <summary>
		/// Set before this screen opens; it is compared in lowercase against the sprite names.
		/// </summary>
		static public string LevelId;

		public UIButton watchButton;
		public UIButton closeButton;

		public UISprite[] levelPreviews;
		public UILabel levelTitle;
		public string[] youtubeVideoIds;

		private int levelIndex = 0;
		
		public override void Start()
		{
			screenName = "LevelPreviewMenu";

			base.Start();

			EventDelegate.Add(watchButton.onClick, OnWatch);
			EventDelegate.Add(closeButton.onClick, CloseScreen);
			
			// Without a LevelId only the buttons are wired, the previews keep their scene state
			// and the watch button uses index 0.
			if (LevelId == null) return;

			string id = LevelId.ToLower();
			for (int i = 0; i < levelPreviews.Length; ++i)
			{
				// Matching is by substring of the lowercased id, and the last sprite that matches
				// sets levelIndex.
				bool found = levelPreviews[i].name.Contains(id);

				levelPreviews[i].gameObject.SetActive(found);

				if (found)
				{
					levelIndex = i;
				}
			}

			LevelDescription description = LevelManager.Singleton.GetLevelDescription(LevelId);
			if (description != null)
			{
				levelTitle.text = LanguageManager.Instance.GetTextValue(description.displayName);
			}
		}

		private void OnWatch()
		{
			// levelIndex is also the video index, so youtubeVideoIds must follow the same order as
			// levelPreviews.
			if (youtubeVideoIds != null && levelIndex < youtubeVideoIds.Length)
			{
				Application.OpenURL("https://www.youtube.com/watch?v=" + youtubeVideoIds[levelIndex]);

			}
		}
	}
}
