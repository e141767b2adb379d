/*
 * Runs the main menu. Awake applies a saved or system language once per run. Start wires the
 * buttons, starts the store if this class has not seen it initialize, and shows the social login
 * button only while the local user is signed out. The start button disables the menu and begins a
 * spotlight fade, and the level select screen opens once EventManager reports the fade complete.
 */
using UnityEngine;
using SmartLocalization;
using SocialPlatforms;

using Soomla.Store;

namespace ValroVio
{
	public class MainMenu : ScreenController
	{
		public UIButton startButton;
		public UIButton settingsButton;
		public UIButton replaysButton;
		public UIButton rateButton;
		public UIButton socialLoginButton;

		/// <summary>
		/// Static, so the language is applied once per run even if the menu is opened again.
		/// </summary>
		private static bool setDefaultLanguage = false;
		/// <summary>
		/// Set by OnStoreInitialized, so later visits to this screen skip store initialization.
		/// </summary>
		private static bool storeControllerInitialized = false;

		public static MainMenu SharedInstance;

		// debug cheat
		private bool showReset = false;
		private Rect windowRect = new Rect(Screen.width/2 - 125, Screen.height/2 - 50, 250, 100);

		void Awake()
		{
			// set up localization
			LanguageManager.SetDontDestroyOnLoad();
			
			if (!setDefaultLanguage)
			{
				setDefaultLanguage = true;

				// The saved choice is applied, else the system language.
				string languageCode = PlayerPrefs.GetString("language", string.Empty);
				// An empty or unsupported saved code falls back to the device language. The
				// default language is set as well, matching what LanguageMenu does.
				if (!LanguageManager.Instance.IsLanguageSupported(languageCode))
					languageCode = LanguageManager.Instance.GetSupportedSystemLanguageCode();
				if (LanguageManager.Instance.IsLanguageSupported(languageCode))
				{
					LanguageManager.Instance.defaultLanguage = languageCode;
					LanguageManager.Instance.ChangeLanguage(languageCode);
				}
			}
		}

		public override void Start()
		{	
			screenName = "MainMenu";

			base.Start();
			
			ScreenManager.SetScreen(screenName);
			
			EventDelegate.Add(startButton.onClick, OnStart);
			EventDelegate.Add(settingsButton.onClick, OnSettings);
			EventDelegate.Add(replaysButton.onClick, OnReplays);
			EventDelegate.Add(rateButton.onClick, OnRate);

			EventManager.OnCompletedEndFade += OnCompletedEndFade;

			if (socialLoginButton != null)
			{
				EventDelegate.Add(socialLoginButton.onClick, OnSocialLogin);
			}

			StoreEvents.OnSoomlaStoreInitialized += OnStoreInitialized;

			try {
				if (!storeControllerInitialized)
				{
					GameStore.Singleton.Initialize();
				}
			}
			catch (VirtualItemNotFoundException ex)
			{
				Debug.Log(ex);
			}

			GameManager.Singleton.UpdateNotifications();
			
			if (socialLoginButton != null)
			{
				// The login button is shown only while the user is not authenticated.
				socialLoginButton.gameObject.SetActive(!Social.localUser.authenticated);
			}
		}

		void OnCompletedEndFade()
		{
			if (nextScreen != null)
			{
				Invoke("SwitchScreen", 0.1f);
			}
		}

		public override void OnDestroy()
		{
			StoreEvents.OnSoomlaStoreInitialized -= OnStoreInitialized;
			EventManager.OnCompletedEndFade -= OnCompletedEndFade;
			base.OnDestroy();
		}
		
		void OnStart()
		{
			nextScreen = "LevelSelectMenu";

			// Colliders are turned off so that no other menu button fires during the fade.
			startButton.collider.enabled = false;
			settingsButton.collider.enabled = false;
			replaysButton.collider.enabled = false;
			rateButton.collider.enabled = false;

			EventManager.TriggerBeginEndFade("spotlight");
		}
		
		void OnSettings()
		{
			ScreenManager.PushScreen("SettingsMenu");
		}
		
		void OnReplays()
		{
			Everyplay.Show();
		}

		void OnRate()
		{
			UniRate.Instance.PromptIfNetworkAvailable();
		}

		void OnSocialLogin()
		{
			// The result is broadcast through EventManager. The button is hidden on success and
			// stays visible for a retry on failure.
			Social.localUser.Authenticate(success =>
			{
				EventManager.TriggerSocialLogin(success);
				if (socialLoginButton != null)
				{
					socialLoginButton.gameObject.SetActive(!success);
				}
			});
		}
		
		void OnStoreInitialized()
		{
			storeControllerInitialized = true;

			// Shares the "Installed" key with LevelSelectMenu, so whichever screen sees the store
			// first gives the gift.
			if (PlayerPrefs.GetInt("Installed", 0) <= 0)
			{
				GameStore.Singleton.GiveItem("currency_gem", GameManager.NEW_INSTALL_GEMS, "install");
				GameStore.Singleton.GiveItem("currency_star", GameManager.NEW_INSTALL_STARS, "install");
				PlayerPrefs.SetInt("Installed", 1);
			}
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
					// Shown after the data reset until this screen is left.
					windowRect = GUI.Window(0, windowRect, ResetWindow, "PlayerPrefs Deleted");
				}

				if (GUI.Button(new Rect(5, 80, 100, 20), "Clear Data"))
				{
					PlayerPrefs.DeleteAll();
					showReset = true;
				}

				if (GUI.Button(new Rect(5, 110, 150, 20), "Reset Achievements"))
				{
					AchievementManager.Singleton.ResetAchievements();
				}
			}
		}
	}
}
