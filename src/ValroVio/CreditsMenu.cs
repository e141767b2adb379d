/*
 * Credits screen: the close button closes it, and the website button opens an external web page.
 */
using UnityEngine;

namespace ValroVio
{
	public class CreditsMenu : ScreenController
	{
		public UIButton closeButton;
		public UIButton websiteButton;
		
		public override void Start()
		{
			screenName = "CreditsMenu";
			
			base.Start();
			
			EventDelegate.Add(closeButton.onClick, () => { CloseScreen(); } );
			EventDelegate.Add(websiteButton.onClick, OnWebsite);
		}
			
		void OnWebsite()
		{
			Application.OpenURL("http://www.studio.example");
		}
	}
}
