/*
 * Makes an object disappear after the player touches it. On contact it hides the normal visual,
 * shows the triggered visual, optionally requests a screen shake, and after `delay` seconds calls
 * `OnDeath` through `Vanish`. `Awake` and `Restart` both put the visuals back to the normal state.
 */
using UnityEngine;

namespace ValroVio
{
	[RequireComponent(typeof(Collider))]
	public class Vanishing : GameEnt
	{
		[Tooltip("starting state")]
		public GameObject normalState;
		[Tooltip("state just before object vanishes")]
		public GameObject triggeredState;
		[Tooltip("delay in seconds between vanish is triggered and object disappears")]
		public float delay;
		public bool ballsmashOnly;
		public float shakeIntensity = 0.1f;
		public float shakeDecay = 0.005f;

		protected override void Awake ()
		{
			base.Awake ();
			ToggleTriggered (false);
		}

		public override void Restart ()
		{
			base.Restart ();
			ToggleTriggered (false);
		}

		protected override void OnCollisionEnter (Collision col)
		{
			base.OnCollisionEnter (col);
			if (col.gameObject == Player.Singleton.gameObject) {
				// With `ballsmashOnly` set, a collision only counts while the player is
				// ball-smashing; trigger contacts skip this check.
				if (!ballsmashOnly || Player.Singleton.IsBallSmash) {
					Activate ();
				}
			}
		}

		protected override void OnTriggerEnter (Collider otherCollider)
		{
			base.OnTriggerEnter (otherCollider);
			if (otherCollider.gameObject == Player.Singleton.gameObject) {
				Activate ();
			}
		}

		private void Activate ()
		{
			Invoke ("Vanish", delay);
			ToggleTriggered (true);
			if (shakeIntensity > 0) {
				EventManager.TriggerShake (shakeIntensity, shakeDecay);
			}
		}

		private void ToggleTriggered (bool triggered)
		{
			if (normalState != null) {
				normalState.gameObject.SetActive (!triggered);
			}
			if (triggeredState != null) {
				triggeredState.gameObject.SetActive (triggered);
			}
		}

		private void Vanish ()
		{
			OnDeath (null);
		}
	}
}
