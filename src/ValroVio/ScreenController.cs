/*
 * Base behaviour for a UI screen that reacts to ScreenManager's push and pop events. When another
 * screen is pushed, it deactivates itself, either by hiding its GameObject or by disabling its
 * child colliders. When a pop names it, it reactivates. Closing can tween closeScreen to zero
 * scale before asking ScreenManager to pop this screen. Subclasses set screenName and nextScreen.
 */
using UnityEngine;

namespace ValroVio {
    public class ScreenController : MonoBehaviour {
		
		public bool hideOnDeactivate = false;
        public GameObject closeScreen;
		
		protected string screenName;
		protected string nextScreen;
		
		public string ScreenName { get { return screenName; } }
        
        public virtual void Start() {
            ScreenManager.OnPushScreen += OnPushScreen;
            ScreenManager.OnPopScreen += OnPopScreen;
			
            // Analytics logs the screen only if screenName is already set when this base Start
            // runs.
            if (screenName != null && AnalyticsManager.Singleton != null) {
                AnalyticsManager.Singleton.LogScreen(screenName);
            }
        }
        
        public virtual void OnDestroy() {
            ScreenManager.OnPushScreen -= OnPushScreen;
            ScreenManager.OnPopScreen -= OnPopScreen;
        }
        
        protected virtual void OnPushScreen(string screenName) {
            // A push of any other name deactivates this screen; a push of its own name leaves it
            // as it is.
            if (screenName != this.screenName) {
                ActivateScreen(false);
            }
        }
		
		protected virtual void OnPopScreen(string screenName, string prevScreenName) {
			// ScreenManager.PopScreen passes the name of the screen now on top as this first
			// argument.
			if (screenName == this.screenName) {
				ActivateScreen(true);
			}
		}
		
		protected void CloseScreen() {
			if (closeScreen) {
				TweenScale tween = TweenScale.Begin(closeScreen, 0.25f, Vector3.zero);
				tween.method = UITweener.Method.EaseOut;
				tween.SetOnFinished(new EventDelegate.Callback(CloseImmediately));
			}
			else {
				CloseImmediately();
			}
		}
		
		private void CloseImmediately() {
			ScreenManager.PopScreen(this);
		}
		
		protected virtual void ActivateScreen(bool activate) {
			if (hideOnDeactivate) {
				NGUITools.SetActive(gameObject, activate);
			}
			else {
				// The screen stays visible, but its child colliders stop receiving hits until it
				// is reactivated.
				Collider[] colliders = gameObject.GetComponentsInChildren<Collider>();
				for (int i = 0; i < colliders.Length; i++) {
					colliders[i].enabled = activate;
				}
			}
		}
		
        protected void SwitchScreen() {
            // This replaces the whole screen stack with nextScreen, which must be set first.
            StartCoroutine(ScreenManager.ReplaceScreen(nextScreen));
        }
    }
}
