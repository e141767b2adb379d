/*
 * Settings screen whose buttons push other menus or call the store restore, replay, and rating
 * services. Its sliders and toggles feed audio and GameManager settings. Start loads the current
 * values only when a GameManager exists, and OnClose writes the volumes back under the same
 * condition. Music volume is also written live as its slider moves, while the effects slider has
 * no change handler and takes effect only on close.
 */
using DarkTonic.MasterAudio;

namespace ValroVio {

public class SettingsMenu : ScreenController {

	// inspector
	public UIButton restoreButton;
	public UIButton languageButton;
	public UIButton closeButton;
	public UIButton supportButton;
	public UIButton creditsButton;
	public UISlider sfxVolume;
	public UISlider musicVolume;
	public UIToggle notificationToggle;
	public UIToggle tutorialToggle;
	public UIButton replaysButton;
	public UIButton rateButton;

	// methods
    public override void Start() {
    	screenName = "SettingsMenu";
		base.Start();
	
		EventDelegate.Add(restoreButton.onClick, OnRestore);
		EventDelegate.Add(languageButton.onClick, OnLanguage);
		EventDelegate.Add(closeButton.onClick, OnClose);
		EventDelegate.Add(supportButton.onClick, OnSupport);
		EventDelegate.Add(creditsButton.onClick, OnCredits);
		EventDelegate.Add(musicVolume.onChange, OnMusicVolumeChange);
		EventDelegate.Add(notificationToggle.onChange, OnNotificationToggle);
		EventDelegate.Add(tutorialToggle.onChange, OnTutorialToggle);
		EventDelegate.Add(replaysButton.onClick, OnReplays);
		EventDelegate.Add(rateButton.onClick, OnRate);
		
		if (GameManager.Singleton != null) {
			sfxVolume.value = NGUITools.soundVolume;
			// With no saved music volume, the slider shows full volume.
			musicVolume.value = MasterAudio.PersistentAudioSettings.MusicVolume.HasValue ? MasterAudio.PersistentAudioSettings.MusicVolume.Value : 1f;
			tutorialToggle.value = GameManager.Singleton.EnableTutorials;
		}
		// The notification toggle starts off and loses its collider, so the player cannot change
		// it, though its handler stays registered.
		notificationToggle.startsActive = false;
		notificationToggle.collider.enabled = false;
    	
    }
    
    private void OnRestore() {
    	Soomla.Store.SoomlaStore.RestoreTransactions();
    }
    
    private void OnLanguage() {
    	ScreenManager.PushScreen("LanguageMenu");
    }
    
    private void OnCredits() {
    	ScreenManager.PushScreen("CreditsMenu");
    }

    private void OnSupport() {
        ScreenManager.PushScreen("SupportMenu");
    }
    
    private void OnReplays(){
    	Everyplay.Show();
    }
    
    private void OnRate() {
    	UniRate.Instance.PromptIfNetworkAvailable();
    }
    
    private void OnClose() {
    	if (GameManager.Singleton != null) {
	    	NGUITools.soundVolume = sfxVolume.value;
			// The effects slider value goes to both the NGUI sound volume and the mixer volume.
			MasterAudio.PersistentAudioSettings.MixerVolume = sfxVolume.value;
			MasterAudio.PersistentAudioSettings.MusicVolume = musicVolume.value;
		}
		
    	CloseScreen();
    }
    
    private void OnMusicVolumeChange() {
    	MasterAudio.PersistentAudioSettings.MusicVolume = musicVolume.value;
    }
    
    private void OnNotificationToggle() {
    	if (GameManager.Singleton != null) {
			GameManager.Singleton.EnableNotifications = notificationToggle.value;
			// The new flag is stored before UpdateNotifications is called, so that call sees the
			// changed setting.
			GameManager.Singleton.UpdateNotifications();
		}
    }
    
    private void OnTutorialToggle() {
    	if (GameManager.Singleton != null) {
			GameManager.Singleton.EnableTutorials = tutorialToggle.value;
		}
    }
}

}
