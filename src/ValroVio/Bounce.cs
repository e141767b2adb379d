/*
 * Bumper trigger that throws any non-kinematic rigidbody entering it away along its local up axis.
 * The new speed is at least minBounceSpeed, and an optional TweenScale on the same object pulses
 * each time.
 */
using UnityEngine;

namespace ValroVio
{
	[RequireComponent(typeof(Collider))]
	public class Bounce : GameEnt 
	{
		public float speedMultiplier = 1.0f;
		public float minBounceSpeed = 40;

		protected override void OnTriggerEnter(Collider otherCollider)
		{
			if (otherCollider.rigidbody != null)
			{
				Rigidbody rb = otherCollider.rigidbody;
				if (!rb.isKinematic)
				{
					Impact(rb);
				}
			}
		}

		public void Impact(Rigidbody rb)
		{
			float velocity = rb.velocity.magnitude;

			// Avoid chance of zero velocity bounce equation failure.
			if (velocity == 0)
			{
				return;
			}

			// Velocity parallel to bumper surface normal.
			if (Mathf.Abs(Vector3.Dot(rb.velocity/velocity, cachedTransform.up)) < 0.1f)
			{
				rb.velocity = 0.5f * Mathf.Max(speedMultiplier * velocity, minBounceSpeed) * 
					(rb.velocity.normalized + cachedTransform.up);
			}
			// General case.
			else
			{
				// Mirrors the unit direction about up, then scales it to max(multiplier * speed,
				// minBounceSpeed). For example, speed 60 with multiplier 1 stays at 60.
				Vector3 normalBounce = Vector3.Reflect(rb.velocity/velocity, cachedTransform.up);
				rb.velocity = Mathf.Max(speedMultiplier * velocity, minBounceSpeed) * normalBounce;
			}
			
			TweenScale scale = GetComponent<TweenScale>();
			if (scale != null)
			{
				scale.ResetToBeginning();
				scale.PlayForward();
			}
		}
	}

}
