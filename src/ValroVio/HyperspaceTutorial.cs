/*
 * Raises the hyperspace tutorial event whenever an object with a HyperspaceShip component enters
 * this trigger.
 */
using UnityEngine;

namespace ValroVio
{
	[RequireComponent (typeof(Collider))]
	public class HyperspaceTutorial : MonoBehaviour
	{
		void OnTriggerEnter (Collider otherCollider)
		{
			HyperspaceShip ship = (HyperspaceShip)otherCollider.GetComponent(typeof(HyperspaceShip));
			if (ship != null) {
				EventManager.TriggerHyperspaceTutorial();
			}
		}
	}
}
