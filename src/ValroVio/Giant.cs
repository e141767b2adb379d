/*
 * Boss that runs a timer-driven state machine. The fight-intro event moves it from Pregame to
 * Intro. Two seconds after the fight starts, NextState picks Projectile or Laser at random, and
 * each attack schedules the next pick after a delay scaled by the remaining health fraction.
 * Damage interrupts the attacks with Hit, which after 2 s leads to Debris and then back to random
 * attacks. LateUpdate moves it along x by the player's x movement so it keeps pace until it dies.
 */
using UnityEngine;

namespace ValroVio
{
	public class Giant : Boss 
	{
		private enum AIState { Pregame, Intro, Laser, Projectile, Debris, Hit, Dead }

		public Transform projectilePrefab;
		public Transform projectileAnchor;
		public Transform debrisPrefab;
		public Transform leftEyeBeam;
		public Transform rightEyeBeam;

		/// <summary>
		/// The last seen player position is the baseline for the per-frame x delta; playerStartPos
		/// restores it on Restart.
		/// </summary>
		Vector3 lastPlayerPos;
		Vector3 playerStartPos;

		AIState state;

		protected override void Start()
		{
			base.Start();
			
			EnterState(AIState.Pregame);

			if (Player.Singleton != null)
			{
				playerStartPos = Player.Singleton.cachedTransform.position;
				lastPlayerPos = playerStartPos;
			}

			StopLasers();
		}

		// Stick with the player.
		void LateUpdate()
		{
			if (Player.Singleton == null)
			{
				return;
			}

			if (state == AIState.Dead)
			{
				return;
			}

			Vector3 currentPlayerPos = Player.Singleton.cachedTransform.position;
			// For example, the player moving from x=10 to x=12 shifts the giant +2 on x; the
			// player's y and z movement is ignored.
			float deltaX = currentPlayerPos.x - lastPlayerPos.x;
			lastPlayerPos = currentPlayerPos;
			cachedTransform.position += deltaX * Vector3.right;
		}

		public override void Restart()
		{
			base.Restart();

			EnterState(AIState.Pregame);

			if (Player.Singleton != null)
			{
				// Resets the baseline to where the player started, so the first delta after a
				// restart is measured from that spot.
				lastPlayerPos = playerStartPos;
			}
		}

		// Step through combat loop.
		void NextState()
		{
			switch (state)
			{
				case AIState.Pregame:
					EnterState(AIState.Intro);
					break;
				case AIState.Intro:
				case AIState.Laser:
				case AIState.Projectile:
				case AIState.Debris:
					// Re-enter with alternate state.
					float randomChance = Random.value;
					if (randomChance > 0.5f)
					{
						EnterState(AIState.Projectile);
					}
					else
					{
						EnterState(AIState.Laser);
					}
					break;
				case AIState.Hit:
					EnterState(AIState.Debris);
					break;
			}
		}

		void EnterState(AIState nextState)
		{
			// Cancels any pending NextState so the timer of an interrupted state cannot fire after
			// the switch.
			CancelInvoke("NextState");
			CancelInvoke("EnterState");

			ExitCurrentState();

			// Set new state.
			state = nextState;

			switch (state)
			{
				case AIState.Intro:
					Debug.Log("intro");
					break;
				case AIState.Pregame:
					Debug.Log("pregame");
					break;
				case AIState.Laser:
					ShootLasers();
					// Difficulty is health/maxHealth. For example, 50 of 100 health makes the
					// laser phase last 2 s instead of 4, so attacks speed up as the boss weakens.
					Invoke("NextState", 4 * Difficulty());
					break;
				case AIState.Projectile:
					ShootProjectile();
					Invoke("NextState", 2 * Difficulty());
					break;
				case AIState.Debris:
					DropDebris();
					Invoke("NextState", 2 * Difficulty());
					break;
				case AIState.Hit:
					// At zero health no timer is set, so Hit leads nowhere; OnDeath then moves the
					// boss to Dead.
					if (health > 0)
					{
						Debug.Log("hit");
						Invoke("NextState", 2);
					}
					break;
				case AIState.Dead:
					Debug.Log("dead");
					break;
			}
		}

