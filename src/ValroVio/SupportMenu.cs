/*
 * Support screen with a close button and two buttons that pass a mail address and a privacy page
 * to the platform through Application.OpenURL.
 */
using UnityEngine;

namespace ValroVio {
public class SupportMenu : ScreenController {

	public UIButton closeButton;
	public UIButton supportButton;
	public UIButton privacyButton;

	public override void Start() {
		screenName = "SupportMenu";
		base.Start();
	
		EventDelegate.Add(closeButton.onClick, CloseScreen);
		EventDelegate.Add(supportButton.onClick, OnSupport);
		EventDelegate.Add(privacyButton.onClick, OnPrivacy);
	}

	private void OnSupport() {
		Application.OpenURL("mailto:support@gamestudio.example");
	}
	
	private void OnPrivacy() {
		Application.OpenURL("http://www.gamestudio.example/privacy");
	}
}

}
