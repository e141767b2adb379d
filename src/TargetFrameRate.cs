/*
 * Disables vSync once, then each frame copies target into Application.targetFrameRate when they
 * differ.
 */
using UnityEngine;

public class TargetFrameRate : MonoBehaviour {
	public int target = 60;
	
	void Start() {
		QualitySettings.vSyncCount = 0;
	}
	
	void Update() {
		if (target != Application.targetFrameRate) {
			Application.targetFrameRate = target;
			Debug.Log("Set target frame rate to " + target);
		}
	}
}
