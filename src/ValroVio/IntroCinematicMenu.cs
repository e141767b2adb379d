/*
 * Plays the intro cinematic and then leaves it, after delaySeconds or when skip is pressed. Both
 * paths run StartTransition, which mutes the playlist and asks EventManager for an end fade. When
 * the fade completes, CompleteTransition loads the hyperspace level on the first run and the level
 * select screen on later runs, using a PlayerPrefs flag to tell them apart.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

namespace ValroVio
{
	public class IntroCinematicMenu : ScreenController
	{
		public UIButton skipButton;
		public float delaySeconds = 0.0f;
		
		bool isFirstTime = false;
		
		private string CinematicKey = "CompletedCinematic";
		private string HyperspaceLevel = "HyperspaceCinematic";
		
		public override void Start()
		{
			screenName = "IntroCinematic";
			
			base.Start();

			ScreenManager.SetScreen(screenName);

			EventDelegate.Add(skipButton.onClick, OnSkip);

			Invoke("StartTransition", delaySeconds);

			EventManager.OnCompletedEndFade += OnCompletedEndFade;

			// An unset key reads as 0, so a fresh install counts as the first time.
			isFirstTime = PlayerPrefs.GetInt(CinematicKey, 0) <= 0;
		}
		
		public override void OnDestroy()
		{
			EventManager.OnCompletedEndFade -= OnCompletedEndFade;
			
			base.OnDestroy();
		}
		
		void OnCompletedEndFade()
		{
			CompleteTransition();
		}
		
		void StartTransition()
		{
			// Clears the timed call so that pressing skip and then letting the timer run does not
			// start a second fade.
			CancelInvoke("StartTransition");
			
			skipButton.gameObject.SetActive(false);
			
			MasterAudio.FadePlaylistToVolume(0, 0.5f);
			
			if (isFirstTime)
			{
				EventManager.TriggerBeginEndFade("fadeWhite");
			}
			else
			{
				EventManager.TriggerBeginEndFade("spiral");
			}
		}
		
		void CompleteTransition()
		{
			if (isFirstTime)
				nextScreen = HyperspaceLevel;
			else
				nextScreen = "LevelSelectMenu";
			
			// Set before leaving, so later launches go straight to the level select.
			PlayerPrefs.SetInt(CinematicKey, 1);
			
			if (nextScreen == HyperspaceLevel)
			{
				LevelManager.Singleton.LoadLevel(nextScreen, false);
			}
			else
			{
				StartCoroutine(ScreenManager.ReplaceScreen(nextScreen, false, true));
			}
		}
		
		void OnSkip()
		{
			StartTransition();
		}
		
		void OnGUI()
		{
			if (DebugCheats.CheatsEnabled)
			{
				if (GUI.Button(new Rect(5, Screen.height - 30, 100, 20), "Hyperspace"))
				{
					// Forces the first-time path so the hyperspace level can be reached again.
					isFirstTime = true;
					StartTransition();
				}
			}
		}
	}
}
