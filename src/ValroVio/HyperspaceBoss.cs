/*
 * Boss fought in hyperspace movement that alternates between Attack and Retreat. In Attack it
 * closes to attackDistance, tracks the player ship's offset and fires from alternating arms on a
 * repeating timer. In Retreat it backs off to retreatDistance without collision and activates the
 * current enemy formation; Update sends it back to Attack once WarpShip.ShipsRemaining reaches
 * zero. Damage counts only during Attack, and a depleted stageHealth causes a retreat while
 * formations remain. Checkpoint events save health, state, stage and stage health, so a revive can
 * resume the fight mid-combat.
 */
using UnityEngine;
using PathologicalGames;

namespace ValroVio
{
	[RequireComponent(typeof(HyperspaceMovement))]
	public class HyperspaceBoss : Boss 
	{
		// Private types.
		private enum AIState { Pregame, Intro, Attack, Retreat, Dead }

		// Public.
		public Weapon[] weaponsLeft;
		public Weapon[] weaponsRight;
		public Formation[] enemyStages;
		public float attackDistance = 40;
		public float retreatDistance = 200;
		public float startDelay = 2;
		public float fireDelay = 0.25f;
		public int attackStageHealth = 20;
		public GameObject retreatPrefab;
		public GameObject attackPrefab;
		public Animator anim;

		// Private.
		int stageHealth;
		int currentStage;

		/// <summary>
		/// Set by OnRevive and used up by the next Restart to restore the checkpoint snapshot.
		/// </summary>
		bool revived;
		int checkpointHealth;
		AIState checkpointState;
		int checkpointStage;
		int checkpointStageHealth;

		/// <summary>
		/// Starts at -1 so the first shot advances to 0, the left arm.
		/// </summary>
		int lastArmIndex = -1;
		AIState state;

		protected override void Awake() 
		{
			base.Awake();

			// The movement component is fetched here, before Start, Restart and LateUpdate use it.
			movement = GetComponent<HyperspaceMovement>();

			EventManager.OnNewCheckpoint += OnNewCheckpoint;
			EventManager.OnRevive += OnRevive;
			EventManager.OnLose += OnLose;

			// Hide all enemy stages.
			DisableEnemyFormations();
		}

		protected override void Start()
		{
			base.Start();

			EnterState(AIState.Pregame);

			if (ObjectPreloader.Singleton != null)
			{
				ObjectPreloader.Singleton.Preload("effects", attackPrefab);
				ObjectPreloader.Singleton.Preload("effects", retreatPrefab);
			}
		}

		protected override void OnDestroy()
		{
			EventManager.OnNewCheckpoint -= OnNewCheckpoint;
			EventManager.OnRevive -= OnRevive;
			EventManager.OnLose -= OnLose;

			base.OnDestroy();
		}

		public override void Restart()
		{
			base.Restart();

			// Boss was revived from a mid-combat checkpoint so reset to checkpoint state.
			if (revived)
			{
				health = checkpointHealth;
				// Forcing Pregame first makes the following EnterState exit a state with no exit
				// work, rather than, say, incrementing currentStage when leaving Retreat.
				state = AIState.Pregame;
				currentStage = checkpointStage;
				stageHealth = checkpointStageHealth;
				EnterState(checkpointState);
				EventManager.TriggerBossHealthChanged(this);
			}
			// Combat restart.
			else
			{
				currentStage = 0;
				stageHealth = attackStageHealth;
				EnterState(AIState.Pregame);
			}
			// Cleared so that a later plain Restart starts the fight again from stage 0.
			revived = false;

			// No enemies spawn until combat begins.
			DisableEnemyFormations();

			// Return to pre-game position.
			movement.Reset();
			// After the movement reset, the boss is placed at its retreat distance.
			movement.Distance = retreatDistance;
		}

		protected override void Update()
		{
			base.Update();

			// Go on the attack when all weapon ships are destroyed.
			if (state == AIState.Retreat && WarpShip.ShipsRemaining <= 0)
			{
				EnterState(AIState.Attack);
			}
		}

