/*
 * Switches gravity on for the rigidbody of any Player entering the trigger; nothing here switches
 * it back off.
 */
using UnityEngine;

namespace ValroVio {
	public class EnableGravity: MonoBehaviour {
		void OnTriggerEnter(Collider otherCollider) {
			Player p = otherCollider.GetComponent<Player>();
			if (p!=null && p.cachedRigidbody!=null) {
				p.cachedRigidbody.useGravity=true;
			}
		}
	}
}
