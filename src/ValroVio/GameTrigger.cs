/*
 * Runs the bound event delegate when a Player enters the trigger.
 */
using System;
using UnityEngine;

namespace ValroVio {
	public class GameTrigger : MonoBehaviour {
		public EventDelegate Action;	

		void OnTriggerEnter(Collider otherCollider) {
			// ignore if no action is bound
			if (otherCollider.GetComponent<Player>() != null && Action != null) {
				// A disabled target behaviour is enabled first, so the delegate runs on an active
				// component.
				if (Action.target != null && !Action.isEnabled) Action.target.enabled = true;
				Action.Execute();
			}
		}
	}
}
