/*
 * Pushes a tip screen once when the player enters this trigger with tutorials enabled.
 */
using UnityEngine;

namespace ValroVio
{
	public class TipTrigger : MonoBehaviour
	{
		public string screenName;
		
		private bool alreadyShown = false;
		public bool showOnlyOnce = true;
		
		void OnTriggerEnter(Collider otherCollider)
		{
			if (showOnlyOnce && alreadyShown) return;
			if (otherCollider.GetComponent<Player>() == null) return;
			
			if (GameManager.Singleton != null && GameManager.Singleton.EnableTutorials)
			{
				// This is set only when the screen is pushed, so passing with tutorials off keeps
				// the tip.
				alreadyShown = true;
				ScreenManager.PushScreen(screenName);
			}
		}
	}
}
