/*
 * Enemy entity whose LateUpdate drives movement and whose Update drives shooting. Movement waits
 * until the player is within moveProximity, and on the same wall if moveRequiresSameWall is set.
 * It then follows one MoveBehavior: it steers along a direction from UpdateMovementDirection,
 * copies the player's x movement, patrols, or falls under gravity. Following and LockToPlayer stop
 * once they pass the player or cover followForDistance. Shooting keeps at most one pending
 * FireWeapon call while the player is within shootProximity. Restart resets the movement state for
 * reuse.
 */
using UnityEngine;

namespace ValroVio
{
	[RequireComponent(typeof(Collider), typeof(Rigidbody))]
	public class Enemy : GameEnt
	{
		public enum Subtype
		{
			Octopus = 0,
			Squid,
			Drone,
			Crab,
			UFO,
			Bat,
			FallingBlock,
		}

		public enum MoveBehavior
		{
			ToPlayer = 0,
			FromPlayer,
			Straight,
			Following,
			Falling,
			Stationary,
			LockToPlayer,
			Patrol
		}

		public enum ShootBehavior
		{
			InRange = 0,
			Target,
			AutoFire
		}

		[Tooltip("Enemy subtype")]
		public Subtype subtype;

		[Tooltip("Animation for triggered animations [Optional]")]
		public Animation anim;
		
		[Tooltip("Name of idle animation")]
		public string idleAnimationName = string.Empty;
		
		[Tooltip("Name of animation played when enemy is approached by player")]
		public string startledAnimationName = string.Empty;

		[Tooltip("Name of animation played when enemy attempts to attack player")]
		public string attackAnimationName = string.Empty;
			       
		[Tooltip("Weapon for firing projectiles [Optional]")]
		public Weapon weapon;

		[Tooltip("Movement once enemy is within proximity of player")]
		public MoveBehavior moveBehavior;

		[Tooltip("Do not move until player is on the same wall?")]
		public bool moveRequiresSameWall;

		[Tooltip("Speed when moving according to move behavior")]
		public float moveSpeed = 1.0f;
		
		[Tooltip("Required proximity to player before triggering movement behavior")]
		public float moveProximity = 20.0f;

		[Tooltip("Distance in front of player to follow (if using follow behavior)")]
		public float followDistance = 5.0f;

		[Tooltip("Depth in front of player to follow (if using follow behavior)")]
		public float followDepth;

		[Tooltip("Height above player to follow (if using follow behavior)")]
		public float followHeight = 1.0f;

		[Tooltip("Distance to follow player (if using follow or lock behavior)")]
		public float followForDistance = 40.0f;

		[Tooltip("Range for patrolling back and forth")]
		public float patrolRange = 10.0f;

		[Tooltip("Shooting behavior (if weapon is equipped) once enemy is within proximity of player")]
		public ShootBehavior shootBehavior;

		[Tooltip("Required proximity to player before firing weapon (if one is equipped)")]
		public float shootProximity = 5.0f;
		
		[Tooltip("Delay between shooting at player once he is in shooting range")]
		public float shootDelay = .5f;

		[Tooltip("Make projectiles children of this object's transform")]
		public bool parentProjectile;			

		[Tooltip("Gives enemy random floating motion")]
		public bool isFloating;

		[Tooltip("Speed to float around if is floating is set")]
		public float floatingSpeed = .5f;

		[Tooltip("Distance to float around if is floating is set")]
		public float floatingOffset = 3f;

		[Tooltip("Wall enemy is moving along (will be found automatically if blank)")]
		public Wall wall;

		/// <summary>
		/// Direction applied in LateUpdate. It stays zero until movement starts, so a steering
		/// enemy that is still waiting stays put, or has its velocity set to zero each frame if it
		/// is non-kinematic.
		/// </summary>
		private Vector3 targetDir;
		/// <summary>
		/// startedMoving is set when the player first comes in range. stoppedMoving marks a
		/// finished Following or LockToPlayer run and blocks both a new start and shooting until
		/// Restart.
		/// </summary>
		private bool startedMoving;
		private bool stoppedMoving;
		/// <summary>
		/// Phase in [-1, 1) shared by patrol and floating; both advance it when both run. Its sign
		/// picks the direction, so each leg lasts 1/speed seconds.
		/// </summary>
		private float t;
		private Vector3 followOffset;
		private Vector3 followStart;
		/// <summary>
		/// The player's position at the previous LockToPlayer step; the enemy copies its x
		/// difference.
		/// </summary>
		private Vector3 lastPlayerPos;

		protected override void Awake()
		{
			base.Awake();

			entType = EntType.Enemy;
			
			if (!anim)
			{
				anim = GetComponentInChildren<Animation>();
			}
		}
		
