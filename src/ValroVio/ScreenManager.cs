/*
 * A static stack of screen (scene) names, with events for push and pop. ReplaceScreen and
 * ReplaceScreenBlocking reset the stack to one name and load that scene, raising EventManager's
 * scene-load events around the load. PushScreen adds a name, starts an additive load without
 * waiting and raises OnPushScreen. PopScreen drops the top name, destroys the screen object and
 * raises OnPopScreen. CurrentScreen reads the top name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ValroVio {

    public class ScreenManager : MonoBehaviour {

        public delegate void PushScreenEvent(string screenName);
        public static event PushScreenEvent OnPushScreen;
        public delegate void PopScreenEvent(string screenName, string prevScreenName);
        public static event PopScreenEvent OnPopScreen;
 
		public static void TriggerPushScreen(string screenName) {
            if (OnPushScreen != null)
                OnPushScreen(screenName);
		}
		
		public static void TriggerPopScreen(string screenName, string prevScreenName) {
			if (OnPopScreen != null)
                OnPopScreen(screenName, prevScreenName);
		}
		
        /// <summary>
        /// Static, so it persists across scene loads; the last element is the current screen.
        /// </summary>
        private static List<string> screens = new List<string>();
		
        /// <summary>
        /// Must be run through StartCoroutine; with started false, both scene-load events are
        /// skipped.
        /// </summary>
        public static IEnumerator ReplaceScreen(string screenName, bool additive = false, bool started = true) {
            screens.Clear();
			screens.Add(screenName);
			
			if (started) EventManager.TriggerSceneLoad();
            Application.backgroundLoadingPriority = ThreadPriority.Low;
            AsyncOperation asyncOp;
            if (additive) {
                asyncOp = Application.LoadLevelAdditiveAsync(screenName);
            }
            else {
                asyncOp = Application.LoadLevelAsync(screenName);
            }
            // A null operation ends the wait at once.
            while (asyncOp != null && asyncOp.isDone == false) { 
				yield return null;
			}
			if (started) EventManager.TriggerSceneLoadCompleted();
		}
		
        public static void ReplaceScreenBlocking(string screenName, bool additive = false) {
            screens.Clear();
            screens.Add(screenName);
            EventManager.TriggerSceneLoad();
            if (additive) {
                Application.LoadLevelAdditive(screenName);
            }
            else {
                Application.LoadLevel(screenName);
            }
            EventManager.TriggerSceneLoadCompleted();
        }
		
		public static void PushScreen(string screenName) {
			screens.Add(screenName);
			Application.LoadLevelAdditiveAsync(screenName);
			TriggerPushScreen(screenName);
		}

        /// <summary>
        /// Records a name without loading a scene or raising any event.
        /// </summary>
        public static void SetScreen(string screenName) {
            screens.Add(screenName);
        }
		
		public static void PopScreen(ScreenController screen) {
			string prevScreenName = null;
            string screenName = screen.ScreenName;
			if (screens.Count > 0) {
				screens.RemoveAt(screens.Count - 1);
				// With the stack [Menu, Shop], Shop is removed and prev becomes Menu. The top is
				// removed whatever the closing screen's name, and an empty stack leaves prev null.
				prevScreenName = screens.Count > 0 ? screens[screens.Count - 1] : null;
			}
			Destroy(screen.gameObject);
			// The new top name goes in the event's first argument, and the closed screen's name
			// goes in the second.
			TriggerPopScreen(prevScreenName, screenName);
		}

        public static string CurrentScreen { get { return screens.Count > 0 ? screens[screens.Count - 1] : null; } }
    }
}
