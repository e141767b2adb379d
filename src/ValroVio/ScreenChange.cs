/*
 * After delaySeconds, moves to nextScreen by replacing the current screen or pushing on top of it.
 * When fadeOut is set, it first fades the playlist and the picture out and waits for the end fade
 * to complete. destroyObject is destroyed just before the screen change.
 */
using DarkTonic.MasterAudio;
using ValroVio;
using UnityEngine;

namespace ValroVio {

public class ScreenChange : MonoBehaviour {

	// inspector
	public string nextScreen;
	public float delaySeconds;
	public bool fadeOut;
	public string fadeName;
	public GameObject destroyObject;
	public bool replaceCurrentScreen = true;

	/// <summary>
	/// Set while this object's own fade is running, so an end fade begun elsewhere does not trigger
	/// the screen change.
	/// </summary>
	private bool fading;

	private void Start() {
		Invoke("StartTransition", delaySeconds);
	    EventManager.OnCompletedEndFade += OnCompletedEndFade;
	}

    private void OnDestroy() { EventManager.OnCompletedEndFade -= OnCompletedEndFade; }

    /// <summary>
    /// Only the end fade this object began completes the transition, and only once.
    /// </summary>
    void OnCompletedEndFade() { if (fading) { fading = false; CompleteTransition(); } }

	private void StartTransition() {
		CancelInvoke("StartTransition");

		if (fadeOut) {
			fading = true;
			// The music fades to silence over half a second alongside the named visual fade.
			MasterAudio.FadePlaylistToVolume (0f, .5f);
			EventManager.TriggerBeginEndFade(fadeName);
		}
		else {
			CompleteTransition();
		}
	}

	private void CompleteTransition() {
		if (destroyObject != null) {
			Destroy(destroyObject);
		}
		if (replaceCurrentScreen) {
			// ReplaceScreen is a coroutine and must run through StartCoroutine, while PushScreen
			// is a plain call.
			StartCoroutine(ScreenManager.ReplaceScreen(nextScreen));
		}
		else {
			ScreenManager.PushScreen(nextScreen);
		}
	}
}

}
