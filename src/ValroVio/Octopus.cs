/*
 * A WarpShip with arms spaced evenly around it. Start gives each arm an equal share of 360
 * degrees, and Update keeps the arms' offsets and distance in step with the body every frame. When
 * the target first comes within shootRange, a firing chain starts. NextFire picks the next living
 * arm in a back-and-forth sweep, fires its weapon and schedules itself again, and it stops when no
 * arm qualifies. Losing the last arm makes the octopus die half a second later, and its death
 * deals lethal damage to every arm.
 */
using PathologicalGames;
using UnityEngine;

namespace ValroVio
{
	public class Octopus : WarpShip
	{
		public OctopusArm[] limbs;
		public float fireRate = 0.5f;
		private int lastFire = -1;
		private bool fireCCW;
		private bool isAttacking;
		private OctopusArm lastArmFired;
		#region Unity Functions

		protected override void Start()
		{
			base.Start();
			for (int i = 0; i < limbs.Length; i++) {
				// With 4 limbs the start offsets are 0, 90, 180 and 270.
				limbs[i].movement.startOffset = i * 360f / limbs.Length;
				limbs[i].movement.startDistance = movement.startDistance;
			}
		}

		public override void Restart()
		{
			base.Restart();
			// Cancels any pending NextFire or Suicide, so a restarted octopus neither keeps firing
			// nor dies.
			this.CancelInvoke();
			lastArmFired = null;
			isAttacking = false;
			for (int i = 0; i < limbs.Length; i++) {
				limbs[i].movement.Distance = movement.Distance;
				limbs[i].movement.Offset = movement.Offset;
			}
		}

		private void OnEnable()
		{
			EnableLimbs(true);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			EnableLimbs(false);
		}

		private void EnableLimbs(bool enable)
		{
			for (int i = 0; i < limbs.Length; i++) {
				if (limbs[i] != null) {
					limbs[i].gameObject.SetActive(enable);
				}
			}
		}

		protected override void Update()
		{
			base.Update();
			for (int i = 0; i < limbs.Length; i++) {
				limbs[i].movement.Offset = i * 360f / limbs.Length;
				limbs[i].movement.Distance = movement.Distance;
			}

			// isAttacking is cleared only by Restart, so the chain starts at most once per
			// restart, and NextFire keeps it going from then on.
			if (movement.target != null && !isAttacking) {
				float distance = movement.DisplacementFromTarget();
				if (distance < shootRange) {
					isAttacking = true;
					NextFire();
				}
			}
		}

		public void OnLostLimb(OctopusArm arm, GameEnt attacker)
		{
			if (LimbsRemaining <= 0) {
				this.Invoke("Suicide", 0.5f);
			}
		}

		private void NextFire()
		{
			OctopusArm arm = null;
			int remaining = LimbsRemaining;
			// Twice the arm count in tries is enough to reach every arm at least once from any
			// start, including a turn at either end.
			for (int i = 0; i < 2 * (limbs.Length); i++) {
				lastFire += fireCCW ? -1 : 1;
				// Trace with 4 arms: indexes go 0, 1, 2, 3. Stepping to 4 reverses the sweep and
				// sets index 3 again, and that repeat is skipped below if arm 3 just fired.
				if (lastFire >= limbs.Length || lastFire < 0) {
					fireCCW = !fireCCW;
					lastFire = fireCCW ? limbs.Length - 1 : 0;
				}
				// An arm qualifies if it is alive and did not fire last time. The last-fired rule
				// is waived when only one arm is left.
				if (limbs[lastFire].health > 0 && (limbs[lastFire] != lastArmFired || remaining == 1)) {
					arm = limbs[lastFire];
					break;
				}
			}

			// If no arm qualifies, nothing is scheduled again and firing stops until Restart
			// clears isAttacking.
			if (arm != null) {
				arm.weapon.Fire(arm.movement, -1f);
				lastArmFired = arm;
				// With one arm left, the interval doubles: 0.5 becomes 1 second.
				float delay = (remaining == 1 ? 2*fireRate : fireRate);
				this.Invoke("NextFire", delay);
			}

		}

		private int LimbsRemaining {
			get {
				int count = 0;
				for (int i = 0; i < limbs.Length; i++) {
					if (limbs[i].health > 0) {
						count++;
					}
				}
				return count;
			}
		}

		private void Suicide()
		{
			OnDeath(null, true, false);
		}

		protected override void OnDeath(GameEnt attacker, bool showEffect = true, bool bonusMultiplier = false)
		{
			base.OnDeath(attacker, showEffect, bonusMultiplier);
			for (int i = 0; i < limbs.Length; i++) {
				// Deals 9999 damage to every arm and passes on the same attacker.
				limbs[i].TakeDamage(9999, attacker);
			}
		}
		#endregion
	}
}
