/*
 * Carries the attached player along one of two splines. `Attach` makes the player kinematic. Each
 * `Update` then eases speed toward the spline's per-point speed value times `normalSpeed`,
 * advances `distance`, and places the vehicle at an offset from the spline. The placement is
 * blended between both splines in `SwitchLanes` mode. The player is snapped to the anchor, and the
 * player is detached once the spline's end is reached. `FixedUpdate` integrates a separate jump
 * height that `Update` adds on top, and `Turn` and `Jump` only change the targets that those loops
 * follow.
 */
using UnityEngine;
using System.Collections;

namespace ValroVio
{
	[RequireComponent(typeof(Collider), typeof(Rigidbody))]
	public class Vehicle : GameEnt
	{

		public enum TurnBehavior
		{
			Rotate,
			SwitchLanes
		}

		public Transform cargoAnchor;
		/// <summary>
		/// Index 0 and 1 are the two lanes; `currentSpline` picks the one used for speed and
		/// detaching, and `lane` blends between them.
		/// </summary>
		public CurvySplineBase[] splines = new CurvySplineBase[2];
		public float maxSplineOffset;
		public float normalSpeed = 20.0f;
		public float turnSpeed = 480.0f;
		public float turnAngle = 30.0f;
		public float laneSpeed = 2.0f;
		public float slowdownFactor = 0.5f;
		public float acceleration = 2.0f;
		public GameObject turnEffectPrefab;
		public GameObject jumpEffectPrefab;
		public GameObject landEffectPrefab;
		public TurnBehavior turnBehavior;

		private Player cargo;
		/// <summary>
		/// Distance travelled along the current spline, turned into the normalized 0..1 parameter
		/// with `DistanceToTF`.
		/// </summary>
		private float distance;
		private bool onTrack;
		private float currentSpeed;
		private Vector3 lastPos;
		/// <summary>
		/// Speed multiplier read from the spline's first user value at the current position; it is
		/// 1 after `Restart`, until the first `Update` samples it.
		/// </summary>
		private float splineSpeed;
		/// <summary>
		/// Angle in degrees around the spline at which the vehicle sits; `Update` lowers it toward
		/// `targetAngle` at `turnSpeed` and never past it.
		/// </summary>
		private float angle;
		private float targetAngle;
		/// <summary>
		/// Blend factor from 0 (spline 0) to 1 (spline 1), sliding toward the current spline at
		/// `laneSpeed` per second.
		/// </summary>
		private float lane;
		private int currentSpline;
		private float upVelocity = 0.0f;
		private float height = 0.0f;
		/// <summary>
		/// Yaw kick added by lane switches; on the ground it eases back to identity while
		/// `rotation` eases toward it.
		/// </summary>
		private Quaternion torque;
		private Quaternion rotation;

		protected override void Awake ()
		{
			base.Awake ();
			// Player-typed, so `TakeDamage` ignores hits from player-typed attackers.
			entType = EntType.Player;
		}

		protected override void Start ()
		{
			base.Start ();
			ObjectPreloader.Singleton.Preload ("effects", turnEffectPrefab);
			ObjectPreloader.Singleton.Preload ("effects", landEffectPrefab);
			ObjectPreloader.Singleton.Preload ("effects", jumpEffectPrefab);
		}

		public override void Restart ()
		{
			base.Restart ();
			// Kinematic so that `Update`, which only runs while kinematic, drives the transform
			// directly.
			cachedRigidbody.isKinematic = true;
			onTrack = true;
			cargo = null;
			currentSpeed = 0.0f;
			splineSpeed = 1.0f;
			angle = -90.0f;
			targetAngle = -90.0f;
			distance = 0.0f;
			lane = 0.0f;
			height = 0.0f;
			upVelocity = 0.0f;
			torque = Quaternion.identity;
			rotation = Quaternion.identity;
			StopCoroutine ("BarrelRoll");
		}

		public bool IsMoving {
			get {
				return cargo != null;
			}
		}

		/// <summary>
		/// Normalized spline parameter for the current distance, 0 at the start and 1 at the end.
		/// </summary>
		public float TF {
			get {
				return splines [currentSpline].DistanceToTF (distance);
			}
		}

		public float Distance {
			get {
				return distance;
			}
		}

		public float MaxDistance {
			get {
				CurvySplineBase spline = splines [currentSpline];
				if (spline != null) {
					return spline.TFToDistance (1.0f);
				}
				return 0.0f;
			}
		}

