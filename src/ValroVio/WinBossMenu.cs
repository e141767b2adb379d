/*
 * Screen shown after a boss win, offering a return to level select or a retry. Each choice
 * disables all three buttons, records the next transition and begins an end fade. When a fade
 * completes, NextTransition runs a tenth of a second later, stops recording, and either replaces
 * the screen with level select or reloads the level. The share button is hidden at start.
 */
using ValroVio;
using PathologicalGames;
using UnityEngine;

namespace ValroVio {
public class WinBossMenu : ScreenController {

	// inspector
	public UIButton menuButton;
    public UIButton retryButton;
    public UIButton shareReplayButton;

    // members
    private Transition nextTransition;

    public override void Start()
    {
        screenName = "WinBossMenu";
        base.Start();
        // Sets time back to normal speed in case gameplay had slowed or stopped it.
        Time.timeScale = 1;
        System.GC.Collect();

        EventDelegate.Add(menuButton.onClick, OnMenu);
        EventDelegate.Add(retryButton.onClick, OnRetry);
        EventDelegate.Add(shareReplayButton.onClick, OnShareReplay);

        EventManager.OnCompletedEndFade += OnCompletedEndFade;

        shareReplayButton.gameObject.SetActive(false);

    }

    private void Awake () {
		// Awake runs before Start, so the pool exists before the screen's own setup.
		PoolManager.Pools.Create("gear");
    }


    public override void OnDestroy() {
        EventManager.OnCompletedEndFade -= OnCompletedEndFade;
        base.OnDestroy();
    }

    /// <summary>
    /// Disabling all buttons stops a second tap from overwriting nextTransition during the fade.
    /// </summary>
    private void DisableButtons() {
        menuButton.collider.enabled = false;
        retryButton.collider.enabled = false;
        shareReplayButton.collider.enabled = false;
    }

    private void OnMenu() {
        DisableButtons();
        nextTransition = Transition.LevelSelect;
        EventManager.TriggerBeginEndFade("spotlight");
    }

    private void OnRetry() {
        DisableButtons();
        nextTransition = Transition.Replay;
        EventManager.TriggerBeginEndFade("spiral");
    }

    private void OnShareReplay() {
        if (GameManager.Singleton != null) {
            GameManager.Singleton.StopRecording();
            GameManager.Singleton.ShowSharingModal();
        }
    }

    private void OnCompletedEndFade() {
        // Any completed end fade schedules the transition. With no choice made, nextTransition
        // stays Undefined and only the recording stops.
        Invoke("NextTransition", 0.1f);
    }

    private void NextTransition() {
        if (GameManager.Singleton != null) {
            GameManager.Singleton.StopRecording();
        }

        switch (nextTransition) {
            case Transition.LevelSelect:
                StartCoroutine(ScreenManager.ReplaceScreen("LevelSelectMenu"));
                EventManager.TriggerLevelExit();
                break;
            case Transition.Replay:
                LevelManager.Singleton.LoadCurrentLevel();
                break;
        }
    }

    private enum Transition {
        Undefined,
        LevelSelect,
        Replay
    }
}

}
