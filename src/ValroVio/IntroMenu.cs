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
			
			// Only sets nextScreen after the delay; the switch itself is left to ScreenController.
			Invoke("NextScene", delay);
		}
		
		void NextScene()
		{
			nextScreen = "MainMenu";
		}
	}
}
