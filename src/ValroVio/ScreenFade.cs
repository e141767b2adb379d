/*
 * Plays a named start fade and end fade and reports their completion through EventManager. A fade
 * begins on Start when autoStart is set, or when EventManager broadcasts a begin event carrying
 * this GameObject's name. Update then compares real time against each duration and, once it is
 * exceeded, calls the completion method, which clears the flag and triggers the matching completed
 * event. Starting either fade hides the other effect first.
 */
namespace ValroVio {
  using UnityEngine;

  public class ScreenFade : MonoBehaviour {

    public float startDuration = 1f;
    public float endDuration = 1f;
    
    public GameObject startEffect;
    public GameObject endEffect;

    public bool autoStart = true;

    private bool beganStart = false;
    private bool beganEnd = false;

    private float beginStartTime;
    private float beginEndTime;

    void Start() {
      EventManager.OnBeginStartFade += OnBeginStartFade;
      EventManager.OnBeginEndFade += OnBeginEndFade;

      if (startEffect != null) {
        if (autoStart) {
          this.BeginStartFade();

        } else {
          startEffect.SetActive(false);
        }
      }

      if (endEffect != null) {
        endEffect.SetActive(false);
      }
    }

    void OnDestroy() {
      EventManager.OnBeginStartFade -= OnBeginStartFade;
      EventManager.OnBeginEndFade -= OnBeginEndFade;
    }

    void Update() {
      if (beganStart) {
        // realtimeSinceStartup ignores Time.timeScale, so fades still finish while the game is
        // paused.
        if(Time.realtimeSinceStartup - this.beginStartTime > startDuration) {
          this.StartFadeCompleted();
        }
      }

      if (beganEnd) {
        if (Time.realtimeSinceStartup - this.beginEndTime > endDuration) {
          this.EndFadeCompleted();
        }
      }
    }

    /// <summary>
    /// Every ScreenFade receives each broadcast; only the one whose name matches reacts.
    /// </summary>
    void OnBeginStartFade (string name) {
      if (this.name == name) {
        BeginStartFade();
      }
    }

    void OnBeginEndFade (string name) {
      if (this.name == name) {
        BeginEndFade();
      }
    }

    void BeginStartFade() {
      if (startEffect != null) {
        CancelInvoke();

        if (endEffect != null) {
          endEffect.SetActive(false);
        }
        // Turning the effect off and then on re-enables it even when it was already active.
        startEffect.SetActive(false);
        startEffect.SetActive(true);
        beganStart = true;

        beginStartTime = CurrentTime;
      }
    }

    void BeginEndFade() {
      if (endEffect != null) {
        CancelInvoke();

        if (startEffect != null) {
          startEffect.SetActive(false);
        }
        endEffect.SetActive(false);
        endEffect.SetActive(true);
        beganEnd = true;

        beginEndTime = CurrentTime;
      }
    }

    float CurrentTime {
      get {
        // Before the first frame Time.time is 0, so a fade started from Start is stamped at 0.
        return Time.time > 0 ? Time.realtimeSinceStartup : 0;
      }
    }

    void StartFadeCompleted() {
      beganStart = false;
      // The start effect is hidden when it completes.
      startEffect.SetActive(false);
      EventManager.TriggerCompletedStartFade();
    }

    void EndFadeCompleted() {
      // Unlike the start fade, the end effect stays active after completion.
      beganEnd = false;
      EventManager.TriggerCompletedEndFade();
    }
  }
}
