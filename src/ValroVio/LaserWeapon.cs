/*
 * Fires an instant beam instead of a projectile. Each shot records the shooter's movement and
 * direction, turns the beam visuals on for blastDuration and damages each matching entity in a box
 * ahead of the shooter once. While the beam is active it is redrawn each LateUpdate from the
 * current position. The side-scrolling form is a straight line, and the hyperspace form is a
 * spline that follows the shooter's path distance, offset and depth.
 */
using UnityEngine;

namespace ValroVio
{
	public class LaserWeapon : Weapon
	{
		public LineRenderer sidescrollerBlastTrail;
		public SplineLineRenderer hyperspaceBlastTrail;
		public float blastDuration = 1f;
		public float blastDistance = 30f;
		public float blastWidth = 2f;

		private bool beamIsActive;
		private float direction = 1f;
		private EntMovement parentMovement;

		private void OnDisable()
		{
			CancelInvoke();
			DisableBeam();
		}

		private void DrawBeam()
		{
			if (!beamIsActive) return;

			if (sidescrollerBlastTrail != null)
			{
				sidescrollerBlastTrail.SetVertexCount(2);
				sidescrollerBlastTrail.SetPosition(0, cachedTransform.position);
				sidescrollerBlastTrail.SetPosition(1, cachedTransform.position+blastDistance*cachedTransform.forward);
				sidescrollerBlastTrail.SetWidth(blastWidth/2f, blastWidth);
			}
			if (hyperspaceBlastTrail != null && parentMovement != null && parentMovement.gameObject.activeInHierarchy)
			{
				hyperspaceBlastTrail.startDistance = parentMovement.Distance;
				hyperspaceBlastTrail.totalDistance = blastDistance;
				hyperspaceBlastTrail.offset = parentMovement.Offset;
				hyperspaceBlastTrail.depth = parentMovement.Depth;
				hyperspaceBlastTrail.Reset();
			}
		}

		private void LateUpdate()
		{
			DrawBeam();
		}

		protected override GameObject ShootProjectile(Vector3 pos, EntMovement movement, float dir, float offsetAdjust, float torque)
		{
			parentMovement = movement;
			direction = dir;

			// Without a movement there is nothing to measure distance from, so there is no beam
			// and no damage.
			if (parentMovement == null) return null;

			// Re-arming the timer means rapid shots extend one beam rather than cut it short.
			CancelInvoke("DisableBeam");
			Invoke("DisableBeam", blastDuration);
			SetActiveBeam (true);
			DamageEntsAlongPath ();
			
			return null;
		}

		private void DamageEntsAlongPath()
		{
			if (GameManager.Singleton == null) return;

			if (parentMovement == null || !parentMovement.gameObject.activeInHierarchy) return;
			
			GameEnt.EntType checkEnts = GameEnt.EntType.Enemy | GameEnt.EntType.Obstacle;
			int numEnts = GameEnt.sEnts.Count;
			for (int i = 0; i < numEnts; i++)
			{
				GameEnt curEnt = GameEnt.sEnts[i];
				if ((checkEnts & curEnt.Type) != 0 && curEnt.movement != null && curEnt.gameObject.activeInHierarchy && curEnt.Health > 0)
				{
					// direction makes the test one-sided: with direction -1, the shooter at
					// distance 50 and the target at 40, deltaDist is 10, inside the default reach
					// of 30.
					float deltaDist = direction * (curEnt.movement.Distance - parentMovement.Distance);
					float absOffsetDist = Mathf.Abs(curEnt.movement.OffsetFrom(parentMovement.Offset));
					
					// The hit box reaches ahead within blastDistance, allows a lateral offset of
					// at most blastWidth and a depth within one unit either side.
					if (deltaDist >= 0f && deltaDist < blastDistance &&
					    absOffsetDist <= blastWidth &&
					    curEnt.movement.Depth >= parentMovement.Depth - 1 && curEnt.movement.Depth < parentMovement.Depth + 1)
					{
						// Damage is applied once per shot, not once per frame of the beam.
						curEnt.TakeDamage(damage, GameManager.Singleton.CurrentPlayer);
					}
				}
			}
		}

		private void DisableBeam()
		{
			SetActiveBeam(false);
		}

		private void SetActiveBeam(bool active)
		{
			beamIsActive = active;
			if (sidescrollerBlastTrail != null) sidescrollerBlastTrail.enabled = active;
			if (hyperspaceBlastTrail != null) hyperspaceBlastTrail.enabled = active;
		}
	}
}