		/// <summary>
		/// Runs on every activation. An assigned wall is kept; otherwise FindWall supplies one.
		/// </summary>
		void OnEnable()
		{
			if (!wall)
				wall = FindWall();

			UpdateWall(wall);
		}

		public override void Restart()
		{
			base.Restart();
			
			targetDir = Vector3.zero;
			startedMoving = false;
			stoppedMoving = false;

			t = 0;
			followOffset = Vector3.zero;
			followStart = Vector3.zero;
			lastPlayerPos = Vector3.zero;

			if (anim != null && idleAnimationName != string.Empty)
			{
				anim.CrossFade(idleAnimationName);
			}
		}

		protected override void Update()
		{
			base.Update();

			ShootAI();
		}
		
		protected override void OnDeath(GameEnt attacker, bool showEffect, bool bonusMultiplier)
		{
			// The kill event is raised before the base death handling runs.
			EventManager.TriggerEnemyKilled(this, attacker);
			base.OnDeath(attacker, showEffect, bonusMultiplier);
		}
		
		protected override void OnCollisionEnter(Collision col)
		{
			base.OnCollisionEnter(col);
			
			// A wall is taken from a collision only when none is set, so the first wall touched is
			// kept.
			if (!wall && col.gameObject.GetComponent<Wall>() != null)
			{
				UpdateWall(col.gameObject.GetComponent<Wall>());
			}			
		}

		void UpdateWall(Wall w)
		{
			wall = w;
		}

		void LateUpdate()
		{
			// All movement, floating included, is skipped while the main renderer is off-screen.
			// Shooting still runs from Update.
			if (mainRenderer != null && !mainRenderer.isVisible)
				return;
			
			float dt = Time.deltaTime;

			if (isFloating)
			{
				UpdateFloating(dt);
			}
			
			// The startled animation uses a fixed 10-unit range, separate from moveProximity, and
			// is not restarted while it is playing.
			if (GetPlayerDistance() < 10 && anim != null && startledAnimationName != string.Empty && !anim.IsPlaying(startledAnimationName))
			{
				anim.CrossFade(startledAnimationName, 0.25f);
			}

			// these cases handle relatively speedy enemies moving in a straight line 
			if (moveBehavior == MoveBehavior.Stationary)
			{
				// nothing to do
			}
			else if (moveBehavior == MoveBehavior.Patrol)
			{
				// Example: with moveSpeed 0.5, t rises from 0 to 1 over 2 s while moving +x, then
				// runs from -1 back to 0 over 2 s while moving -x. Each leg sums delta to 1, so it
				// covers patrolRange units.
				float delta = moveSpeed * dt;
				t += delta;
				if (t >= 1f)
					t = -1f;

				Vector3 dir = Vector3.right * Mathf.Sign(t);
				damageOrientation = dir;

				cachedRigidbody.MovePosition(cachedRigidbody.position + dir * patrolRange * delta);
			}
			else
			{
				// note: we should really – for speed – only do trajectory correction here if we are
				// _not_ stopping to attack, but we need to double check, hence updating within this function
				UpdateTrajectoryToPlayer(dt);

				if (moveBehavior == MoveBehavior.LockToPlayer)
				{
					if (startedMoving)
					{
						Vector3 playerPos = GetPlayerPosition();

						// lastPlayerPos was taken when movement began, so the first step covers
						// only what the player moved after that.
						float dx = playerPos.x - lastPlayerPos.x;
						lastPlayerPos = playerPos;

						cachedRigidbody.MovePosition(cachedRigidbody.position + Vector3.right * dx);
					}
				}
				else if (moveBehavior != MoveBehavior.Falling)
				{
					// immediate movement
					if (cachedRigidbody.isKinematic)
					{
						cachedRigidbody.MovePosition(cachedRigidbody.position + dt * moveSpeed * targetDir);
					}
					else
					{
						cachedRigidbody.velocity = moveSpeed * targetDir;
					}
				}
			}
		}
					
