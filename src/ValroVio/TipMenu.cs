/*
 * Tip screen that pauses the level when shown and, on continue, resumes it and closes. Continue
 * works only after continueDelay seconds, so an early tap is ignored.
 */
namespace ValroVio {

public class TipMenu : ScreenController {

	// inspector
	public UIButton continueButton;
	public float continueDelay = 0.75f;

	// members
	private bool canContinue;
	private float startFrameTime;

	// methods
    public override void Start() {
		screenName = "TipMenu";
		base.Start();

		EventDelegate.Add(continueButton.onClick, OnContinue);

		if (GameManager.Singleton != null) {
			GameManager.Singleton.PauseLevel();
		}

		// realtimeSinceStartup keeps advancing regardless of Time.timeScale, so the delay is
		// measured in real time.
		startFrameTime = UnityEngine.Time.realtimeSinceStartup;
    }

	void Update() {
		canContinue = UnityEngine.Time.realtimeSinceStartup - startFrameTime > continueDelay;
	}

    void OnContinue() {
		if (canContinue) {
			GameManager.Singleton.ResumeLevel();
			CloseScreen();
		}
    }
}

}
