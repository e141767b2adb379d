/*
 * Drives the paged level select screen. Start wires buttons, swipes and events, starts the store,
 * applies a saved or system language once per run, and restores the page last viewed. Paging by
 * arrow, swipe or slider retunes the music pitch and refreshes the scores and arrow buttons.
 * Picking a level disables the controls and starts a spotlight fade, and when EventManager reports
 * the fade done, OnCompletedEndFade switches to nextScreen or loads the level. Unlock effects and
 * tutorial mode block paging, and store events hide the starter pack or play unlock effects for
 * bought levels.
 */
using UnityEngine;
using System.Collections;

using SmartLocalization;
using SocialPlatforms;
using Soomla.Store;

using DarkTonic.MasterAudio;

using GoSocial;

namespace ValroVio
{
	public class LevelSelectMenu : ScreenController
	{
		public UICamera uiCamera;
		public UIButton settingsButton;
		public UIButton achievementsButton;
		public UIButton scoresButton;
		public UIButton starterPackButton;
		public LevelButton[] levelButtons;
		public UIButton nextButton;
		public UIButton prevButton;
		public UISlider slider;
		public int levelCount = 1;
		public float musicPitchMin = 1.0f;
		public float musicPitchMax = 1.7f;
		public float musicPitchIncrement = 0.1f;
		public UILabel incompleteAchievementsLabel;
		public UIButton dailyChallengeButton;
		public CurrencyBank currencyBank;
		public GameObject levelSelectedObject;
		
		/// <summary>
		/// Static, so the language is chosen only once per run and not each time this screen opens.
		/// </summary>
		private static bool setDefaultLanguage = false;
		private static bool tryAuthenticate = true;
		/// <summary>
		/// Page index of the next incomplete level, or -1 when there is none; it drives the arrow
		/// highlights.
		/// </summary>
		private int nextIncompleteLevelIndex = -1;
		private bool isTutorial = false;
		
		// used for screen transitions
		private string selectedLevelId;
		
		private bool supportsScores = true;
		private bool starterPackAvailable = false;

		/// <summary>
		/// True while an unlock effect plays; swipes and slider updates are ignored meanwhile.
		/// </summary>
		private bool showingUnlockEffect = false;

		// debug cheat
		private bool showReset = false;
		private Rect windowRect = new Rect(Screen.width/2 - 125, Screen.height/2 - 50, 250, 100);
		
		void Awake()
		{
			// Subscribed in Awake, before Start calls GameStore.Singleton.Initialize, so the
			// initialized event that call may raise is not missed.
			StoreEvents.OnGoodBalanceChanged += OnGoodBalanceChanged;
			StoreEvents.OnSoomlaStoreInitialized += OnStoreInitialized;
		}

