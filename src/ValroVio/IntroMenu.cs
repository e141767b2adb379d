/*
 * Shows the intro screen for delay seconds (2 by default) and then switches to MainMenu through
 * the base screen switch.
 */
using UnityEngine;

namespace ValroVio
{
	public class IntroMenu : ScreenController
	{
		public float delay = 2;
		
		public override void Start()
		{	
			screenName = "IntroMenu";
			
			base.Start();
			
			Invoke("NextScene", delay);
		}
		
		void NextScene()
		{
			nextScreen = "MainMenu";
			SwitchScreen();
		}
	}
}
