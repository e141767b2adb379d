/*
 * Adjusts the camera's field of view once, in Awake, when the screen is narrower than a reference
 * aspect ratio.
 */
using ValroVio;
using UnityEngine;

namespace ValroVio {

[RequireComponent(typeof(Camera))]
public class ScreenAspectRatioFOV : MonoBehaviour {
	public float defaultScreenWidth = 16f;
	public float defaultScreenHeight = 9f;
	public float scaleRate = 1.0f;
	public bool onlyScaleDown = true;

	private void Awake () {
		float ratio = defaultScreenWidth / defaultScreenHeight;
		float newRatio = (float)camera.pixelWidth / (float)camera.pixelHeight;
		// With a 16:9 reference (1.778) on a 4:3 screen (1.333) and scaleRate 1, the field of view
		// is multiplied by about 1.333. While onlyScaleDown is set, wider screens keep their field
		// of view.
		if (!onlyScaleDown || ratio > newRatio) {
			camera.fieldOfView *= scaleRate*ratio / newRatio;
		}

	}

}

}
