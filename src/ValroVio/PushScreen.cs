/*
 * Pushes the screen named screenName after delay seconds, optionally setting time scale to 0, and
 * sets it back to 1 when a pop reports that screen as prevScreenName.
 */
using UnityEngine;

namespace ValroVio {
	public class PushScreen : MonoBehaviour {
		public string screenName;
		public bool pause;
		public float delay;
		
		void Awake() {
			
			if(pause) {
				ScreenManager.OnPopScreen += OnPopScreen;
			}
			if(delay > 0) {
				Invoke ("OpenScene", delay);
			}
		}

	

		void OnDestroy() {
			if(pause) {
				ScreenManager.OnPopScreen -= OnPopScreen;
			}
		}

		void OnPopScreen(string screenName, string prevScreenName)
		{
			if(prevScreenName == this.screenName && pause) {
				Time.timeScale = 1.0f;
			}
		}

		public void OpenScene()
		{
			if(pause) {
				Time.timeScale = 0;
			}
			
			ScreenManager.PushScreen (screenName);
		}
		
	}
}
