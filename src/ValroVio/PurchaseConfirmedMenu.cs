/*
 * Confirmation screen whose text comes once, in Start, from the static Description; callers set it
 * before pushing this screen.
 */
using UnityEngine;

namespace ValroVio {
	public class PurchaseConfirmedMenu : ScreenController 
	{
		public UIButton closeButton;
		public UILabel description;
		
		public static string Description;
		
		public override void Start ()
		{
			screenName = "PurchaseConfirmedMenu";
			base.Start();
			
			EventDelegate.Add (closeButton.onClick, CloseScreen);

			description.text = Description;
		}
	}
}