		void ExitCurrentState()
		{
			switch (state)
			{
				case AIState.Intro:
					Debug.Log("exit intro");
					break;
				case AIState.Pregame:
					Debug.Log("exit pregame");
					break;
				case AIState.Laser:
					Debug.Log("exit laser");
					StopLasers();
					break;
				case AIState.Projectile:
					Debug.Log("exit projectile");
					break;
				case AIState.Debris:
					Debug.Log("exit debris");
					break;
				case AIState.Hit:
					Debug.Log("exit hit");
					break;
				case AIState.Dead:
					Debug.Log("exit dead");
					break;
			}
		}

		protected override void OnDamage(int damage, GameEnt attacker)
		{
			base.OnDamage(damage, attacker);

			if (state != AIState.Dead)
			{
				// Each hit, fatal or not, re-enters Hit and restarts its 2 s recovery, so steady
				// damage keeps postponing the debris attack.
				EnterState(AIState.Hit);
			}
		}

		protected override void OnDeath(GameEnt attacker, bool showEffect, bool bonusMultiplier)
		{
			base.OnDeath(attacker, showEffect, bonusMultiplier);

			// Base death handling (fight-ended event, level end) runs first, then Dead, which also
			// stops the x tracking in LateUpdate.
			EnterState(AIState.Dead);

			// Boss died.
		}

		protected override void OnBossFightIntro(Boss boss)
		{
			base.OnBossFightIntro(boss);

			EnterState(AIState.Intro);
		}

		protected override void OnBossFightStarted(Boss boss)
		{
			base.OnBossFightStarted(boss);

			// The state stays Intro until this first pick fires 2 s later.
			Invoke("NextState", 2);
		}

		void ShootProjectile()
		{
			Debug.Log("projectile");

			if (Player.Singleton == null)
			{
				return;
			}

			Transform projectile = Instantiate(
				projectilePrefab, 
				projectileAnchor.transform.position, 
				projectileAnchor.transform.rotation) as Transform;
			
			const float targetOffset = 35.0f;
			// The aim point is 35 units to the right of the player plus a random point within a
			// 5-unit sphere.
			Vector3 offset = Vector3.right * targetOffset;
			
			const float targetInaccuracy = 5.0f;
			Vector3 randomness = targetInaccuracy * Random.insideUnitSphere;
			PhysicsHelper.AimAt(projectile, Player.Singleton.cachedTransform.position + offset + randomness);
		}

		void ShootLasers()
		{
			Debug.Log("laser");

			if (Player.Singleton == null)
			{
				return;
			}

			StartLaser(leftEyeBeam);
			StartLaser(rightEyeBeam);
		}

		void StartLaser(Transform laser)
		{
			TweenRotation[] rotations = laser.gameObject.GetComponents<TweenRotation>();
			// Disables earlier rotation tweens so an old sweep cannot fight the new one.
			foreach (TweenRotation rot in rotations)
			{
				rot.enabled = false;
			}

			// The beam keeps a random pitch of -20 to -15 degrees while its yaw sweeps from 0 to
			// 60 over 4 * Difficulty seconds.
			float startAngle = Random.Range(-20.0f, -15.0f);

			laser.gameObject.SetActive(true);
			laser.rotation = Quaternion.Euler(startAngle, 0, 0);

			TweenRotation.Begin(
				laser.gameObject, 
				4 * Difficulty(), 
				Quaternion.Euler(startAngle, 60, 0));
		}

		void StopLasers()
		{
			leftEyeBeam.gameObject.SetActive(false);
			rightEyeBeam.gameObject.SetActive(false);
		}

		void DropDebris()
		{
			Debug.Log("debris");

			if (Player.Singleton == null)
			{
				return;
			}

			const int debrisToSpawn = 3;
			const float height = 13.0f;
			// Three pieces spawn 13 units above the player at x offsets 0, 5 and 10.
			Vector3 dropHeight = Player.Singleton.cachedTransform.position + Vector3.up * height;

			for (int i = 0; i < debrisToSpawn; ++i)
			{
				Transform debris = Instantiate(
					debrisPrefab,
					Vector3.right * (i * 5.0f) + dropHeight,
					Quaternion.identity) as Transform;
				
				if (debris != null)
				{
					GameEnt gameEnt = debris.GetComponent<GameEnt>();
					if (gameEnt != null)
					{
						gameEnt.spawnedDuringRuntime = true;
					}
				}
			}
		}

		float Difficulty()
		{
			// The float cast avoids integer division, so 30 of 100 health gives 0.3 rather than 0.
			return (float)health/maxHealth;
		}
	}
}
