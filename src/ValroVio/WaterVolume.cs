/*
 * Water trigger volume. It slows, lifts and pushes non-kinematic rigidbodies inside it. Pooled
 * splash effects spawn when a body with enough vertical momentum crosses the top of the volume.
 * The splash prefab is preloaded into the "effects" pool at start.
 */
using UnityEngine;

namespace ValroVio
{
	[RequireComponent (typeof(Collider))]
	public class WaterVolume : MonoBehaviour
	{
		// used to slow down objets entering this volume
		public float fluidDensity = 25.0f;
		public float friction = 5.0f;
		public Vector3 flowForce = Vector3.zero;
		
		public float playerSpeedMultiplier = 1.0f;
		
		public GameObject splashEffectPrefab = null;
		
		void Start()
		{
			if (ObjectPreloader.Singleton != null)
			{
				ObjectPreloader.Singleton.Preload("effects", splashEffectPrefab);
			}
		}
		
		void OnTriggerEnter(Collider other)
		{
			if (other.rigidbody != null && !other.rigidbody.isKinematic)
			{
				float vy = Mathf.Abs(other.rigidbody.velocity.y);
				// Momentum is mass times vertical speed; e.g. mass 2 at 60 units/s gives 120,
				// above the 100 threshold.
				float momentum = other.rigidbody.mass * vy;
				if (momentum > 100.0f)
				{
					Vector3 point = this.collider.ClosestPointOnBounds(other.transform.position);
					ShowSplashEffect(point);
					
					// splash down!
					Vector3 vel = other.rigidbody.velocity;
					// Horizontal velocity is kept, but the plunge speed becomes a fixed 5
					// downward.
					other.rigidbody.velocity = new Vector3(vel.x, -5.0f, vel.z);
				}
			}
		}
		
		void OnTriggerExit(Collider other)
		{
			if (other.rigidbody != null && !other.rigidbody.isKinematic)
			{
				float vy = Mathf.Abs(other.rigidbody.velocity.y);
				float momentum = other.rigidbody.mass * vy;
				if (momentum > 100.0f)
				{
					Vector3 point = this.collider.ClosestPointOnBounds(other.transform.position);
					ShowSplashEffect(point);
				}
			}
		}
		
		void OnTriggerStay(Collider other)
		{
			if (other.rigidbody && !other.rigidbody.isKinematic)
			{
				// apply friction against fall speed
				other.rigidbody.velocity = (1.0f - friction * Time.fixedDeltaTime) * other.rigidbody.velocity;
				
				// apply buoyancy and flow
				other.rigidbody.AddForce((-fluidDensity * Physics.gravity + flowForce) * Time.fixedDeltaTime);
			}
		}
		
		void ShowSplashEffect(Vector3 pos)
		{
			if (splashEffectPrefab != null)
			{
				// Splashes appear only away from the side edges (within 49% of the width from the
				// center) and above the center.
				if (Mathf.Abs(pos.x - this.collider.bounds.center.x) < 0.49f * this.collider.bounds.size.x)
				{
					if (pos.y > this.collider.bounds.center.y)
					{
						Transform effect = PathologicalGames.PoolManager.Pools["effects"].Spawn(splashEffectPrefab, pos, Quaternion.identity);
						// The splash returns to the pool after two seconds.
						PathologicalGames.PoolManager.Pools["effects"].Despawn(effect, 2.0f);
					}
				}
			}
		}
	}
}