		public void Attach (Player cargo)
		{
			// Ignores re-attaching the same player and attaching after leaving the track; the
			// player is made kinematic so the vehicle can place it each frame.
			if (cargo != this.cargo && onTrack) {
				this.cargo = cargo;
				if (cargo.cachedRigidbody != null) {
					cargo.cachedRigidbody.isKinematic = true;
				}
				EventManager.TriggerEnteredVehicle (this);
			}
		}

		public void Detach ()
		{
			if (cargo != null) {
				if (cargo.cachedRigidbody != null) {
					cargo.cachedRigidbody.isKinematic = false;
					// The player leaves with the vehicle's current speed along world +x; the event
					// also reports whether the vehicle's health is used up.
					cargo.cachedRigidbody.velocity = Vector3.right * currentSpeed;
				}
				cargo = null;
				EventManager.TriggerExitedVehicle (this, health <= 0);
			}
		}

		public void Turn ()
		{
			// No turning while airborne.
			if (height > 0) {
				return;
			}
			if (turnBehavior == TurnBehavior.Rotate) {
				// Example: from -90 the target becomes -270, and at the default 480 degrees per
				// second the half turn takes 0.375 s, putting the vehicle on the opposite side of
				// the spline.
				targetAngle -= 180.0f;
			} else {
				// Toggles between spline 0 and 1 and adds a yaw of -`turnAngle` when moving to
				// spline 0 or +`turnAngle` when moving to spline 1.
				currentSpline = (currentSpline + 1) % 2;
				torque *= Quaternion.Euler (Vector3.up * (currentSpline == 0 ? -turnAngle : turnAngle));
			}
			if (turnEffectPrefab != null) {
                var effect = PathologicalGames.PoolManager.Pools["effects"].Spawn(turnEffectPrefab, cachedTransform.position, cachedTransform.rotation);
                // The spawned effect goes back to the pool after 2 seconds.
                PathologicalGames.PoolManager.Pools["effects"].Despawn(effect, 2);
            }
		}

		private void Land ()
		{
			if (landEffectPrefab != null) {
                               	var effect = PathologicalGames.PoolManager.Pools["effects"].Spawn(landEffectPrefab, cachedTransform.position, cachedTransform.rotation);
                                PathologicalGames.PoolManager.Pools["effects"].Despawn(effect, 2);
            }
            EventManager.TriggerShake (0.1f, 0.005f);
		}

		public void Jump (float force)
		{
			// Force adds to the current vertical velocity, so jumping again while rising stacks;
			// the barrel roll restarts from zero.
			upVelocity += force;
			StopCoroutine ("BarrelRoll");
			StartCoroutine ("BarrelRoll");
			if (jumpEffectPrefab != null) {
                var effect = PathologicalGames.PoolManager.Pools["effects"].Spawn(jumpEffectPrefab);
                PathologicalGames.PoolManager.Pools["effects"].Despawn(effect, 2);
                if (effect != null) {
                    effect.position = cachedTransform.position;
                    effect.rotation = cachedTransform.rotation;
                }
            }
        }

        private IEnumerator BarrelRoll ()
		{
			float rollAngle = 0.0f;
			// Rolls around the x axis at 360 degrees per second, so about one second per roll;
			// `rotation` keeps the last angle set until `Update` eases it back on landing.
			while (rollAngle <= 360.0f) {
				rotation = Quaternion.AngleAxis (rollAngle, Vector3.right);
				rollAngle += 360.0f * Time.deltaTime;
				yield return null;
			}
		}

		private void FixedUpdate ()
		{
			// Apply gravity if moving independently 
			if (rigidbody != null) {
				// Gravity scaled by mass: with mass 1 and gravity -9.81, a jump force of 9.81
				// reaches its peak after one second and lands after about two.
				upVelocity += Time.fixedDeltaTime * rigidbody.mass * Physics.gravity.y;
				float lastHeight = height;
				height += Time.fixedDeltaTime * upVelocity;
				// landing
				if (height <= 0 && upVelocity <= 0.0f) {
					height = 0.0f;
					upVelocity = 0.0f;
					// `Land` fires only on the step that comes down from above zero, not on every
					// step spent resting on the ground.
					if (lastHeight > 0) {
						Land ();
					}
				}
			}
		}