		public override void Start()
		{
			screenName = "LevelSelectMenu";
			
			base.Start();

			// Restores normal speed so the invoked timers and WaitForSeconds on this screen, which
			// use scaled time, run.
			Time.timeScale = 1;

			System.GC.Collect();

			// Any store start-up exception is only logged, so the rest of the menu still builds.
			try
			{
				if (!GameStore.storeControllerInitialized)
				{
					GameStore.Singleton.Initialize();
				}
			}
			catch (System.Exception ex)
			{
				Debug.Log(ex);
			}

			SwipeDetector swipeDetector = GetComponent<SwipeDetector>();
			if (swipeDetector != null)
			{
				swipeDetector.OnSwipeCompleted += OnSwipeEnd;
			}

			ScreenManager.SetScreen(screenName);

			EventDelegate.Add(settingsButton.onClick, OnSettings);
			EventDelegate.Add(scoresButton.onClick, OnLeaderboard);
			EventDelegate.Add(starterPackButton.onClick, OnStarterPack);
			EventDelegate.Add(nextButton.onClick, OnNext);
			EventDelegate.Add(prevButton.onClick, OnPrev);
			EventDelegate.Add(slider.onChange, OnSliderChange);
			EventDelegate.Add(achievementsButton.onClick, OnAchievements);
			EventDelegate.Add(dailyChallengeButton.onClick, OnDailyChallenge);

			EventManager.OnLevelSelected += OnLevelSelected;
			EventManager.OnCompletedEndFade += OnCompletedEndFade;

			// Refreshes the daily challenge countdown every second, starting immediately.
			InvokeRepeating("UpdateDailyChallengeTimer", 0f, 1.0f);
			
			// set up localization
			LanguageManager.SetDontDestroyOnLoad();

			if (!setDefaultLanguage)
			{
				setDefaultLanguage = true;
				// An empty or unsupported saved code falls through to the device language, which
				// is applied only if supported.
				string languageCode = PlayerPrefs.GetString("language", string.Empty);
				if (languageCode != string.Empty && LanguageManager.Instance.IsLanguageSupported(languageCode))
				{
					LanguageManager.Instance.ChangeLanguage(languageCode);
				}
				else
				{
					languageCode = LanguageManager.Instance.GetSupportedSystemLanguageCode();
					if (LanguageManager.Instance.IsLanguageSupported(languageCode))
						LanguageManager.Instance.ChangeLanguage(languageCode);
				}
			}

			GameManager.Singleton.UpdateNotifications();

			UpdateStarterPack();
			
			if (LevelManager.Singleton != null)
			{
				// A null id skips tutorial detection and leaves every control visible.
				string id = LevelManager.Singleton.GetNextIncompleteLevelId();
				if (id != null)
				{
					nextIncompleteLevelIndex = LevelManager.Singleton.GetLevelIndex(id);

					// On the first level only the level buttons stay visible; EnableButtons and
					// UpdateSliderButtons then leave these controls alone.
					isTutorial = LevelManager.Singleton.IsOnFirstLevel;
					if (isTutorial)
					{
						settingsButton.gameObject.SetActive(false);
						nextButton.gameObject.SetActive(false);
						prevButton.gameObject.SetActive(false);
						scoresButton.gameObject.SetActive(false);
						achievementsButton.gameObject.SetActive(false);
						starterPackButton.gameObject.SetActive(false);
						currencyBank.gameObject.SetActive(false);
						slider.gameObject.SetActive(false);
					}
				}
			}
			
			// Must run after isTutorial is known, because RestoreLastPage forces page 0 in
			// tutorial mode.
			RestoreLastPage();
			
			PageScrollView pageScrollView = GetComponentInChildren<PageScrollView>();
			if (pageScrollView != null && LevelManager.Singleton != null)
			{
				int index = pageScrollView.GetPage();
				// A level with no attempts on the restored page plays its unlock effect while the
				// controls are disabled.
				int attempts = LevelManager.Singleton.GetStat(LevelManager.LevelMetric.Attempts, LevelManager.Singleton.GetLevelId(index));
				
				if (attempts <= 0)
				{
					ShowLevelUnlock(index);
				}
			}
			
			if (incompleteAchievementsLabel != null && AchievementManager.Singleton != null)
			{
				incompleteAchievementsLabel.text = AchievementManager.Singleton.IncompleteAchievementCount.ToString();
			}
		}

		void ShowLevelUnlock(int index)
		{
			EnableButtons(false);
			showingUnlockEffect = true;

			StartCoroutine(BeginLevelUnlockEffect(index));
		}

		/// <summary>
		/// An out-of-range index, such as -1 from a store item "level0", skips the effect and the
		/// wait and re-enables the buttons at once.
		/// </summary>
		IEnumerator BeginLevelUnlockEffect(int i)
		{
			if (i >= 0 && i < levelButtons.Length)
			{
				GameObject unlockEffect = levelButtons[i].unlockEffect;
				if (unlockEffect != null)
				{
					unlockEffect.SetActive(true);
				}

				yield return new WaitForSeconds(3);
			}

			EnableButtons(true);
			showingUnlockEffect = false;
		}

		void OnSwipeEnd (Vector3 delta, float duration)
		{
			if (showingUnlockEffect)
				return;

			// A left swipe (negative x) goes to the next page and a right swipe to the previous,
			// by sending a click to the arrow. A hidden arrow at either end therefore blocks the
			// swipe.
			if (duration > 0 && !isTutorial)
			{
				if (delta.x < 0 && nextButton.gameObject.activeInHierarchy)
				{
					nextButton.SendMessage("OnClick", true);
				}
				else if (delta.x > 0 && prevButton.gameObject.activeInHierarchy)
				{
					prevButton.SendMessage("OnClick", true);
				}
			}
		}
		
