/*
 * Spawns pooled projectiles from an anchor on a fixed interval. Start preloads the prefab and
 * effect, then repeats SpawnProjectile every spawnRate seconds after startDelay. A spawnRate of
 * zero or less turns off automatic spawning, though SpawnProjectile can still be called. Each
 * spawn is gated on the player's distance, restarted, posed, and given velocity, torque, optional
 * random sideways speed and optional homing. It then shows a pooled muzzle effect and triggers a
 * small camera shake.
 */
using UnityEngine;
using PathologicalGames;

namespace ValroVio {
    public class ProjectileSpawner : MonoBehaviour {
        [Tooltip("anchor point to spawn projectiles")]
		public Transform anchor;
        
        [Tooltip("projectile spawned")]
		public Transform projectilePrefab;

        [Tooltip("effect when projectile is spawned (eg muzzle effect)")]
		public GameObject spawnEffect;

        [Tooltip("seconds between spawns")]
		public float spawnRate = 1.0f;

        [Tooltip("delay before first spawn")]
        public float startDelay = 0.0f;

        [Tooltip("speed of projectile spawned")]
		public float projectileSpeed = 2.0f;

        [Tooltip("speed of projectile spawned")]
		public Vector3 projectileTorque = Vector3.zero;

        [Tooltip("additional random speed along normal plane of projectile direction")]
        public bool isHoming = false;

        [Tooltip("additional random speed along normal plane of projectile direction")]
        public float randomRadialSpeed = 1.0f;

        [Tooltip("only spawn projectiles when player is within range")]
        public float playerMinRange = 25.0f;
        public float playerMaxRange = 100.0f;

        private Transform cachedTransform;

        void Awake() {
			cachedTransform = transform;
		}
		
        void Start() {
            if (ObjectPreloader.Singleton != null) {
                ObjectPreloader.Singleton.Preload("ents", projectilePrefab);
                ObjectPreloader.Singleton.Preload("effects", spawnEffect);
            }
			if (spawnRate > 0.0f) {
				InvokeRepeating("SpawnProjectile", startDelay, spawnRate);
			}
		}
		
		public void SpawnProjectile() {
            if (Player.Singleton != null) {
                float playerX = Player.Singleton.cachedTransform.position.x;
                float ourX = cachedTransform.position.x;
                // The difference is signed, so the spawner must be ahead of the player on x by 25
                // to 100 units. For example, player at 10 and spawner at 50 give 40, which spawns,
                // while a spawner behind the player gives a negative value and is skipped. With no
                // Player singleton there is no range check.
                float diffX = ourX - playerX;
                if (diffX < playerMinRange || diffX > playerMaxRange) {
                    return;
                }
            }

            Transform projectileInstance = PoolManager.Pools["ents"].Spawn(projectilePrefab);
            // The return to the pool is scheduled as soon as the projectile is spawned, for 3
            // seconds later.
            PoolManager.Pools["ents"].Despawn(projectileInstance, 3.0f);
            GameEnt gameEnt = projectileInstance.GetComponent<GameEnt>();
            if (gameEnt != null) {
                // The pooled object's earlier state is reset before the new pose and velocity are
                // set on it.
                gameEnt.Restart();
            }

			Transform anchorActual = anchor != null ? anchor : transform;

			projectileInstance.position = anchorActual.position;
			projectileInstance.rotation = anchorActual.rotation;
			if (projectileInstance.rigidbody != null) {
				projectileInstance.rigidbody.velocity = projectileSpeed * anchorActual.forward;
				projectileInstance.rigidbody.AddTorque(projectileTorque);
                if (randomRadialSpeed > 0.0f) {
                    // A random point inside the unit circle, scaled by randomRadialSpeed, is added
                    // in the anchor's right/up plane. This spreads shots sideways from forward by
                    // up to that speed.
                    Vector2 randomRadialVelocity = Random.insideUnitCircle * randomRadialSpeed;
                    projectileInstance.rigidbody.velocity += randomRadialVelocity.x * anchorActual.right + randomRadialVelocity.y * anchorActual.up;
                }
            }

            if (isHoming) {
                Projectile projectileScript = projectileInstance.GetComponent<Projectile>();
                if (projectileScript != null && Player.Singleton != null) {
                    projectileScript.SetHomingTarget(Player.Singleton.transform);
                }
            }
			
			if (spawnEffect != null) {
                Transform spawnInstance = PoolManager.Pools["effects"].Spawn(spawnEffect, anchorActual.position, anchorActual.rotation);
                // The muzzle effect goes back to its pool after 2 seconds.
                PoolManager.Pools["effects"].Despawn(spawnInstance, 2.0f);
            }
            // Shake camera
			EventManager.TriggerShake(0.05f, 0.01f);
		}
	}
}
