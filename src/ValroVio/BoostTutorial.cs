/*
 * Raises the boost tutorial event whenever a Player enters, until any powerup event arrives; after
 * that the trigger stays silent for the life of the component.
 */
using UnityEngine;

namespace ValroVio {
	[RequireComponent(typeof(Collider))]
	public class BoostTutorial : MonoBehaviour {
		bool boostUsed;

		void Start () {
			EventManager.OnPowerup += OnPowerup;
		}
		
		void OnDestroy () {
			EventManager.OnPowerup -= OnPowerup;
		}
		
		void OnTriggerEnter(Collider other) {
			if (boostUsed) return;
			if (other.GetComponent<Player>() != null) EventManager.TriggerBoostTutorial();
		}

		void OnPowerup(Powerup.PowerupType type) {
			boostUsed = true;
		}
	}
}
