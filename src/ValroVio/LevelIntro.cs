using UnityEngine;

namespace ValroVio
{
	/// <summary>
	/// Hides the main scene and HUD behind a start effect, then hands control to the level start
	/// flow.
	/// </summary>
	public class LevelIntro : MonoBehaviour
	{
		public bool startLevel = true;
		
		[Tooltip("Continue level start flow after delay")]
		public float startDelay = 2.0f;					// delay before level start logic
		public GameObject mainSceneRoot;				// main game root GameObject
		public GameObject startEffect;					// level start effect

		[Tooltip("Continue level start flow after screen is closed")]
		public string startScreenClosed;				// continue level start flow after screen is closed
		GameObject effectInstance;						// reference to effect instance
		GameObject mainCamera;							// main level camera
		
		bool activated = false;							// is level start flow activated?
		
		void Start ()
		{
			ScreenManager.OnPushScreen += OnPushScreen;
			ScreenManager.OnPopScreen += OnPopScreen;
			
			// start flow immediately
			Activate();
		}
		
		void OnDestroy ()
		{
			ScreenManager.OnPushScreen -= OnPushScreen;
			ScreenManager.OnPopScreen -= OnPopScreen;
		}
		
		void OnAccessoryEquipped (string id)
		{
			EndIntro();
		}
		
		// screen was closed
		void OnPopScreen (string screenName, string prevScreenName)
		{
			// Matches on the screen that was closed, not the one now showing.
			if (startScreenClosed == prevScreenName) {
				EndIntro();
			}
		}
		
		// screen was opened
		void OnPushScreen (string screenName)
		{
			// suspends counting for flow
			CancelInvoke("EndIntro");
		}
		
		public bool Activated {
			get {
				return activated;
			}
		}
		
		public void Activate ()
		{
			activated = true;
			
			// Event fires before visibility swaps so listeners see the intro state.
			EventManager.TriggerLevelIntro();
			
			EnableIntro(true);
			
			Invoke("EndIntro", startDelay);
		}
		
		void EnableIntro (bool enable)
		{
			if (mainSceneRoot != null) {
				// Intro and game content are mutually exclusive: enabling one hides the other.
				mainSceneRoot.SetActive(!enable);
			}
			
			if (startEffect != null) {
				startEffect.SetActive(enable);
			}
			
			if (GameInterface.Singleton != null) {
				GameInterface.Singleton.gameObject.SetActive(!enable);
			}
		}
		
		void EndIntro ()
		{
			if (activated) {
				CompleteTransition();
			}
		}
		
		void CompleteTransition ()
		{
			activated = false;
			
			EnableIntro(false);
			
			// Start level flow
			if (startLevel && GameManager.Singleton != null) {
				GameManager.Singleton.StartLevel();
			}
		}
	}
}