		void UpdateDailyChallengeTimer()
		{
			if (DailyChallengeManager.Singleton != null)
			{
				Transform label = dailyChallengeButton.transform.FindChild("timeleft");
				if (label != null)
				{
					System.TimeSpan remaining = DailyChallengeManager.Singleton.TimeRemaining;
					// A day or more left shows a capped 24:00:00. Otherwise the span's ticks
					// become a DateTime so that HH:mm:ss can format them; for example, 5 h 3 min 9
					// s shows 05:03:09.
					label.GetComponent<UILabel>().text = remaining.Days >= 1 ? "24:00:00" : new System.DateTime(remaining.Ticks).ToString("HH:mm:ss");
				}
			}
		}

		void UpdateStarterPack()
		{
			// When the store is not up the button is hidden until it is.
			if (!GameStore.storeControllerInitialized)
			{
				NGUITools.SetActive(starterPackButton.gameObject, false);
				starterPackAvailable = false;
				return;
			}
			
			// Hide starter pack if purchased
			try {
				// A balance of 0 means the pack is not yet bought, so the button is shown.
				starterPackAvailable = GameStore.Singleton.GetItemBalance("starter_pack") <= 0;
				NGUITools.SetActive(starterPackButton.gameObject, starterPackAvailable);
			}
			catch (VirtualItemNotFoundException ex)
			{
				// If the starter pack item is missing, the button state and availability are left
				// as they were.
				Debug.Log(ex);
			}
		}

		void RestoreLastPage()
		{
			int index = 0;

			if (!isTutorial && LevelManager.Singleton != null)
			{
				int wonLevelIndex = LevelManager.Singleton.LastWonLevelIndex;

				// Consumes the last won index by resetting it to -1, so the next visit opens on
				// the last selected page instead.
				LevelManager.Singleton.LastWonLevelIndex = -1;

				// After winning level index 2, the view opens on page 3, the following level.
				index = wonLevelIndex < 0 ? LevelManager.Singleton.LastSelectedLevelIndex : wonLevelIndex + 1;
			}
			
			PageScrollView pageScrollView = GetComponentInChildren<PageScrollView>();
			if (pageScrollView != null)
			{
				pageScrollView.SetPage(index);	

				UpdateMusic();
				UpdateLeaderboardButton();

				// The slider position is index over page count; for example, page 3 of 8 gives
				// 0.375.
				slider.value = (float)index / (float)pageScrollView.NumPages();
			}
		}

		void UpdateLeaderboardButton()
		{
			scoresButton.gameObject.SetActive(supportsScores && IsRunnerLevel() && !isTutorial);
		}

		bool IsRunnerLevel()
		{
			if (LevelManager.Singleton != null)
			{
				PageScrollView pageScrollView = GetComponentInChildren<PageScrollView>();
				if (pageScrollView != null)
				{
					int index = pageScrollView.GetPage();
					// Pages whose level id contains "boss" are not runner levels, so the scores
					// button is hidden for them.
					return index >= 0 && index < LevelManager.Singleton.NumberOfLevels && !LevelManager.Singleton.GetLevelId(index).ToLower().Contains("boss");
				}
			}
			return false;
		}
		
		public override void OnDestroy()
		{
			StoreEvents.OnSoomlaStoreInitialized -= OnStoreInitialized;
			StoreEvents.OnGoodBalanceChanged -= OnGoodBalanceChanged;

			EventManager.OnCompletedEndFade -= OnCompletedEndFade;
			EventManager.OnLevelSelected -= OnLevelSelected;
			
			base.OnDestroy();
		}

		void OnLevelSelected(string levelId)
		{
			// Disabling the controls first keeps further taps from starting a second selection
			// during the fade.
			EnableButtons(false);

			selectedLevelId = levelId;

			if (levelSelectedObject != null)
			{
				levelSelectedObject.SetActive(true);
			}

			MasterAudio.FadePlaylistToVolume(0, 1);

			// Boss ids leave nextScreen unset, so after the fade OnCompletedEndFade loads the
			// level directly instead of opening the pre-game menu.
			if (!levelId.ToLower().Contains("boss"))
			{
				nextScreen = "PreGameMenu";
			}
			
			EventManager.TriggerBeginEndFade("spotlight");
		}
		
		void OnMenu()
		{
			nextScreen = "MainMenu";

			EnableButtons(false);

			EventManager.TriggerBeginEndFade("spotlight");
		}

