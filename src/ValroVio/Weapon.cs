using UnityEngine;

namespace ValroVio
{
	/*
	 * Handles firing an projectile object into the world */
	public class Weapon : MonoBehaviour
	{
		/* 
		 * Description:		Collider of object owning this weapon (to ignore projectile collisions with this collider)
		 */
		[Tooltip("Collider of object owning this weapon (to ignore projectile collisions with this collider)")]
		public Collider owner = null;

		/* 
		 * Description:		Name of icon used by game interface
		 */
		[Tooltip("Name of icon used by game interface")]
		public string iconName = "";
		
		/* 
		 * Description:		Projectile firing speed
		 */
		[Tooltip("Projectile firing speed")]
		public float projectileSpeed = 30.0f;
		
		/* 
		 * Description:		Required delay between shots
		 */
		[Tooltip("Required delay between shots")]
		public float fireDelay = 0.25f;
		
		/* 
		 * Description:		Number of projectiles to shoot each time it's fired
		 */
		[Tooltip("Number of projectiles to shoot each time it's fired")]
		public int shotsPerFire = 1;
		
		/* 
		 * Description:		Angle between first and last projectiles if shots per fire > 1
		 */
		[Tooltip("Angle between first and last projectiles if shots per fire > 1")]
		public float shotsAngle = 60.0f;
		
		/*
		 * Description:		Muzzle effect when projectile is shot
		 */
		[Tooltip("Muzzle effect when projectile is shot")]
		public GameObject spawnEffect = null;
		
		/* 
		 * Description:		Sound when projectile is shot
		 */
		[Tooltip("Sound when projectile is shot")]
		public AudioClip spawnClip = null;
		
		/* 
		 * Description:		Projectile shot
		 */
		[Tooltip("Projectile shot")]
		public GameObject projectilePrefab = null;
		
		/* 
		 * Description:		Area of region to spawn shots for spread
		 */
		[Tooltip("Area of region to spawn shots for spread")]
		public float shotRadius = 0.0f;
		
		/* 
		 * Description:		Override for projectile damage
		 */
		[Tooltip("Override for projectile damage")]
		public int damage = 1;
		
		/* 
		 * Description:		Maximum energy stored
		 */
		[Tooltip("Maximum energy stored")]
		public float shotEnergyMax = 10.0f;
		
		/* 
		 * Description:		Energy required per fire
		 */
		[Tooltip("Energy required per fire")]
		public float shotEnergyRequired = 1.0f;
		
		/* 
		 * Description:		Energy replenish rate over time
		 */
		[Tooltip("Energy replenish rate over time")]
		public float shotEnergyReplenishRate = 3.0f;
		
		/* 
		 * Description:		Current energy
		 */
		[Tooltip("Current energy")]
		public float shotEnergy = 0.0f;
		
		public bool ignoreMovementDepth = false;
		
		public Transform cachedTransform = null;
		
		void Awake()
		{
			cachedTransform = transform; // supposedly faster
		}
		
		// Use this for initialization
		void Start()
		{
			shotEnergy = shotEnergyMax;
			
			if (ObjectPreloader.Singleton != null)
			{
				ObjectPreloader.Singleton.Preload("effects", spawnEffect);
				ObjectPreloader.Singleton.Preload("ents", projectilePrefab);
			}
		}
		
		// seconds since last fire / reload
		private float lastFire = 0.0f;
		
		// Update is called once per frame
		protected void Update()
		{
			lastFire += Time.deltaTime;
			
			shotEnergy += shotEnergyReplenishRate * Time.deltaTime;
			shotEnergy = Mathf.Min(shotEnergyMax, shotEnergy);
		}
		
		public bool IsReadyToFire()
		{
			if (lastFire < fireDelay) return false;
			// Readiness needs the energy of one fire, which Fire takes whatever the shots per fire.
			if (shotEnergy < shotEnergyRequired) return false;
			return true;
		}
		