		// Tweak positioning and torque.
		void LateUpdate()
		{
			// Don't mess with transform state until combat has begun.
			if (state == AIState.Pregame || state == AIState.Intro || state == AIState.Dead)
			{
				return;
			}

			// Rock back and forth but mellow out over time.
			movement.Distance = Mathf.Lerp(
				movement.Distance,
				state == AIState.Retreat ? retreatDistance : attackDistance, 
				Time.deltaTime);

			// Track player.
			if (state == AIState.Attack && HyperspaceShip.Singleton != null)
			{
				// The lateral offset closes the gap to the player ship at twice the gap per
				// second, and forward speed is held at zero while attacking.
				movement.Offset += 2 * movement.OffsetFrom(HyperspaceShip.Singleton.movement) * Time.deltaTime;
				movement.speed = 0;
			}
		}

		protected override void OnDamage(int damage, GameEnt attacker)
		{
			// Outside Attack the damage is dropped entirely, including the base health change and
			// its boss health event.
			if (state != AIState.Attack)
			{
				return;
			}

			if (anim != null)
			{
				anim.SetTrigger("enemyHitDamage");
			}

			stageHealth -= damage;
			// A retreat happens only while currentStage is a valid formation index. With 3
			// formations, phases 0 to 2 can retreat and phase 3 fights on until base health runs
			// out.
			if (stageHealth <= 0 && currentStage <= enemyStages.Length - 1)
			{
				EnterState(AIState.Retreat);
			}

			// Base damage is applied after the state check, so a retreat is already underway when
			// health changes.
			base.OnDamage(damage, attacker);
		}

		void DisableEnemyFormations()
		{
			for (int i = 0; i < enemyStages.Length; ++i)
			{
				enemyStages[i].gameObject.SetActive(false);
			}
		}

		void OnLose()
		{
			EnterState(AIState.Pregame);
			DisableEnemyFormations();
		}

		void OnNewCheckpoint(Checkpoint checkpoint)
		{
			// When EnterState raises a checkpoint on entering Attack, state and stageHealth are
			// already updated, so the snapshot records the fresh attack phase.
			checkpointHealth = health;
			checkpointState = state;
			checkpointStage = currentStage;
			checkpointStageHealth = stageHealth;
		}

		void OnRevive()
		{
			revived = true;

			EnterState(AIState.Pregame);

			// No enemies spawn until combat begins.
			DisableEnemyFormations();
			// Restart sees revived set and restores the snapshot saved at the last checkpoint.
			Restart();
		}

		// Step through combat loop.
		void NextState()
		{
			// Only the opening steps pass through here; later transitions come from damage, Update
			// and the events.
			switch (state)
			{
				case AIState.Pregame:
					EnterState(AIState.Intro);
					break;
				case AIState.Intro:
					EnterState(AIState.Attack);
					break;
			}
		}

		void EnterState(AIState nextState)
		{
			CancelInvoke("NextState");
			CancelInvoke("EnterState");

			ExitCurrentState();

			// While the player ship has no health, the old state is still exited (for example,
			// firing is cancelled), but the state value is left unchanged and no entry work runs.
			if (HyperspaceShip.Singleton != null && HyperspaceShip.Singleton.Health <= 0)
			{
				return;
			}

			// Set new state.
			state = nextState;

			Debug.Log(state);

			switch (state)
			{
				case AIState.Pregame:
					ShowWithoutCollision();
					break;
				case AIState.Intro:
					break;
				case AIState.Attack:
					Show(true);
					if (attackPrefab != null && !IsVisible)
					{
						Transform attack = PoolManager.Pools["effects"].Spawn(
							attackPrefab,
							cachedTransform.position,
							cachedTransform.rotation);
						// The pooled effect is returned to its pool after 2 s.
						PoolManager.Pools["effects"].Despawn(attack, 2);
					}
					stageHealth = attackStageHealth;
					// Fires every fireDelay seconds, starting 0.5 s after entry, until
					// ExitCurrentState cancels it.
					InvokeRepeating("ShootProjectile", 0.5f, fireDelay);
					if (currentStage > 0)
					{
						// Raised only from the second attack phase on, so the opening attack phase
						// saves no checkpoint.
						EventManager.TriggerNewCheckpoint(null);
					}
					break;
				case AIState.Retreat:
					ShowWithoutCollision();
					if (currentStage <= enemyStages.Length - 1)
					{
						ToggleEnemyStage();
						if (retreatPrefab != null)
						{
							Transform retreat = PoolManager.Pools["effects"].Spawn(
								retreatPrefab,
								cachedTransform.position,
								cachedTransform.rotation);
							PoolManager.Pools["effects"].Despawn(retreat, 2);
						}
					}
					break;
				case AIState.Dead:
					break;
			}
		}

