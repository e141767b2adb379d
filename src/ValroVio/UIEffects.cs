/*
 * Provides a bounce coroutine that scales an object to target over an eighth of a second, then
 * back to start over another eighth. Callers run it with StartCoroutine.
 */
using System.Collections;
using UnityEngine;

namespace ValroVio {

public class UIEffects : MonoBehaviour {
	public static IEnumerator Bounce(GameObject obj, float start, float target) {
		TweenScale.Begin(obj, 0.125f, target * Vector3.one);
		yield return new WaitForSeconds(0.125f);
		TweenScale.Begin(obj, 0.125f, start * Vector3.one);
	}
}

}
