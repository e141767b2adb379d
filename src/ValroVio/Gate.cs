using UnityEngine;

namespace ValroVio
{
	/// <summary>
	/// Slides sideways (Depth) toward targetOffset once the current player target comes within
	/// proximity along the path, and keeps sliding until Restart.
	/// </summary>
	[RequireComponent (typeof(HyperspaceMovement))]
	public class Gate : Obstacle
	{
		public float proximity = 10.0f;			// max distance from target until gate starts to open
		public float distanceOffset;			// distance in space from parent gate
		public float targetOffset = 5.0f;
		public float speed;
		public bool isMoving;

		public AudioClip completedClip;			// sound to play when completed
		
		public Gate otherGate;
		
		public EntMovement parentMovement;
		
		protected override void Awake ()
		{
			base.Awake();
			
			movement = GetComponent<HyperspaceMovement>();
			
			// The paired gate's collider is ignored so the two halves never push each other;
			// otherGate must be assigned or Awake throws.
			Physics.IgnoreCollision(otherGate.collider, collider);
			
			// offset from parent
			if (parentMovement != null) {
				// With a parent, Distance is absolute from the parent; without one, the offset is
				// added once to the scene-placed distance.
				movement.Distance = parentMovement.Distance + distanceOffset;
			} else {
				movement.Distance += distanceOffset;
			}
		}
		
		public override void Restart ()
		{
			base.Restart();
			isMoving = false;
			if (parentMovement != null) {
				movement.Distance = parentMovement.Distance + distanceOffset;
			}
		}
		
		protected override void Update ()
		{
			base.Update();
			
			// offset from parent so that movement is synchronized
			if (parentMovement != null) {
				// Re-applied every frame so a moving parent carries this gate with it at a fixed
				// spacing.
				movement.Distance = parentMovement.Distance + distanceOffset;
			}
			
			if (isMoving) {
				// Exponential ease: each frame closes Time.deltaTime * speed of the remaining gap,
				// e.g. 0.1 at speed 6 and 60 fps, so it approaches targetOffset without
				// overshooting while that product stays below 1.
				movement.Depth = Mathf.Lerp(movement.Depth, targetOffset, Time.deltaTime * speed);
				return;
			}

			if (GameManager.Singleton != null) {
				EntMovement playerMovement = GameManager.Singleton.CurrentPlayerTargetMovement;
				if (playerMovement != null) {
					// Signed displacement, so the gate opens with the player either ahead or
					// behind.
					if (Mathf.Abs(movement.DisplacementFrom(playerMovement)) < proximity) {
						isMoving = true;
					}
				}
			}
		}
		
	}
}
