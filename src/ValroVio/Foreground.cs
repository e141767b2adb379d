/*
 * Keeps a static instance and, every 0.05 seconds from Start, asks ForegroundElement for the
 * nearest unstarted element around the player and starts its foreground transition.
 */
using UnityEngine;

namespace ValroVio {
	public class Foreground : MonoBehaviour {
		public static Foreground foreground;
		public static Foreground Singleton { get { return foreground; } set { foreground = value; } }

		[Tooltip("Do not transition object if it is too close to the player")]
		public float minTransitionDistance=20;

		public Transform cachedTransform;

		public void Awake() {
			cachedTransform = transform;
			Singleton = this;
		}

		public void Start() {
			InvokeRepeating("FindNextElement", 0.05f, 0.05f);
		}

		public void OnDestroy() {
			Singleton = null;
		}

		void FindNextElement() {
			if (Player.Singleton==null) {
				return;
			}

			ForegroundElement e = ForegroundElement.FindNearest(Player.Singleton.cachedTransform.position, minTransitionDistance);
			if (e!=null && !e.Started) {
				e.TransitionForeground();
			}
		}
	}
}
