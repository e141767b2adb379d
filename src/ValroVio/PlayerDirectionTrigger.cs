/*
 * Turns any Player entering this trigger to face the set direction; other colliders are ignored.
 */
using UnityEngine;

namespace ValroVio
{
	public class PlayerDirectionTrigger : MonoBehaviour
	{
		public Vector3 direction = Vector3.right;

		void OnTriggerEnter (Collider otherCollider)
		{
			Player player = (Player)otherCollider.GetComponent(typeof(Player));
			if (player == null) {
				return;
			}

			player.FaceDirection(direction);
		}
	}
}
