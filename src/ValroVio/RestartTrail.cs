/*
 * On disable, flips the TrailRenderer's time negative. It flips the time back to positive
 * restartDelay seconds after the object is enabled again. The magnitude is kept.
 */
using UnityEngine;

namespace ValroVio {
	[RequireComponent(typeof(TrailRenderer))]
	public class RestartTrail : MonoBehaviour {

        private TrailRenderer tr;
        public float restartDelay = 0.02f;

		void Awake() {
			tr = GetComponent<TrailRenderer> ();
		}

		void OnEnable() {
			Invoke ("ResetTrail", restartDelay);
		}

		void OnDisable() {
			if (tr.time > 0) {
				tr.time *= -1f;
			}
		}

		void ResetTrail() {
			if (tr.time < 0) {
				tr.time *= -1f;
			}
		}
	}
}