		/// <summary>
		/// Moves from waiting to started once the player is in range. Only Following and
		/// LockToPlayer ever go from started to stopped; other behaviors keep moving once started.
		/// </summary>
		void UpdateTrajectoryToPlayer(float dt)
		{
			if (!IsPlayerActive())
				return;
			
			// if we are not moving yet, we might have to start
			if (startedMoving)
			{
				// already moving, might have to update target
				UpdateMovementDirection(dt);
				
				// check to see if we should stop moving, because we've passed the player, or traveled far enough
				if (PassedPlayer() || Vector3.Distance(followStart, cachedTransform.position) > followForDistance)
				{
					if (moveBehavior == MoveBehavior.Following || moveBehavior == MoveBehavior.LockToPlayer)
					{
						targetDir = Vector3.zero;
						startedMoving = false;
						stoppedMoving = true;

						// Cancels a pending shot. ShootAI will not fire again while stoppedMoving
						// is set.
						CancelInvoke("FireWeapon");
						
						if (anim != null && idleAnimationName != string.Empty)
						{
							anim.CrossFade(idleAnimationName);
						}
					}
				}
			}
			else if (!stoppedMoving)
			{
				if (!moveRequiresSameWall || Player.Singleton.lastWall == wall)
				{
					// An enemy the player has already passed never starts moving.
					if (GetPlayerDistance() < moveProximity && !PassedPlayer())
					{
						ShowEmote("!");

						startedMoving = true;

						lastPlayerPos = GetPlayerPosition();
						// The follow target is the player position plus this offset on world axes;
						// the defaults put it 5 units along x and 1 unit up.
						followOffset = new Vector3(followDistance, followHeight, followDepth);
						followStart = cachedTransform.position;
					}
				}
			}
		}
		
		void UpdateMovementDirection(float dt)
		{			
			switch (moveBehavior)
			{
			case MoveBehavior.ToPlayer:
				Vector3 dir = GetPlayerDirection();				
				targetDir = dir - targetDir.y * Vector3.up;
				break;
			case MoveBehavior.FromPlayer:				
				// FromPlayer and Straight use fixed world directions, +x and -x, whatever the
				// player's position.
				targetDir = Vector3.right;
				break;				
			case MoveBehavior.Straight:	
				targetDir = -Vector3.right;
				break;				
			case MoveBehavior.Following:
				// Normalized, so speed stays moveSpeed however far away the target is. At the
				// target, the zero vector normalizes to zero.
				targetDir = (GetPlayerPosition() + followOffset - cachedRigidbody.position).normalized;
				break;
			case MoveBehavior.Falling:
				// LateUpdate does not set velocity for Falling, so gravity and this force add up
				// over frames.
				if (cachedRigidbody != null && !cachedRigidbody.isKinematic)
				{
					cachedRigidbody.useGravity = true;
					cachedRigidbody.AddForce(moveSpeed * Vector3.down);
				}
				else
				{
					Debug.Log("falling enemy requires non-kinematic rigidbody");
				}
				break;
			}		
		}

		void UpdateFloating(float dt)
		{
			float delta = floatingSpeed * dt;
			t += delta;
			if (t >= 1)
				t = -1;

			// Moves along the local up axis, floatingOffset units per leg. Each leg lasts
			// 1/floatingSpeed seconds, which is 2 s at the default 0.5.
			cachedRigidbody.MovePosition(cachedRigidbody.position + cachedTransform.up * Mathf.Sign(t) * floatingOffset * delta);
		}
						
		void ShootAI()
		{			
			// Shooting needs a weapon and an active player. It does not wait for startedMoving,
			// but stops once stoppedMoving is set.
			if (!weapon || !IsPlayerActive())
				return;

			if (!stoppedMoving && GetPlayerDistance() < shootProximity)
			{
				Vector3 dir = GetPlayerDirection();
								
				// fire weapons only if player is within range
				switch (shootBehavior)
				{
				case ShootBehavior.InRange:
					// InRange requires a dot product with forward above 0.5. Target accepts a
					// looser 0.25 and also turns the weapon toward the player. AutoFire skips the
					// facing test.
					if (Vector3.Dot(dir, cachedTransform.forward) > .5f)
					{
						BeginFire();
					}
					break;
				case ShootBehavior.Target:
					if (Vector3.Dot(dir, cachedTransform.forward) > .25f)
					{
						weapon.transform.LookAt(Player.Singleton.cachedTransform);
						BeginFire();
					}
					break;
				case ShootBehavior.AutoFire:
					BeginFire();
					break;
				}
			}
		}
		
		void BeginFire()
		{
			if (anim != null && attackAnimationName != string.Empty && !anim.IsPlaying(attackAnimationName))
			{
				anim.CrossFade(attackAnimationName, 0.25f);
			}

			// This is called every frame while in range, so a new FireWeapon is queued only once
			// the last one has fired, once per shootDelay.
			if (!IsInvoking("FireWeapon"))
				Invoke("FireWeapon", shootDelay);
		}

		void FireWeapon()
		{
			GameObject proj = weapon.Fire(null, 1.0f);

			// Parenting makes the projectile move with this enemy.
			if (proj != null && parentProjectile)
			{
				proj.transform.parent = cachedTransform;
			}
		}
		
		bool IsPlayerActive()
		{
			// A missing player and a player inactive in the hierarchy both count as inactive,
			// which halts trajectory updates and shooting.
			return Player.Singleton && Player.Singleton.gameObject.activeInHierarchy;
		}
	}
}