		void OnLeaderboard()
		{
			if (LeaderboardManager.Singleton != null)
			{
				PageScrollView pageScrollView = GetComponentInChildren<PageScrollView>();
				if (pageScrollView != null)
				{
					int index = pageScrollView.GetPage();
					string id = LevelManager.Singleton.GetLevelId(index);
					LeaderboardManager.Singleton.ShowLevelLeaderboard(id, UnityEngine.SocialPlatforms.TimeScope.AllTime);
				}
			}
		}

		void OnStarterPack()
		{
			ScreenManager.PushScreen("StarterPackMenu");
		}

		void OnBoosts()
		{
			ScreenManager.PushScreen("BoostsMenu");
		}

		void OnAchievements()
		{
			if (AchievementManager.Singleton != null)
			{
				AchievementManager.Singleton.ShowAchievementsUI();
			}
		}
		
		void OnDailyChallenge()
		{
			ScreenManager.PushScreen("DailyChallenge");
		}

		void OnCompletedEndFade()
		{
			if (nextScreen != null)
			{
				// SwitchScreen runs 0.1 s later, not inside this event callback.
				Invoke("SwitchScreen", 0.1f);
			}
			else if (selectedLevelId != null && LevelManager.Singleton != null)
			{
				LevelManager.Singleton.LoadLevel(selectedLevelId, false);
			}
		}
		
		float sliderIncr()
		{
			// With levelCount 5 the step is 0.25.
			return 1f / (levelCount - 1f);
		}

		void OnSettings()
		{
			ScreenManager.PushScreen("SettingsMenu");
		}
		
		void OnNext()
		{
			// The page change event is raised before the scroll view moves.
			EventManager.TriggerPageChanged();

			PageScrollView pageScrollView = GetComponentInChildren<PageScrollView>();
			if (pageScrollView != null)
			{
				pageScrollView.NextPage();
			}

			UpdateLeaderboardButton();
			UpdateMusic();
		}

		void OnPrev()
		{
			EventManager.TriggerPageChanged();

			PageScrollView pageScrollView = GetComponentInChildren<PageScrollView>();
			if (pageScrollView != null)
			{
				pageScrollView.PreviousPage();
			}

			UpdateLeaderboardButton();
			UpdateMusic();
		}

		void UpdateMusic()
		{
			PageScrollView pageScrollView = GetComponentInChildren<PageScrollView>();
			if (pageScrollView != null)
			{
				int index = pageScrollView.GetPage();

				// SmoothStep eases the pitch from min at page 0 toward max as index times
				// increment reaches 1. With the defaults, page 5 gives t 0.5 and pitch 1.35, and
				// pages from 10 on stay at 1.7.
				float pitch = Mathf.SmoothStep(musicPitchMin, musicPitchMax, (float)index * musicPitchIncrement);
				if (MasterAudio.OnlyPlaylistController != null && MasterAudio.OnlyPlaylistController.audio != null)
				{
					MasterAudio.OnlyPlaylistController.audio.pitch = pitch;
				}
			}
		}

		void OnSliderChange()
		{
			UpdateSliderButtons();
		}
		
		/// <summary>
		/// Arrow visibility follows the scroll view's ends, and the highlights point toward the
		/// next incomplete level. For example, on page 1 with that level on page 3, only the next
		/// arrow glows.
		/// </summary>
		void UpdateSliderButtons()
		{
			if (showingUnlockEffect)
				return;

			if (isTutorial)
				return;
			
			PageScrollView pageScrollView = GetComponentInChildren<PageScrollView>();
			if (pageScrollView == null)
				return;
			
			nextButton.gameObject.SetActive(pageScrollView.HasNextPage());
			prevButton.gameObject.SetActive(pageScrollView.HasPrevPage());
			
			if (nextIncompleteLevelIndex >= 0)
			{
				int index = pageScrollView.GetPage();
				
				Transform nextHighlight = nextButton.transform.FindChild("highlight");
				if (nextHighlight != null)
				{
					nextHighlight.gameObject.SetActive(index < nextIncompleteLevelIndex);
				}
				
				Transform prevHighlight = prevButton.transform.FindChild("highlight");
				if (prevHighlight != null)
				{
					prevHighlight.gameObject.SetActive(index > nextIncompleteLevelIndex);
				}
			}
		}