		public GameObject Fire(EntMovement movement = null, float dir = 1.0f)
		{
			if (!IsReadyToFire()) return null;
			
			// create the projectiles and fire them
			GameObject firedObject = null;
			
			// for offset spread
			float offset = 0.0f;
			// Fans the shots from -half to +half of shotsAngle, e.g. 3 shots at 60 degrees give
			// -30, 0 and +30.
			float fanAngle = shotsPerFire > 1 ? -1.0f * this.shotsAngle * 0.5f : 0.0f;
			for (int i = 0; i < shotsPerFire; ++i)
			{
				Vector3 pos = this.cachedTransform.position;
				if (shotRadius > 0.0f)
				{
					if (movement != null) // for travel
					{
						// Each shot takes its own offset within the shot radius.
						offset = 2.0f * (Random.value - 0.5f) * this.shotRadius;
					}
					else // for top-down
					{
						// reliant on facing up
						Vector2 addPos = Random.insideUnitCircle * shotRadius;
						pos += this.cachedTransform.up * addPos.y;
					}
				}
				
				// The torque passed is four times the current fan angle.
				firedObject = ShootProjectile(pos, movement, dir, offset, 4.0f * fanAngle);
				if (shotsPerFire > 1)
				{
					fanAngle += this.shotsAngle / (shotsPerFire - 1);
				}
			}
			
			// The cost is taken once per fire, as readiness checks it.
			shotEnergy -= shotEnergyRequired;
			
			if (spawnEffect != null)
			{
				Transform flash = PathologicalGames.PoolManager.Pools["effects"].Spawn(spawnEffect, cachedTransform.position, cachedTransform.rotation);
				PathologicalGames.PoolManager.Pools["effects"].Despawn(flash, 2.0f);
			}
			
			if (spawnClip != null)
			{
				DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransformAndForget(spawnClip.name, cachedTransform);
			}
			
			lastFire = 0.0f;
			
			// Only the last projectile fired is returned.
			return firedObject;
		}
		

		protected virtual GameObject ShootProjectile(Vector3 pos, EntMovement movement, float dir, float offsetAdjust, float torque)
		{
			if (projectilePrefab == null) return null;
			
			// shoot the projectile, make it pretty
			Transform proj = PathologicalGames.PoolManager.Pools["ents"].Spawn(projectilePrefab, pos, cachedTransform.rotation);
			// The despawn is scheduled straight after the spawn, so every projectile returns to
			// the pool after 2 seconds unless something removes it first.
			PathologicalGames.PoolManager.Pools["ents"].Despawn(proj, 2.0f);
			if (proj == null) return null;
			
			Projectile projectile = proj.GetComponent<Projectile>();
			if (projectile != null && damage > 0)
			{
				projectile.damage = damage;
			}
			
			if (movement != null && projectile != null && projectile.movement != null)
			{
				projectile.Restart();

				// dir sets the sign of the speed, and the prefab's magnitude is kept.
				projectile.movement.speed = dir * Mathf.Abs(projectile.movement.speed);
				projectile.movement.Offset = movement.Offset + offsetAdjust;
				projectile.movement.Distance = movement.Distance;
				projectile.movement.torque = torque;
				if (!ignoreMovementDepth)
				{
					projectile.movement.Depth = movement.Depth;
				}

				projectile.movement.Initialize();
			}
			else if (proj.rigidbody != null && !proj.rigidbody.isKinematic)
			{
				proj.rigidbody.velocity = projectileSpeed * cachedTransform.forward;
			}
			
			// ignore collider of whatever we're shooting from
			if (owner != null && owner.enabled && proj.collider.enabled)
			{
				if (projectile != null)
				{
					projectile.owner = owner;
				}
				// Stops the projectile from hitting the weapon's own owner.
				Physics.IgnoreCollision(proj.collider, owner);
			}

			return proj.gameObject;
		}
	}
}