		protected override void Update ()
		{
			base.Update ();
			// Only runs while carrying a player and kinematic; once the rigidbody is
			// non-kinematic, physics moves the vehicle instead.
			if (IsMoving && cachedRigidbody.isKinematic) {
				if (height <= 0) {
					torque = Quaternion.Slerp (torque, Quaternion.identity, 2.0f * Time.fixedDeltaTime);
					rotation = Quaternion.Slerp (rotation, torque, 10.0f * Time.fixedDeltaTime);
				}
				// Eases toward the target speed; e.g. a `normalSpeed` of 20 and a spline value of
				// 1.5 give 30, with 2 × 0.016 = 3.2% of the gap closed per 60 fps frame.
				currentSpeed = Mathf.Lerp (currentSpeed, splineSpeed * normalSpeed, acceleration * Time.deltaTime);
				distance += Time.deltaTime * currentSpeed;
				// With `laneSpeed` 2 a full lane change takes half a second.
				lane = Mathf.Clamp01 (lane + (currentSpline == 0 ? -1.0f : 1.0f) * laneSpeed * Time.deltaTime);
				// `Max` stops the falling angle at `targetAngle`, since turns only ever subtract.
				angle = Mathf.Max (angle - turnSpeed * Time.deltaTime, targetAngle);
				// Position before this frame's move, kept so a launch direction can be derived
				// from the last step.
				lastPos = cachedTransform.position;

				// Get current coordinates
				Vector3 pos;
				Quaternion orientation;
				GetSplinePositionOrientation (0, out pos, out orientation);
				if (turnBehavior == TurnBehavior.SwitchLanes) {
					Vector3 otherPos;
					Quaternion otherOrientation;
					GetSplinePositionOrientation (1, out otherPos, out otherOrientation);
					pos = Vector3.Lerp (pos, otherPos, lane);
					orientation = Quaternion.Slerp (orientation, otherOrientation, lane);
				}

				// Apply coordinates
				cachedTransform.position = pos + height * Vector3.up;
				cachedTransform.rotation = rotation * orientation;
				CurvySplineBase spline = splines [currentSpline];
				float tf = spline.DistanceToTF (distance);
				// Sampled after placement, so the new multiplier affects the next frame's speed.
				splineSpeed = spline.InterpolateUserValue (tf, 0).x;
				cargo.cachedTransform.position = cargoAnchor != null ? cargoAnchor.position : cachedTransform.position;
				// Only the player's renderer is rotated; the player's root transform keeps its own
				// rotation.
				cargo.mainRenderer.transform.rotation = cargoAnchor != null ? cargoAnchor.rotation : cachedTransform.rotation;

				// Detach from track
				if (spline.DistanceToTF (distance) >= 1.0f) {
					Detach ();
				}
			}
		}

		/// <summary>
		/// At angle -90, sin is -1 and cos is 0, so `up` is the spline's down. The position becomes
		/// `maxSplineOffset` above the spline, upright. After a rotate turn to -270, `up` is the
		/// spline's up, so the vehicle sits below the spline, upside down.
		/// </summary>
		private void GetSplinePositionOrientation (int i, out Vector3 pos, out Quaternion orientation)
		{
			pos = Vector3.zero;
			orientation = Quaternion.identity;
			CurvySplineBase spline = splines [i];
			if (spline == null) {
				// A missing spline yields the world origin and identity orientation.
				return;
			}
			Vector3 splinePos = spline.InterpolateByDistance (distance);
			Quaternion splineOrientation = spline.GetOrientationFast (spline.DistanceToTF (distance));
			float angleRad = Mathf.Deg2Rad * angle;
			Vector3 up = splineOrientation * (Vector3.up * Mathf.Sin (angleRad) + Vector3.right * Mathf.Cos (angleRad));

			// pos
			pos = splinePos - maxSplineOffset * up;

			// orientation
			Vector3 forward = splineOrientation * Vector3.forward;
			orientation = Quaternion.LookRotation (forward, -up);

		}

		private void LeaveTrack ()
		{
			Physics.IgnoreCollision (collider, Player.Singleton.collider, true);
			cachedRigidbody.isKinematic = false;
			cachedRigidbody.velocity = (cachedTransform.position - lastPos).normalized * currentSpeed;
			cachedRigidbody.angularVelocity = new Vector3 (0, 0, -50.0f);
			onTrack = false;
		}

		protected override void OnDeath (GameEnt attacker, bool showEffect, bool bonusMultiplier)
		{
			// The carried player takes 1000 damage and is detached before the vehicle itself dies.
			if (cargo != null) {
				cargo.TakeDamage (1000, attacker);
				Detach ();
			}
			base.OnDeath (attacker, showEffect, bonusMultiplier);
		}

		public override void TakeDamage (int damage, GameEnt attacker)
		{
			// Non-positive damage and damage from player-typed attackers are ignored; surviving
			// hits multiply speed by `slowdownFactor`, halving it at 0.5.
			if (damage > 0 && (attacker.Type & EntType.Player) == 0) {
				base.TakeDamage (damage, attacker);
				if (!isDead) {
					currentSpeed *= slowdownFactor;
					EventManager.TriggerShake (0.2f, 0.005f);
				}
			}
		}
	}
}