		void ExitCurrentState()
		{
			switch (state)
			{
				case AIState.Intro:
					// Leaving intro to enter combat.
					break;
				case AIState.Pregame:
					// Leaving pregame to enter intro.
					break;
				case AIState.Attack:
					// Leaving attack to go on retreat.
					CancelInvoke("ShootProjectile");
					break;
				case AIState.Retreat:
					// Leaving retreat to go on attack.
					currentStage++;
					break;
				case AIState.Dead:
					break;
			}
		}

		void ToggleEnemyStage()
		{
			for (int i = 0; i < enemyStages.Length; ++i)
			{
				Formation form = enemyStages[i];
				// Only the formation at currentStage is active, and it is restarted each time it
				// is shown.
				bool enableFlag = i == currentStage;
				form.gameObject.SetActive(enableFlag);
				if (enableFlag)
				{
					form.Restart(true);
				}
			}
		}

		protected override void Show(bool visible)
		{
			base.Show(visible);

			if (anim != null)
			{
				anim.gameObject.SetActive(visible);
			}

			if (collider != null)
			{
				// The collider follows visibility, so the boss can only be hit while shown this
				// way.
				collider.enabled = visible;
			}
		}

		/// <summary>
		/// Shows the boss and its animator but keeps the collider off, so it cannot be hit during
		/// Pregame and Retreat.
		/// </summary>
		void ShowWithoutCollision()
		{
			base.Show(true);

			if (anim != null)
			{
				anim.gameObject.SetActive(true);
			}

			collider.enabled = false;
		}

		protected override void OnDeath(GameEnt attacker, bool showEffect, bool bonusMultiplier)
		{
			// Dead is entered before base death handling, so the firing timer is cancelled before
			// the fight-ended event fires.
			EnterState(AIState.Dead);

			base.OnDeath(attacker, showEffect, bonusMultiplier);

			// Boss died.
		}

		/// <summary>
		/// Intentionally empty: the base hook is skipped, and Intro is entered from
		/// OnBossFightStarted instead.
		/// </summary>
		protected override void OnBossFightIntro(Boss boss)
		{
		}

		protected override void OnBossFightStarted(Boss boss)
		{
			base.OnBossFightStarted(boss);

			EnterState(AIState.Intro);
			Invoke("NextState", startDelay);
		}

		void ShootProjectile()
		{
			lastArmIndex = (1 + lastArmIndex) % 2;
			// The weapon pair is chosen by stage modulo the left array's length, and the right
			// array is indexed the same way. For example, 2 weapons at stage 3 give index 1.
			int weaponIndex = currentStage % weaponsLeft.Length;
			Weapon weapon = lastArmIndex == 0 ? weaponsLeft[weaponIndex] : weaponsRight[weaponIndex];
			GameObject projectile = weapon.Fire(movement, -1);
			if (projectile != null)
			{
				HyperspaceMovement warpMove = projectile.GetComponent<HyperspaceMovement>();
				if (warpMove != null)
				{
					// Each shot starts 60 offset units toward the side of the arm that fired it,
					// at depth 7.5.
					warpMove.Offset = lastArmIndex == 0 ?
						movement.Offset - 60 : movement.Offset + 60;
					warpMove.Depth = 7.5f;

					// Fiery torque.
					if (weaponIndex == 0)
					{
						// Only shots from weapon index 0 spin, and the two arms spin in opposite
						// directions.
						warpMove.torque = 75 * (lastArmIndex == 0 ? 1 : -1);
					}
				}

				// Lock on player position.
				Projectile proj = projectile.GetComponent<Projectile>();
				if (proj != null && proj.movementTrajectory == Projectile.Movement.Homing)
				{
					if (HyperspaceShip.Singleton != null)
					{
						proj.SetHomingTarget(HyperspaceShip.Singleton.cachedTransform);
					}
				}

				if (anim != null)
				{
					anim.SetTrigger("enemyWarpShoot");
				}
			}
		}
	}

}
