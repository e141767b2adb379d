using UnityEngine;

namespace ValroVio
{
	/*
	 * Shoots the player into the air like a ramp */
	public class VehicleRamp : MonoBehaviour
	{
		public float force = 20.0f;
		
		void OnTriggerEnter(Collider otherCollider)
		{
			Vehicle vehicle = otherCollider.GetComponent<Vehicle>();
			if (vehicle != null)
			{
				// Any collider carrying a Vehicle component is launched, each time it enters the
				// trigger.
				vehicle.Jump(force);
			}
		}
	}
}
