/*
 * Drives an enemy ship along a wormhole through `EntMovement`. `LateUpdate` aims it at the
 * player's movement and rebuilds a sideways force each frame from avoidance and pursuit. That
 * force turns into angular speed that shifts the ship's offset around the circumference. The ship
 * fires after a short tell when the player is in range, and despawns once it falls far behind. On
 * death it releases a prepared group of children and rolls for a loot drop. A static list of live
 * instances is shared for avoidance and counting.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace ValroVio
{
	[RequireComponent(typeof(EntMovement))]
	public class WarpShip : GameEnt
	{
        public enum Subtype
        {
            Drone,
            HeavyDrone,
            Asteroid,
			UFO,
			Sidekick,

            // deprecated
            Wall,
            Fodder,
            Barrel,
            Snake,
            Octopus,
            SpacePig
        }

		[Tooltip("Enemy subtype")]
        public Subtype subtype;
		[Tooltip("Shoot when within range of player and a weapon is equipped")]
		public float shootRange = 20.0f;
		[Tooltip("Shoot when player is beyond this distance and a weapon is equipped")]
		public float minShootDistance = 10.0f;
		[Tooltip("Weapon used")]
		public Weapon weapon;
		[Tooltip("Moves towards player along wormhole circumference")]
		public float attackFacingForce = 1.0f;
		[Tooltip("Auto disable when player moves distance ahead")]
		public float disableAfterDistance = 10.0f;
		[Tooltip("Attempt to avoid incoming ships")]
		public bool avoidShips = true;
		[Tooltip("tell effect prefab")]
		public GameObject shootTellPrefab;
		public GameObject damageHudTextPrefab;

		[Tooltip("Liklihood of extra critical hit damage")]
        public float criticalHitProbability = 0.125f;

		[Tooltip("Spawns prefab when it is killed")]
		public Transform childrenOnDeath;
		public Transform[] lootDrops;
		public float[] dropRates;

		public Animator anim;

        public bool reactToDamage = true;

        private float force;
		private float angularSpeed;
		private HUDText damageText;

		private Transform childrenOnDeathInstance;

		/// <summary>
		/// Every instance adds itself in `Awake` and removes itself in `OnDestroy`; the list
		/// includes inactive ships.
		/// </summary>
		private static List<WarpShip> ships = new List<WarpShip> ();

		/// <summary>
		/// Counts only ships whose objects are active in the hierarchy.
		/// </summary>
		public static int ShipsRemaining {
			get {
				int count = ships.Count;
				int remaining = 0;
				for (int i = 0; i < count; ++i) {
					if (ships [i].gameObject.activeInHierarchy) {
						++remaining;
					}
				}
				return remaining;
			}
		}

		#region implemented abstract members of GameEnt

		protected override void Awake ()
		{
			base.Awake ();
			entType = EntType.Enemy;
			movement = GetComponent<EntMovement> ();
			movement.StopMoving ();
			ships.Add (this);
			// Rescales `dropRates` in place once, so later drops use the normalized values.
			NormalizeLootDrops ();
		}

		protected override void Start ()
		{
			if (ObjectPreloader.Singleton != null) {
				ObjectPreloader.Singleton.Preload ("effects", shootTellPrefab);
			}
		}

		protected override void OnDestroy ()
		{
			if (childrenOnDeathInstance != null) {
				Destroy (childrenOnDeathInstance.gameObject);
				childrenOnDeathInstance = null;
			}
			ships.Remove (this);
			base.OnDestroy ();
		}

		public override void Restart ()
		{
			base.Restart ();
			force = 0.0f;
			angularSpeed = 0.0f;
			// Ships set to come from behind start hidden; `LateUpdate` shows them once they move.
			Show (!movement.comeFromBehind);
			movement.Reset ();
			movement.StopMoving ();
			damageText = null;
			ShowCrosshair (false);
			// Creates the death children once and keeps them inactive until death.
			PrepareEffects ();
		}

		#endregion

		#region overrides

		protected override void OnDeath (GameEnt attacker, bool showEffect = true, bool bonusMultiplier = false)
		{
			// The kill event is raised before the base death handling.
			EventManager.TriggerWarpShipKilled (this, attacker);
			base.OnDeath (attacker, showEffect, bonusMultiplier);
			// spawn children
			if (childrenOnDeathInstance != null) {
				childrenOnDeathInstance.position = cachedTransform.position;
				childrenOnDeathInstance.rotation = cachedTransform.rotation;
				childrenOnDeathInstance.gameObject.SetActive (true);
				HyperspaceMovement hyperMovement = movement as HyperspaceMovement;
				bool isHyper = hyperMovement != null;
				// Each child starts at the ship's distance and depth; with hyperspace movement,
				// its offset is shifted by its own torque divided by 2π.
				foreach (var movement in childrenOnDeathInstance.GetComponentsInChildren<EntMovement>()) {
					movement.Distance = this.movement.Distance;
					if (isHyper) {
						movement.Offset = isHyper ? this.movement.Offset + movement.torque / (Mathf.PI * 2.0f) : this.movement.Offset + 2.5f;
					}
					movement.Depth = this.movement.Depth;
					movement.gameObject.SetActive (true);
				}
			}
				
			// drop loot
			DropLoot ();
		}

		#endregion

		/// <summary>
		/// Make sure all loot drop values add up to 1.0
		/// </summary>
		private void NormalizeLootDrops ()
		{
			// Example: rates [1, 3] become [0.25, 0.75]. Null arrays, unequal lengths or a zero
			// total leave the rates as they are.
			if (lootDrops == null || dropRates == null) {
				return;
			}
			if (lootDrops.Length != dropRates.Length) {
				return;
			}
			float total = 0.0f;
			for (int i = 0; i < dropRates.Length; ++i) {
				total += dropRates [i];
			}
			if (total > 0.0f) {
				for (int i = 0; i < dropRates.Length; ++i) {
					dropRates [i] /= total;
				}
			}
		}

		private void DropLoot ()
		{
			if (lootDrops == null || dropRates == null) {
				return;
			}
			if (lootDrops.Length != dropRates.Length) {
				return;
			}
			// Cumulative roll: with rates [0.25, 0.75], a value of 0.6 passes 0.25, stops at 1.0
			// and picks the second drop; a null entry there means no drop.
			float rand = UnityEngine.Random.value;
			float chance = 0.0f;
			for (int i = 0; i < lootDrops.Length; ++i) {
				chance += dropRates [i];
				if (rand <= chance) {
                    if (lootDrops[i] == null)
                    {
                        break;
                    }

					var drop = PathologicalGames.PoolManager.Pools["ents"].Spawn(lootDrops[i]);
                   	PathologicalGames.PoolManager.Pools["ents"].Despawn(drop, 6.0f);
                    drop.position = cachedTransform.position;
                    drop.rotation = cachedTransform.rotation;
					var entMovement = drop.GetComponent<EntMovement>();
					entMovement.Distance = movement.Distance;
					entMovement.Offset = movement.Offset;
					entMovement.Depth = movement.Depth;
					entMovement.Initialize();
					break;
				}
			}
		}

		protected virtual void LateUpdate ()
		{
			if (GameManager.Singleton != null) {
				movement.target = GameManager.Singleton.CurrentPlayerTargetMovement;
			}
			// Angular speed loses a fraction equal to the frame time each frame.
			angularSpeed *= (1.0f - Time.deltaTime);
			// Force is rebuilt from zero each frame by `AvoidShips` and then `Move`.
			force = 0.0f;
			AvoidShips ();
			Attack ();
			Move ();
			if (movement.IsMoving) {
				Show (true);
			}
			if (force != 0) {
				angularSpeed += force * Time.deltaTime;
				// Caps angular speed at 20 either way, however strong the force.
				angularSpeed = Mathf.Clamp (angularSpeed, -20.0f, 20.0f);
				movement.Offset += angularSpeed * Time.deltaTime;
			}
			if (movement != null) {
				// Leaving the level counts as a death with no attacker; falling more than
				// `disableAfterDistance` behind the target despawns the ship without a death.
				if (movement.IsOutsideLevel ()) {
					OnDeath (null);
				} else if (movement.target != null && movement.target.Distance - movement.Distance > disableAfterDistance) {
					Despawn();
				}
			}
		}

		private void AvoidShips ()
		{
			if (movement.InFormation) {
				return;
			}
			if (!avoidShips) {
				return;
			}
			if (!IsVisible) {
				return;
			}
			for (int i = 0, count = ships.Count; i < count; ++i) {
				WarpShip otherShip = ships [i];
				if (otherShip != this) {
					float depth = movement.Depth - otherShip.movement.Depth;
					float displacement = movement.DisplacementFrom (otherShip.movement);
					// Only ships within 1 unit of depth and 20 units of displacement push each
					// other.
					if ((depth > 0.0f ? depth : -depth) <= 1.0f) {
						if ((displacement > 0.0f ? displacement : -displacement) < 20.0f) {
							float angle = -movement.OffsetFrom (otherShip.movement);
							if ((angle > 0 ? angle : -angle) > 0.1f) {
								// Inverse-square push: an angle of 0.5 adds 10000 / 0.25 = 40000.
								// Angles within 0.1 are skipped, which keeps the value finite.
								force += 10000 * Mathf.Sign (angle) / (angle * angle);
							}
						}
					}
				}
			}
		}

		protected virtual void Attack ()
		{
			if (weapon == null) {
				return;
			}
			if (!IsVisible) {
				return;
			}
			if (movement.target != null) {
				float distance = movement.DisplacementFromTarget ();
				float forwardDirection = movement.faceForward ? 1.0f : -1.0f;
				float abs = Mathf.Abs (distance);
				// Needs the displacement's sign to be opposite the facing sign and its size
				// between `minShootDistance` and `shootRange`, i.e. 10 to 20 with defaults.
				if (distance * forwardDirection < 0 && abs > minShootDistance && abs < shootRange) {
					float angle = movement.OffsetFromTarget ();
					if (angle < 30.0f) {
						PrepareWeaponFire ();
					}
				}
			}
		}

		/// <summary>
		/// Plays the tell animation and effect, then fires 0.5 s later; the `IsInvoking` check
		/// keeps a pending shot from being queued twice.
		/// </summary>
		private void PrepareWeaponFire ()
		{
			// fire
			if (weapon.IsReadyToFire () && !IsInvoking ("FireWeapon")) {
                if (anim != null)
                {
                    anim.SetTrigger("enemyWarpTell");
                }

				if (shootTellPrefab != null) {
                                	var shootTell = PathologicalGames.PoolManager.Pools["effects"].Spawn(shootTellPrefab);
                                	PathologicalGames.PoolManager.Pools["effects"].Despawn(shootTell, 2);

				    if (shootTell != null) {
				    	// Parented so the tell effect follows the ship.
				    	shootTell.parent = cachedTransform;
					    shootTell.localPosition = Vector3.zero;
				    }
				}
				Invoke ("FireWeapon", 0.5f);
			}
		}

		protected virtual void FireWeapon ()
		{
			// The facing sign picks the firing direction; homing projectiles are locked onto the
			// player's current target.
			var weaponBullet = weapon.Fire (movement, movement.faceForward ? 1.0f : -1.0f);
			if (weaponBullet != null) {
				Projectile projectile = weaponBullet.GetComponent<Projectile> ();
				if (projectile != null && GameManager.Singleton != null 
					&& projectile.movementTrajectory == Projectile.Movement.Homing) {
					projectile.SetHomingTarget (GameManager.Singleton.CurrentPlayerTarget);
				}
                if (anim != null)
                {
                    anim.SetTrigger("enemyWarpShoot");
                }
			}
		}

        protected override void OnDamage(int damage, GameEnt attacker)
        {
            // Roughly one hit in eight at the default probability shows a critical label and
            // starts a one-second destroy countdown; this happens only with an emote prefab and no
            // countdown already running.
            if (emotePrefab != null && UnityEngine.Random.value < criticalHitProbability && detonationTime < 0) {
				string critText = SmartLocalization.LanguageManager.Instance.GetTextValue ("CriticalHitLabel");
				ShowEmote(critText, null, 0.0f);
				StartDestroyCountdown (1.0f);
			}
            if (anim != null)
            {
                anim.SetTrigger("enemyHitDamage");
            }

            if (damageHudTextPrefab != null)
            {
                // Damage numbers add into one HUD text until `Restart` clears it.
                if (damageText != null)
                {
                    damageText.Add(-damage, Color.white);
                }
                else
                {
                    damageText = ShowEmote(damageHudTextPrefab, -damage) as HUDText;
                }
            }

            if (reactToDamage && movement != null)
            {
                // Knocks the ship back one unit against its facing.
                movement.Distance += movement.faceForward ? -1.0f : 1.0f;
            }
            base.OnDamage(damage, attacker);
        }

		protected virtual void Move ()
		{
			if (movement.InFormation) {
				return;
			}
			if (!IsVisible) {
				return;
			}
			if (movement.IsFollowing) {
				// Pursuit force toward the target is added only while the total force is under 30
				// in size; since `Move` runs after `AvoidShips`, avoidance counts toward that
				// limit.
				if ((force > 0 ? force : -force) < 30.0f) {
					force += attackFacingForce * movement.OffsetFromTarget ();
				}
			}
		}

		protected override void PrepareEffects ()
		{
			base.PrepareEffects ();
			if (childrenOnDeath != null) {
				// The instance is reused across restarts instead of being recreated.
				if (childrenOnDeathInstance == null) {
					childrenOnDeathInstance = Instantiate (childrenOnDeath) as Transform;
				}
				childrenOnDeathInstance.gameObject.SetActive (false);
			}
		}
	}
}
