/*
 * Pause screen. Resume continues the level and closes the screen. Restart sets time scale back to
 * 1 and fires the loss event. Menu fades the music to silence over one second, hides this screen
 * and starts a spiral fade. Any end fade that completes while this screen exists calls QuitLevel,
 * which moves the fade transform to the scene root, quits the level and swaps this screen for
 * ExitLevelMenu.
 */
using UnityEngine;

namespace ValroVio {
	public class PauseMenu : ScreenController
	{
		public UIButton restartButton;
		public UIButton resumeButton;
		public UIButton menuButton;
        public Transform fade;
		public override void Start ()
		{
			screenName = "PauseMenu";
			base.Start();
			System.GC.Collect();
			EventDelegate.Add(resumeButton.onClick, OnResume);
			EventDelegate.Add(restartButton.onClick, OnRestart);
			EventDelegate.Add(menuButton.onClick, OnMenu);
			EventManager.OnCompletedEndFade += OnCompletedEndFade;
		}
		
		public override void OnDestroy ()
		{
			EventManager.OnCompletedEndFade -= OnCompletedEndFade;
			base.OnDestroy();
		}
		
		void OnCompletedEndFade() {
			QuitLevel();
		}

		void OnResume() {
			GameManager.Singleton.ResumeLevel();
			CloseScreen();
		}
		
		void OnRestart() {
			Time.timeScale = 1.0f;
			EventManager.TriggerLose ();
			CloseScreen();
		}

		void OnMenu() {
			DarkTonic.MasterAudio.MasterAudio.FadePlaylistToVolume (0.0f, 1.0f);
            TweenAlpha.Begin(gameObject, 0, 0);
			EventManager.TriggerBeginEndFade ("spiral");
		}

		public void QuitLevel() {
			fade.parent = null;
			GameManager.Singleton.QuitLevel();
			EventManager.TriggerLevelExit ();
			ScreenManager.ReplaceScreenBlocking("ExitLevelMenu", false);
		}
	}
}
