/*
 * An Obstacle arm drawn as a waving line from the octopus body out to the arm's position. The
 * arm's weapon is held at the line's tip. Each frame a sine wave is laid along the segments, and
 * its phase moves with time. When the arm dies, it tells its octopus.
 */
using PathologicalGames;
using UnityEngine;

namespace ValroVio
{
	[RequireComponent(typeof(HyperspaceMovement))]
	public class OctopusArm : Obstacle
	{
		public Octopus octopus;
		public float amplitude = 2f;
		public float frequency = 3f;
		public float curvature = 1f;
		public int segments = 10;
		public float centerDistance = 2f;
		public Weapon weapon;
        
		private LineRenderer lineRenderer;
		private float t;

		#region Unity Functions

		protected override void Awake()
		{
			base.Awake();
			this.movement = this.GetComponent<HyperspaceMovement>();
			this.lineRenderer = this.GetComponent<LineRenderer>();
		}

		protected void LateUpdate()
		{
			if (octopus == null) {
				return;
			}
			t += frequency * Time.deltaTime;
			for (int i = 0; i < segments; i++) {
				// Each segment lags the one before by curvature in phase, so the wave travels
				// along the arm.
				float offset = amplitude * Mathf.Sin(t - i * curvature);
				Vector3 dir = (this.cachedTransform.position - octopus.cachedTransform.position).normalized;
				// Sideways axis, perpendicular both to the arm and to the octopus's up direction.
				Vector3 up = Vector3.Cross(dir, octopus.cachedTransform.up);
				// Segment i sits at the fraction i/(segments-1) of the way from centerDistance out
				// to movement.Depth. With 10 segments, segment 0 lies at centerDistance from the
				// body and segment 9 at Depth, each shifted sideways by offset.
				Vector3 local = (movement.Depth - centerDistance) * i / (segments - 1f) * dir + offset * up;
				Vector3 world = octopus.cachedTransform.position + local + centerDistance * dir;
				lineRenderer.SetPosition(i, world);
				if (weapon != null && i == segments - 1) {
					weapon.cachedTransform.position = world;
				}
			}
		}
        
		protected override void OnDeath(GameEnt attacker, bool showEffect = true, bool bonusMultiplier = false)
		{
			base.OnDeath(attacker, showEffect, bonusMultiplier);
			if (octopus != null) {
				octopus.OnLostLimb(this, attacker);
			}
		}
		#endregion
	}
}
