/*
 * End-of-level replay screen. The watch and share buttons stop the GameManager recording and then
 * open the replay or the sharing modal; both watch buttons use the same handler. Close starts a
 * spiral fade, and once it finishes the screen is replaced with the next menu.
 */
using UnityEngine;

namespace ValroVio {
	public class ReplayMenu : ScreenController {
		public UIButton watchReplayButton;
		public UIButton watchReplayButton2;
		public UIButton shareReplayButton;
		public UIButton closeButton;
		
		public Transform tvNoise;

		/// <summary>
		/// Once OnClose sets this, nothing here clears it.
		/// </summary>
		bool closing;
		
		public override void Start ()
		{
			screenName = "ReplayMenu";
			base.Start();
			EventDelegate.Add(watchReplayButton.onClick, OnWatchReplay);
			EventDelegate.Add(watchReplayButton2.onClick, OnWatchReplay);
			EventDelegate.Add(shareReplayButton.onClick, OnShareReplay);
			EventDelegate.Add (closeButton.onClick, OnClose);
			
			EventManager.OnCompletedEndFade += OnCompletedEndFade;
		}	

		public override void OnDestroy ()
		{
			EventManager.OnCompletedEndFade -= OnCompletedEndFade;
			base.OnDestroy();
		}

		/// <summary>
		/// Both handlers do nothing without a GameManager, and each stops the recording before
		/// opening its view.
		/// </summary>
		void OnShareReplay() {
			if(GameManager.Singleton != null) {
				GameManager.Singleton.StopRecording();
				GameManager.Singleton.ShowSharingModal();
			}
		}
		
		void OnWatchReplay() {
			if(GameManager.Singleton != null) {
				GameManager.Singleton.StopRecording();
				GameManager.Singleton.ShowReplay();
			}
		}

		void OnClose()
		{
			closing = true;
			EventManager.TriggerBeginEndFade ("spiral");
			// The panel turns invisible and every button is disabled as soon as the fade starts,
			// so no further tap can act or start a second fade.
			GetComponent<UIPanel>().alpha = 0;

			watchReplayButton.enabled = false;
			watchReplayButton2.enabled = false;
			shareReplayButton.enabled = false;
			closeButton.enabled = false;
			tvNoise.gameObject.SetActive(false);
		}

		/// <summary>
		/// Only the fade OnClose began counts. Daily challenge is checked first, then boss fight,
		/// and anything else goes to the regular win menu. ReplaceScreen is a coroutine, so it must
		/// run through StartCoroutine.
		/// </summary>
		void OnCompletedEndFade() {
			if(!closing) {
				return;
			}
			if(LevelManager.Singleton != null && LevelManager.Singleton.IsDailyChallenge) {
				StartCoroutine((ScreenManager.ReplaceScreen ("DailyChallenge", false)));
			}
			else if(LevelManager.Singleton != null && LevelManager.Singleton.IsBossFight) {
				StartCoroutine((ScreenManager.ReplaceScreen ("WinBossMenu", false)));
			}
			else {
				StartCoroutine((ScreenManager.ReplaceScreen ("WinMenu", false)));
			}
		}
	}
}