		/// <summary>
		/// Disabling also fades the level buttons to alpha 0 over 0.25 s and turns off their
		/// scripts; enabling reverses both.
		/// </summary>
		void EnableButtons(bool enable)
		{
			// In the tutorial the side controls stay hidden either way.
			if (!isTutorial)
			{
				settingsButton.gameObject.SetActive(enable);
				
				PageScrollView pageScrollView = GetComponentInChildren<PageScrollView>();
				if (pageScrollView != null)
				{
					nextButton.gameObject.SetActive(enable && pageScrollView.HasNextPage());
					prevButton.gameObject.SetActive(enable && pageScrollView.HasPrevPage());				
				}

				scoresButton.gameObject.SetActive(enable && IsRunnerLevel() && supportsScores);
				achievementsButton.gameObject.SetActive(enable);
				starterPackButton.gameObject.SetActive(enable && starterPackAvailable);
				currencyBank.gameObject.SetActive(enable);
				slider.gameObject.SetActive(enable);
			}

			// enable buttons
			for (int i = 0; i < levelButtons.Length; ++i)
			{
				UIButton button = levelButtons[i].GetComponent<UIButton>();
				if (button != null)
				{
					button.enabled = enable;
				}

				// disable built-in tweens
				TweenAlpha[] tweens = levelButtons[i].GetComponents<TweenAlpha>();
				for (int j = 0; j < tweens.Length; ++j)
				{
					tweens[j].enabled = false;
				}

				// run custom tween
				TweenAlpha.Begin(levelButtons[i].gameObject, 0.25f, enable ? 1 : 0);

				// Enable or disable LevelButton script
				levelButtons[i].enabled = enable;
			}
		}

		void OnGoodBalanceChanged(PurchasableVirtualItem pvi, int balance, int amountAdded)
		{
			// Only positive balances matter. Items named "level" plus a number unlock that level;
			// for example, "level3" plays the effect on button index 2.
			if (balance > 0)
			{
				if (pvi.ItemId == "starter_pack")
				{
					NGUITools.SetActive(starterPackButton.gameObject, false);
					starterPackAvailable = false;
				}
				else if (pvi.ItemId.StartsWith("level"))
				{
					string levelIndexString = pvi.ItemId.Substring("level".Length);
					int levelIndex = 0;
					if (int.TryParse(levelIndexString, out levelIndex))
					{
						ShowLevelUnlock(levelIndex - 1);
					}
				}
			}
		}
		
		private void OnStoreInitialized()
		{
			// The "Installed" flag, shared with MainMenu, grants the new-install gems and stars
			// once, until PlayerPrefs is cleared.
			if (PlayerPrefs.GetInt("Installed", 0) <= 0)
			{
				GameStore.Singleton.GiveItem("currency_gem", GameManager.NEW_INSTALL_GEMS, "install");
				GameStore.Singleton.GiveItem("currency_star", GameManager.NEW_INSTALL_STARS, "install");
				PlayerPrefs.SetInt("Installed", 1);
			}

			// Every level button is refreshed once the store reports ready.
			for (int i = 0; i < levelButtons.Length; ++i)
			{
				levelButtons[i].RefreshButton();
			}
			
			UpdateStarterPack();
		}

		void ResetWindow(int windowID)
		{
			GUI.Label(new Rect(10, 20, 230, 60), 
			          "You must now restart the game to clear any cached data");
		}
		
		void OnGUI()
		{
			if (DebugCheats.CheatsEnabled)
			{
				if (showReset)
				{
					windowRect = GUI.Window(0, windowRect, ResetWindow, "PlayerPrefs Deleted");
				}

				if (GUI.Button(new Rect(5, Screen.height - 30, 100, 20), "Play Level"))
				{
					PageScrollView pageScrollView = GetComponentInChildren<PageScrollView>();
					int index = pageScrollView.GetPage();
					string levelId = LevelManager.Singleton.GetLevelId(index);
					EventManager.TriggerLevelSelected(levelId);
				}

				if (GUI.Button(new Rect(5, Screen.height - 60, 100, 20), "Clear Data"))
				{
					// Clears every saved key, including the language, install and cinematic flags,
					// and then shows the restart notice window.
					PlayerPrefs.DeleteAll();
					showReset = true;
				}
				
				if (GUI.Button(new Rect(5, Screen.height - 90, 150, 20), "Reset Achievements"))
				{
					AchievementManager.Singleton.ResetAchievements();
				}
			}
		}
	}
}
