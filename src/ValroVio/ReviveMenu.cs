/*
 * Offers a timed second chance after a loss: a countdown runs while the player can pay gems or
 * watch a rewarded video, and the countdown running out or the close button leads to the loss
 * path. Start subscribes to the button, ad, store and fade-complete events, and OnDestroy removes
 * those same subscriptions. A gem purchase reaches Revive through onItemPurchased, and a watched
 * video reaches it through DidCompleteRewardedVideo and then DidDismissRewardedVideo. Revive hides
 * the window, and 0.75 seconds later ReviveInGame fires the revive event and closes the screen.
 */
using ValroVio;
using UnityEngine;
using DarkTonic.MasterAudio;
using PathologicalGames;

namespace ValroVio {
public class ReviveMenu : ScreenController {

	// inspector
	public UIButton buyButton;
	public UIButton closeButton;
	public UIButton rewardedVideoButton;
	public UILabel priceLabel;
	public UILabel countdown;
	public LevelProgressBar levelProgress;
	public UIPlaySound countdownSound;
	public GameObject preRevive; // gameObject to disable when revive occurs
	public GameObject reviveEffect;

	public GameObject mainWindow; // this is the screen that disables

	// members
	private bool earnedRevive = false;
	/// <summary>
	/// Set only on the hyperspace close path, so OnCompletedEndFade reports a loss only after the
	/// fade this screen began; end fades at other times are ignored.
	/// </summary>
	private bool closing = false;
	

	/// <summary>
	/// The first tick comes at one second and shows 10, and the tick at eleven seconds shows 0 and
	/// leaves -1. The tick at twelve seconds closes the screen.
	/// </summary>
	private int secondsRemaining = 10;

	// methods
	public override void Start() {
		screenName = "ReviveMenu";
		base.Start();

		System.GC.Collect();

		EventManager.OnCompletedEndFade += OnCompletedEndFade;

		AdManager.OnDidCompleteRewardVideo += DidCompleteRewardedVideo;
		AdManager.OnDidDismissRewardVideo += DidDismissRewardedVideo;

		EventDelegate.Add(buyButton.onClick, OnBuy);
		EventDelegate.Add(rewardedVideoButton.onClick, OnRewardedVideo);
		EventDelegate.Add(closeButton.onClick, OnClose);

		Soomla.Store.StoreEvents.OnItemPurchased += onItemPurchased;

		// setup UI components
		priceLabel.text = ((Soomla.Store.PurchaseWithVirtualItem)StorePackages.REVIVE.PurchaseType).Amount.ToString();

		if (reviveEffect != null) {			
			reviveEffect.SetActive(false);
		}

		countdown.gameObject.SetActive(false);

		// start countdown
		InvokeRepeating("Countdown", 1f, 1f);

		levelProgress.CopyMaster();
		levelProgress.GetComponent<LevelProgressBar>().AnimateCurrentCheckpoint();
		                                                      
		EventManager.TriggerBeginStartFade("spotlight");
	}

	public void OnEnable()
	{
		// With no video ready, the button is made unclickable and set to 0.75 alpha at once, and a
		// video is requested for caching. This class does not enable the button again when the
		// video arrives.
		if (!AdManager.HasRewardedVideo())
		{
			rewardedVideoButton.collider.enabled = false;
			rewardedVideoButton.state = UIButtonColor.State.Disabled;
			
			rewardedVideoButton.transform.FindChild("glow")
				.gameObject.SetActive(false);
			TweenAlpha.Begin(rewardedVideoButton.gameObject, 0, .75f);
			
			AdManager.CacheRewardedVideo();
		}
	}

	public override void OnDestroy() {
		EventManager.OnCompletedEndFade -= OnCompletedEndFade;

		AdManager.OnDidCompleteRewardVideo -= DidCompleteRewardedVideo;
		AdManager.OnDidDismissRewardVideo -= DidDismissRewardedVideo;
		
		Soomla.Store.StoreEvents.OnItemPurchased -= onItemPurchased;
		base.OnDestroy();
	}

