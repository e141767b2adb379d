using System.Collections;
using UnityEngine;

namespace ValroVio
{
	/// <summary>
	/// Minigame goal: saves state, plays win feedback, hides the player, then returns after
	/// transitionDelay.
	/// </summary>
	[RequireComponent (typeof(Collider))]
	public class MinigameEnd : MonoBehaviour
	{
		[Tooltip("Effect played when player wins level")]
		public Transform winEffect;						// effect played when player wins level
		
		[Tooltip("Sound played when player wins level")]
		public AudioClip winClip;						// sound played when player wins level

		[Tooltip("Delay before returning to normal level")]
		public float transitionDelay = 2.0f;			// delay before returning to normal level (after effect)
	
		void OnTriggerEnter (Collider collider)
		{
			GameEnt ent = (GameEnt)collider.GetComponent(typeof(GameEnt));
			if (ent != null && (ent.Type & GameEnt.EntType.Player) != 0) {
				
				// Needs GameManager.Singleton; a null one throws here before any feedback plays.
				GameManager.Singleton.SaveGameState();
				
				// play sound
				if (winClip != null) {
					DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(winClip.name);
				}
				
				// play win effect and warp
				if (winEffect != null) {
					Instantiate(winEffect, transform.position, transform.rotation);
				}
				
				// Effect is spawned at this trigger before the player is hidden, so it appears
				// where the goal is.
				ent.gameObject.SetActive(false);

				Invoke("ReturnToLevel", transitionDelay);
			}
		}
		
		void ReturnToLevel ()
		{
			// back to the level the minigame was launched from, resumed at its checkpoint with the stars saved above
			LevelManager.Singleton.LoadCurrentLevel(true);
			ScreenManager.ReplaceScreenBlocking("Game", true);
			LevelManager.Singleton.StartCoroutine(Revive());
		}
		
		// the level's objects start on the frame after the load; the revive comes after them
		static IEnumerator Revive ()
		{
			yield return null;
			EventManager.TriggerRevive();
		}
	}
}
