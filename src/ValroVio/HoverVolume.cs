/*
 * Acts as a trigger volume that lifts submerged Player bodies and splashes on hard crossings.
 * While a non-kinematic body carrying a Player is inside and below the top face, a force against
 * gravity grows with the square of its depth, plus a constant flowForce. A crossing with enough
 * vertical momentum spawns a pooled splash at the nearest bounds point, which despawns after two
 * seconds. Entering also halves the body's vertical speed. Start preloads the splash into the
 * "effects" pool when an ObjectPreloader exists.
 */
using UnityEngine;

namespace ValroVio
{
	[RequireComponent (typeof(Collider))]
	public class HoverVolume : MonoBehaviour
	{
		public float lift = 25.0f;
		public float maxSpeed = 10.0f;
		public Vector3 flowForce;
		public GameObject splashEffectPrefab;
		
		void Start ()
		{
			if (ObjectPreloader.Singleton != null) {
				ObjectPreloader.Singleton.Preload("effects", splashEffectPrefab);
			}
		}
		
		void OnTriggerEnter (Collider other)
		{
			if (other.rigidbody != null && other.rigidbody.isKinematic == false) {
				float yVel = Mathf.Abs(other.rigidbody.velocity.y);
				float velocity = other.rigidbody.mass * yVel;
				// The test is mass times vertical speed. For example, mass 20 at 6 gives 120 and
				// splashes, while mass 10 at 6 gives 60 and does not.
				if (velocity > 100.0f) {
					Vector3 pos = collider.ClosestPointOnBounds(other.transform.position);
					ShowSplashEffect(pos);
					
					Vector3 vel = other.rigidbody.velocity;
					// Only the vertical component is halved, which damps the impact and keeps
					// horizontal motion.
					other.rigidbody.velocity = new Vector3(vel.x, 0.5f * vel.y, vel.z);
				}
			}
		}
		
		void OnTriggerExit (Collider other)
		{
			if (other.rigidbody != null && other.rigidbody.isKinematic == false) {
				float yVel = Mathf.Abs(other.rigidbody.velocity.y);
				float velocity = other.rigidbody.mass * yVel;
				if (velocity > 100.0f) {
					Vector3 pos = collider.ClosestPointOnBounds(other.transform.position);
					ShowSplashEffect(pos);
				}
			}
		}
		
		void OnTriggerStay (Collider other)
		{
			if (other.rigidbody && !other.rigidbody.isKinematic) {
				// top is the volume's upper face and bottom is the other collider's lowest point,
				// so depth is how far that point lies below the top.
				float top = collider.bounds.center.y + collider.bounds.size.y * 0.5f;
				float bottom = other.bounds.center.y - other.collider.bounds.size.y * 0.5f;
				float depth = top - bottom;
				if (depth > 0.0f) {
					// No force is added once upward speed reaches maxSpeed, which caps how fast
					// the lift can push.
					if (other.rigidbody.velocity.y < maxSpeed) {
						Player player = other.GetComponent<Player>();
						if (player != null) {
						// Physics.gravity points down, so the term points up. With lift 25, depth
						// 0.5 and gravity -9.81 it is about 61 upward before scaling by
						// fixedDeltaTime.
						other.rigidbody.AddForce((-lift * depth * depth * Physics.gravity + flowForce) * Time.fixedDeltaTime);
						}
					}
				}
			}
		}
		
		void ShowSplashEffect(Vector3 pos)
		{
			if (splashEffectPrefab) {
				Transform effect = PathologicalGames.PoolManager.Pools["effects"].Spawn(splashEffectPrefab, pos, Quaternion.identity);
				PathologicalGames.PoolManager.Pools["effects"].Despawn(effect, 2.0f);
			}

		}
	}
}