	private void Countdown() {
		// The check comes before the display so that 0 is still shown; only the next tick, at -1,
		// closes.
		if (secondsRemaining < 0) {
			CancelInvoke("Countdown");
			OnClose();
			return;
		}

		countdownSound.Play();
		countdown.gameObject.SetActive(true);
		countdown.text = secondsRemaining.ToString();

		TweenScale tweenScale = countdown.GetComponent<TweenScale>();
		if (tweenScale != null) {
			tweenScale.ResetToBeginning();
			tweenScale.PlayForward();
		}

		secondsRemaining--;
	}

	private void OnBuy() {
		// The countdown stops as soon as buy is pressed, even when the player lacks gems and is
		// sent to the gem screen, and it is not restarted here.
		CancelInvoke("Countdown");
		int gems = GameStore.Singleton.GetItemBalance("currency_gem");
		int gemsNeeded = ((Soomla.Store.PurchaseWithVirtualItem)StorePackages.REVIVE.PurchaseType).Amount;
		if (gems < gemsNeeded) {
			ScreenManager.PushScreen("PurchaseHardMenu");
		}
		else {
			// Buying does not revive by itself; the revive waits for the store's purchase event in
			// onItemPurchased.
			GameStore.Singleton.BuyItem("revive", "revive");
		}
	}

	private void onItemPurchased(Soomla.Store.PurchasableVirtualItem pvi, string payload) {
		if (pvi.ItemId == "revive") {
			// The bought revive is used up at once, and Revive runs only if TakeItem reports
			// success.
			if(GameStore.Singleton.TakeItem("revive", 1, "revive")) {
				Revive();
		    }
		}
	}


	private void OnRewardedVideo() {

        CancelInvoke("Countdown");
        AdManager.ShowRewardedVideo();
        // Close is hidden while the video plays; DidDismissRewardedVideo shows it again when no
        // reward was earned.
        closeButton.gameObject.SetActive(false);
		
	}
	
    private void OnClose() {
        // Without a level manager, OnClose does nothing, and a timed-out countdown, already
        // cancelled, leaves the screen open.
        if (LevelManager.Singleton == null) {
            return;
        }
		// In hyperspace outside a boss fight, the loss waits for the spiral end fade to finish in
		// OnCompletedEndFade; in every other case the loss is reported at once.
		if (LevelManager.Singleton.IsHyperspace && !LevelManager.Singleton.IsBossFight) {
			closing = true;
			EventManager.TriggerBeginEndFade("spiral");
		}
		else {
			EventManager.TriggerBeginStartFade("spotlight");
			EventManager.TriggerLose();
			CloseScreen();
		}
	}

	private void DidCompleteRewardedVideo() {
		earnedRevive = true;
	}

	private void DidDismissRewardedVideo() {
		// Completion only sets the flag, so the revive runs after the ad has been dismissed and
		// not while it is still on screen.
		if (earnedRevive) {
			Revive();
		}
		else {
			closeButton.gameObject.SetActive(true);
		}
	}

	private void Revive() {
		if (reviveEffect != null) {
			reviveEffect.SetActive(true);
		}
		if (preRevive != null) {
			preRevive.SetActive(false);
		}
		CancelInvoke("Countdown");
		mainWindow.SetActive(false);

		// The delay gives the revive effect time to show before the game resumes and the screen
		// closes.
		Invoke("ReviveInGame", 0.75f);
	}

	private void ReviveInGame() {
		EventManager.TriggerBeginStartFade("spotlight");
		EventManager.TriggerRevive();
		CloseScreen();
	}

	private void OnCompletedEndFade() {
		if (closing) {
			EventManager.TriggerLose();
			CloseScreen();
		}
	}

	protected override void OnPushScreen(string screenName) {
		// Pushing another screen, such as the gem purchase screen, stops the countdown so it
		// cannot expire underneath it.
		CancelInvoke("Countdown");
		base.OnPushScreen(screenName);
	}

	private void OnGUI() {
		// When debug cheats are enabled, a screen button calls Revive directly and skips payment
		// and the video.
		if (DebugCheats.CheatsEnabled) {
			if (GUI.Button(new Rect(5f, 200f, 80f, 20f), "Force Revive")) {
				Revive();
			}
		}
	}
}

}
