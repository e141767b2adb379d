/*
 * Drives a companion object with several movement modes: it trails an anchor, detours along an arc
 * to nearby non-combat targets, hovers near enemies and strikes them with a lightning arc, or
 * rides a sidearm anchor and fires its equipped weapon. FindNextTarget runs every 0.125 s and
 * fills target and currentEnemy, which Update and MaybeAttack read each frame to choose movement
 * and attack. Weapon pickups arrive through EventManager, swap in a pooled weapon for the pickup's
 * duration, and then revert to the Inspector weapon. Game start resets this state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ValroVio
{
	[RequireComponent(typeof(EntMovement))]
	public class Sidekick : MonoBehaviour 
	{
		[Tooltip("Speed to trail anchor transform")]
		public float followSpeed = 5.0f;						
		[Tooltip("Speed to move towards enemy target")]
		public float attackSpeed = 1.0f;	
		[Tooltip("Speed to roam to enemy targets")]
		public float targetSpeed = 10.0f;	
		[Tooltip("Distance to maintain between current enemy target")]
		public float enemyDistance = 3.0f;
		[Tooltip("Animation for triggered animations [Optional]")]
		public Animator anim;
		[Tooltip("Reference to renderer for damage material effect. Leave blank to find automatically")]
		public Renderer mainRenderer;
		[Tooltip("Material briefly swapped to when this entity is damaged")]
		public Material damageMaterial;	
		[Tooltip("Transform to anchor the sidekick to")]
		public Transform followAnchor;
		[Tooltip("Transform to anchor the sidekick to when used directly as a weapon")]
		public Transform sidearmAnchor;
		[Tooltip("Weapon equipped")]
		public Weapon weapon;
		/// <summary>
		/// Captured in Awake, this weapon is never despawned, whereas any pickup weapon that
		/// replaces it is returned to the pool.
		/// </summary>
		private Weapon defaultWeapon;
		
		public LineRenderer groundAttackTrail;
		public GameObject groundEffectPrefab;
		public GameObject groundImpactPrefab;
		
		public EntMovement movement;
		public bool useAsSidearm;
		    
		private Transform target;
		private Transform currentEnemy;
		private bool groundedEnemy;
		private Vector3 targetStartPosition;
		private float targetLerp;
		private bool stopMoving;
		private Material baseMaterial;
	    public Transform cachedTransform;       
		public Rigidbody cachedRigidbody;
		private int sideArmShotsFired;		
	
	    void Awake() 
		{
		    cachedTransform = transform;
			cachedRigidbody = rigidbody;
						
			movement = GetComponent<EntMovement>();	
			defaultWeapon = weapon;
			
			if(mainRenderer == null)
			{
				if(renderer == null)
				{			
					mainRenderer = GetComponentInChildren<Renderer>();	
				}
				else
				{
					mainRenderer = renderer;
				}
			}
			
			// The material present at Awake is the one restored after the damage flash and on game
			// start.
			if(mainRenderer != null)
			{				
				baseMaterial = mainRenderer.material;
			}
			
			EventManager.OnWeaponPickup += OnWeaponPickup;
	    }	

		void Start () 
		{		
			EventManager.OnGameStart += OnGameStart;
			// The target search is polled on a timer rather than every frame, and it runs
			// regardless of game state.
			InvokeRepeating("FindNextTarget", 0.125f, 0.125f);
			
			if(ObjectPreloader.Singleton != null)
			{	
				ObjectPreloader.Singleton.Preload("effects", groundEffectPrefab);
				ObjectPreloader.Singleton.Preload("effects", groundImpactPrefab);	
			}
		}

		void OnDestroy()
		{
			EventManager.OnGameStart -= OnGameStart;
			EventManager.OnWeaponPickup -= OnWeaponPickup;
		}

		void Update()
		{
			// Once an EndOfLevel trigger sets stopMoving, all movement, rotation and attacks are
			// skipped until OnGameStart clears it.
			if(stopMoving) return;
			
			if(GameStarted()) MaybeAttack();
			
			// Movement priority is: a non-attack target first, then hovering by a live enemy, then
			// the sidearm anchor, then the follow anchor.
			if(target != null)
			{					
				targetLerp = Mathf.Clamp01(targetLerp + targetSpeed * Time.deltaTime);				
				Vector3 pos = Vector3.Lerp(targetStartPosition, target.position, targetLerp);					
				
				Vector3 bulge = new Vector3(0, -5, -10);				
				// The sine of pi times progress is 0 at both ends and 1 halfway, so the path bows
				// by the full bulge (0,-5,-10) at its midpoint. With targetSpeed 10 the trip takes
				// about 0.1 s.
				Vector3 offsetPos = Mathf.Sin(Mathf.PI * targetLerp) * bulge;
				
				cachedTransform.position = pos + offsetPos;
			}
			else if(!useAsSidearm && IsAttacking())
			{							
				// Grounded enemies are approached from the offset (-5,5,-5); other enemies from 10
				// units along negative x.
				Vector3 offset = groundedEnemy 
					? new Vector3(-5, 5, -5)
					: 10 * Vector3.left;
				
				cachedTransform.position = Vector3.Lerp(cachedTransform.position, currentEnemy.position + offset, attackSpeed * Time.deltaTime);
			}
			else if (useAsSidearm) 
			{
				cachedTransform.position = Vector3.Lerp(cachedTransform.position, sidearmAnchor.position, 100.0f * Time.deltaTime);
			}
			else
			{
				cachedTransform.position = Vector3.Lerp(cachedTransform.position, followAnchor.position, followSpeed * Time.deltaTime);
			}
												
			// Rotation follows the follow anchor in every mode, even while position tracks a
			// target or the sidearm anchor.
			cachedTransform.rotation = Quaternion.Slerp(cachedTransform.rotation, followAnchor.rotation, followSpeed * Time.deltaTime);
		}

		public void PlayAnimation(int animHash, float crossfadeSpeed = 0.125f)
		{
			if(anim != null)
				anim.CrossFade(animHash, crossfadeSpeed);
		}
		
		public void SetAnimationState(string name, bool state)
		{
			if(anim != null)
				anim.SetBool(name, state);		
		}
		
		void OnGameStart()
		{
			// The coroutine was started by name, so it can be stopped by name. Cancelling the
			// pending revert prevents a second weapon swap after this reset.
			StopCoroutine("FireLightning");
			CancelInvoke("EquipDefaultWeapon");
			EquipDefaultWeapon();
			cachedTransform.position = followAnchor.position;
			stopMoving = false;
			target = null;
			currentEnemy = null;
			groundedEnemy = false;
			groundAttackTrail.enabled = false;				
			
			SetMaterial(baseMaterial);	
		}

		void OnTriggerEnter(Collider collider)
		{		
			SidekickTarget targetCollider = collider.GetComponent<SidekickTarget>();
			
			if(targetCollider != null)
			{
				if(targetCollider.type == SidekickTarget.Action.EndOfLevel)
				{
					stopMoving = true;
				}
			}
			else if(collider.GetComponent<Projectile>() != null)
			{
				DamageStart();	
			}
		}

		void FindNextTarget()
		{
			FindNextTarget(null);
		}
		
		void FindNextTarget(Transform ignore)
		{			
			SidekickTarget nearest = SidekickTarget.FindNearest(followAnchor.position, ignore, 0.0f, 50.0f);
						
			if(nearest != null)
			{
				// Finding the current target again does nothing, so an arc in progress is not
				// restarted on every poll. An Attack target only sets the enemy and leaves any arc
				// target in place; other kinds restart the arc from the current position.
				if(nearest.cachedTransform != target)
				{				
					if(nearest.type == SidekickTarget.Action.Attack)
					{
						currentEnemy = nearest.cachedTransform;						
						groundedEnemy = nearest.isTargetGrounded;
					}
					else
					{
						target = nearest.cachedTransform;
						targetLerp = 0;
						targetStartPosition = cachedTransform.position;
					}
				}
			}
			else
			{
				// When nothing is found, only the arc target is cleared; currentEnemy stays until
				// MaybeAttack sees that it is inactive.
				target = null;
			}
		}

		bool GameStarted()
		{
			return GameManager.Singleton != null && 
				GameManager.Singleton.State == GameManager.GameState.Started;
		}
		
		bool IsAttacking()
		{
			return currentEnemy != null && currentEnemy.gameObject.activeInHierarchy;
		}
		
		bool EnemyIsDead()
		{
			return currentEnemy == null || !(currentEnemy.gameObject.activeInHierarchy);
		}
	
		void OnWeaponPickup(WeaponPickup pickup)
		{
			// Cancelling first means a new pickup's duration replaces the earlier one, rather than
			// being cut short by the earlier timer.
			CancelInvoke("EquipDefaultWeapon");								
			
			Transform weaponTransform = PathologicalGames.PoolManager.Pools["effects"].Spawn(pickup.weaponPrefab.gameObject);	
			
			if(weaponTransform != null)
			{				
				Weapon newWeapon = weaponTransform.GetComponent<Weapon>();
				
				if(newWeapon != null)
				{ 	
					// The new weapon copies the current weapon's pose, so a weapon must already be
					// equipped when a pickup arrives.
					newWeapon.cachedTransform.position = weapon.cachedTransform.position;
					newWeapon.cachedTransform.rotation = weapon.cachedTransform.rotation;
					// A replaced pickup weapon goes back to the pool; the default weapon is kept.
					if(weapon != defaultWeapon) PathologicalGames.PoolManager.Pools["effects"].Despawn(weapon.transform, true);
					
					weapon = newWeapon;
					weapon.owner = collider;
					weapon.cachedTransform.parent = cachedTransform;
					
					EventManager.TriggerWeaponChanged(weapon, pickup.duration);
					// After the pickup's duration, EquipDefaultWeapon despawns the pooled weapon
					// and restores the default.
					Invoke("EquipDefaultWeapon", pickup.duration);
				}
			}
		}

		void EquipDefaultWeapon()
		{
			if(weapon != null && weapon != defaultWeapon)
			{
				PathologicalGames.PoolManager.Pools["effects"].Despawn(weapon.transform, true);
				weapon = null;
			}
					
			weapon = defaultWeapon;
			// This passes -1 where the pickup path passes a duration.
			EventManager.TriggerWeaponChanged(weapon, -1);
		}  	
		
		void MaybeAttack()
		{
			// A destroyed or inactive enemy is dropped before an attack is chosen.
			if(EnemyIsDead())
				currentEnemy = null;

			if(useAsSidearm)
				WeaponAttack();
			else if(IsAttacking())
				LightningAttack();
		}		
		
		void WeaponAttack()
		{
			if(weapon == null) return;			
			
			// see if there's something in front of us
			if(GameEnt.FindNearestHyperspace(GameEnt.EntType.Enemy, movement.Distance, movement.Offset, true,
				-100, 100, 0, 40, 5.0f) == null) return;
			
			if(Player.Singleton == null) return;			
			
			// Shots follow the player's facing: facing positive x fires with direction 1, anything
			// else with -1.
			float direction = Player.Singleton.FacingDirection.x > 0 ? 1 : -1;
			GameObject inst = weapon.Fire(movement, direction);			
			
			if(inst != null)
			{
				
				Projectile projectile = inst.GetComponent<Projectile>();
				
				if(projectile != null && projectile.movementTrajectory == Projectile.Movement.Homing)
				{
					// Homing projectiles lock on to the nearest enemy or obstacle, searched in the
					// fire direction within one depth unit either side of the sidekick's depth.
					GameEnt.EntType homingType = GameEnt.EntType.Enemy | GameEnt.EntType.Obstacle;
					GameEnt nearest = GameEnt.FindNearestHyperspace(homingType, movement.Distance, movement.Offset, 
						direction > 0, movement.Depth - 1, movement.Depth + 1, 0, 50, 180.0f);
					
					if(nearest != null) projectile.SetHomingTarget(nearest.cachedTransform);	
				}	

				EventManager.TriggerShake(0.02f, 0.05f);
				sideArmShotsFired++;
			}				
			
		}
		
		void LightningAttack()
		{
			StartCoroutine("FireLightning");	
			EventManager.TriggerShake(0.03f, 0.05f);
			// Each call also triggers a shake and nudges the sidekick 0.1 units along negative x.
			cachedTransform.position += 0.1f * Vector3.left;			
		}
		
		protected void SetMaterial(Material mat)
		{			
			if(mainRenderer != null && mat != null)
			{			
				mainRenderer.material = mat;				
			}			
		}	
		
		IEnumerator FireLightning()
		{			
						
			if(currentEnemy == null) yield break;
						
			Vector3 startPos = cachedTransform.position;
			Vector3 targetPos = currentEnemy.position;
			
			Vector3 targetDelta = targetPos - startPos;
			float targetDistance = targetDelta.magnitude;
			
			if(targetDistance == 0) yield break;
			
			RaycastHit hitInfo;
			
			// The ray stops at the enemy's distance. If the first thing hit is not the enemy, the
			// strike is abandoned with no effects or damage.
			if(Physics.Raycast(startPos, targetDelta / targetDistance, out hitInfo, targetDistance))
			{			
				if(hitInfo.collider.transform != currentEnemy) yield break;
				
				Transform effectInstance = PathologicalGames.PoolManager.Pools["effects"].Spawn(
					groundEffectPrefab, startPos, Quaternion.identity);
				
				PathologicalGames.PoolManager.Pools["effects"].Despawn(effectInstance, 2.0f);
				
				Vector3 impactPos = hitInfo.point;
				
				Vector3 lastPoint = startPos;
			
				int i = 1;
				// Step length is random between arcLength*arcVariation and arcLength. With a
				// variation of 1.0 both bounds are 2, so every step is exactly 2 units.
				float arcLength = 2.0f;
				float arcVariation = 1.0f;
				float inaccuracy = 0.5f;
				
				groundAttackTrail.SetPosition(0, startPos);
				
				// Steps head toward the impact point with a jittered direction until they are
				// within 3 units, and then the last vertex lands exactly on the impact. A
				// straight-line gap of 10 units takes roughly four steps.
				while(Vector3.Distance(impactPos, lastPoint) > 3.0f)
				{
					groundAttackTrail.SetVertexCount(i + 1);
					
					Vector3 fwd = impactPos - lastPoint;
					fwd.Normalize();
					fwd = Randomize(fwd, inaccuracy);
					fwd *= Random.Range(arcLength * arcVariation, arcLength);
					fwd += lastPoint;
									
					groundAttackTrail.SetPosition(i, fwd);
					lastPoint = fwd;
					i++;
				}
				
				groundAttackTrail.SetVertexCount(i + 1);
				groundAttackTrail.SetPosition(i, impactPos);				
				groundAttackTrail.enabled = true;
				
				float timeElapsed = 0.0f;
				// The bolt stays visible for at least 0.05 s, and its first vertex is re-pinned to
				// the recorded start position each frame.
				while(timeElapsed < 0.05f)
				{
					yield return null;	
					groundAttackTrail.SetPosition(0, startPos);
					timeElapsed += Time.deltaTime;
				}
				
				groundAttackTrail.enabled = false;
				
				if(currentEnemy != null && currentEnemy.gameObject.activeInHierarchy)
				{
					GameEnt ent = currentEnemy.GetComponent<GameEnt>();		
		
					// Damage of 3, credited to the player, is applied only if the enemy is still
					// active and has health after the display delay.
					if(ent != null && ent.Health > 0)
					{						
						ent.TakeDamage(3, Player.Singleton);							
					}		
				}
				
				// The enemy is cleared whether or not the damage landed, so the next poll must
				// find it again before another strike.
				currentEnemy = null;
			
				Transform impactInstance = PathologicalGames.PoolManager.Pools["effects"].Spawn(
					groundImpactPrefab, impactPos, Quaternion.identity);
				
				PathologicalGames.PoolManager.Pools["effects"].Despawn(impactInstance, 2.0f);
				
			}
			
			yield break;
		}
		
		Vector3 Randomize(Vector3 newVector, float deviation)
		{
			// Each axis gets uniform noise of up to plus or minus deviation before the vector is
			// renormalized. The result is a unit vector tilted randomly off the input.
			newVector += new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f)) * deviation;
			newVector.Normalize();
			
			return newVector;
		}
		
		void DamageStart()
		{
			SetMaterial(damageMaterial);
			
			// Restarting the timer means repeated hits keep the damage material until 0.1 s after
			// the last hit.
			CancelInvoke("DamageEnd");
			Invoke("DamageEnd", 0.1f);				
		}				
		
		void DamageEnd()
		{
			SetMaterial(baseMaterial);	
		}
	}
}
