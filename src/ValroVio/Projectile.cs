/*
 * A projectile entity that moves straight, in a spiral, or toward a homing target. OnEnable
 * records its start pose and schedules OutOfTime after its lifetime. OnDisable cancels that timer
 * and clears the owner, and Restart resets the spiral phase and the target. Update turns it to
 * face its velocity and applies the trajectory, either through the EntMovement offset or straight
 * on the rigidbody velocity. It also kills the projectile once it leaves the level or falls far
 * behind its movement target. Collisions and triggers lead to Impact, which ends the projectile
 * when it carries damage.
 */
using UnityEngine;

namespace ValroVio {
    [RequireComponent(typeof(Collider))]
    public class Projectile : GameEnt {
        public enum Movement {
            Straight,
            Spiral,
            Homing
        }

        [Tooltip("Projectile trajectory")]
        public Movement movementTrajectory = Movement.Straight;

        [Tooltip("Projectile is automatically destroyed at the end of its lifetime")]
        public float lifetime = 5.0f;

        [Tooltip("Face movement direction")]
        public bool faceVelocity = true;

        [Tooltip("Effect spawned when projectile collides with something")]
        public Transform impactEffect;

        [Tooltip("Sound played when projectile collides with something")]
        public AudioClip impactClip;

        [Tooltip("Homing projectile: is player the target of the projectile?")]
        public bool targetPlayer;

        [Tooltip("Homing projectile: strength of force for keeping up with target")]
        public float targetForce = 0.25f;

        [Tooltip("Homing projectile: friction which causes homing to gradually slide toward target")]
        public float targetLag = 0.1f;

        public Transform homingTarget;

        [Tooltip("Spiral projectile: vertical distance of spiral motion")]
        public float spiralHeight = 1.0f;

        [Tooltip("Spiral projectile: frequency of spiral motion")]
        public float spiralFrequency = 2.0f;

        private float t;
        private float hyperspaceVelocity;
        private EntMovement homingTargetMovement;

        protected override void Awake() {
            base.Awake();
            entType = EntType.Projectile;
            movement = GetComponent<EntMovement>();
        }

        void OnEnable() {
            StartPos = cachedTransform.position;
            startRot = cachedTransform.rotation;
            if (homingTarget != null) {
                homingTargetMovement = homingTarget.GetComponent<EntMovement>();
            }
            if (lifetime > 0.0f) {
                // With a lifetime of zero or less, the projectile does not expire on a timer.
                Invoke("OutOfTime", lifetime);
            }
        }

        protected override void OnDisable() {
            base.OnDisable();
            // CancelInvoke clears the pending OutOfTime, so a timer left from an earlier
            // activation cannot end the object after it is enabled again.
            CancelInvoke();
            owner = null;
        }

        public override void Restart() {
            base.Restart();
            t = 0.0f;
            homingTarget = null;
        }

        protected override void Update() {
            base.Update();
            if (cachedRigidbody != null) {
                if (faceVelocity && cachedRigidbody.velocity != Vector3.zero) {
                    cachedTransform.forward = cachedRigidbody.velocity.normalized;
                }

                switch (movementTrajectory) {
                    case Movement.Spiral:
                        // The phase advances spiralFrequency units per second. With 2, t grows by
                        // 0.04 over a 0.02 s frame.
                        t += spiralFrequency * Time.deltaTime;
                        if (movement != null) {
                            // The wave value is added to the accumulated offset every frame rather
                            // than assigned.
                            movement.Offset += spiralHeight * TriangleWave.SmoothTriangleWave(t);
                        } else if (!cachedRigidbody.isKinematic) {
                            // Only the vertical velocity is replaced with the wave times
                            // spiralHeight. The x and z velocity are kept.
                            cachedRigidbody.velocity = cachedRigidbody.velocity.x * Vector3.right +
                                spiralHeight * TriangleWave.SmoothTriangleWave(t) * Vector3.up +
                                cachedRigidbody.velocity.z * Vector3.forward;
                        }
                        break;

                    case Movement.Homing:
                        if (homingTarget != null) {
                            // A target that has gone inactive kills the projectile at once and
                            // skips the rest of Update, including the out-of-level check.
                            if (!homingTarget.gameObject.activeInHierarchy) {
                                OnDeath();
                                return;
                            }
                            if (homingTargetMovement != null && movement != null) {
                                // Damping multiplies the velocity by (1 − dt/targetLag) each
                                // frame. With dt 0.02 and lag 0.1 that factor is 0.8. A pull of
                                // targetForce times the offset from the target is then added, and
                                // the result is applied to the offset.
                                hyperspaceVelocity *= 1.0f - Time.deltaTime / targetLag;
                                hyperspaceVelocity += targetForce * movement.OffsetFromTarget();
                                movement.Offset += hyperspaceVelocity * Time.deltaTime;
                            } else {
                                Vector3 diff = homingTarget.position - cachedTransform.position;
                                // It steers only while the target lies ahead (a positive dot
                                // product with forward). The new velocity has magnitude
                                // targetForce.
                                if (!cachedRigidbody.isKinematic && Vector3.Dot(diff, cachedTransform.forward) > 0.0f) {
                                    cachedRigidbody.velocity = targetForce * diff.normalized;
                                }
                            }
                        }
                        break;
                }
            }

            if (movement != null) {
                // A projectile dies once it is outside the level, or when its displacement from
                // the movement target drops below -10.
                if (movement.IsOutsideLevel() || (movement.target != null && movement.DisplacementFromTarget() < -10.0f)) {
                    OnDeath(null, true, false);
                }
            }
        }

        protected override void OnCollisionEnter(Collision col) {
            base.OnCollisionEnter(col);
            Impact(col.gameObject);
        }

        protected override void OnTriggerEnter(Collider otherCollider) {
            base.OnTriggerEnter(otherCollider);
            // Triggers count as hits only against GameEnt objects, while collisions count against
            // anything.
            if (otherCollider.GetComponent<GameEnt>() != null) {
                Impact(otherCollider.gameObject);
            }
        }

        public void SetHomingTarget(Transform target) {
            homingTarget = target;
            if (target != null) {
                homingTargetMovement = target.GetComponent<EntMovement>();
            }
        }

	    void Impact(GameObject objHit) {
		    // Hits end the projectile only when lastDamage is positive and the object hit is not
		    // its owner. The owner's GameEnt, if there is one, goes to OnDeath.
		    if (lastDamage > 0.0f && owner != objHit) {
			    OnDeath(owner != null ? owner.GetComponent<GameEnt>() : null);
		    }
	    }

        void OutOfTime() {
            OnDeath();
        }
    }
}
