/*
 * Tells any Player that enters this trigger to deactivate its active pickups.
 */
using UnityEngine;

namespace ValroVio {
	[RequireComponent(typeof(Collider))]
	public class DeactivatePickup : MonoBehaviour {
		void OnTriggerEnter(Collider otherCollider) {
			// deactivate any active pickups
			Player p = otherCollider.GetComponent<Player>();
			if (p != null) {
				p.DeactivatePickups();
			}
		}
	}
}
