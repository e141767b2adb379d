/*
 * Marks a surface the player can run along and lets it react to contact. A spinning wall gains
 * spin speed while the player touches it and loses it to friction. A tilting wall is pushed by the
 * player's horizontal offset from its center and pulled back by a spring, within `maxTilt`. The
 * pose captured in `Awake` is restored at each game start, and disabling the wall raises a vanish
 * event.
 */
using UnityEngine;

namespace ValroVio
{
    [RequireComponent(typeof(Collider))]
    public class Wall : MonoBehaviour {
		[Tooltip("player speed multiplier when running along wall")]
        public float movementSpeed = 1.0f;
        public Vector3 direction = Vector3.right;
        public bool slippery;
        public bool alwaysMoveRight = false;
        public bool spins = false;
        public bool resetPosAtStart = true;
        public Transform spinChild = null;
        public Vector3 spinDirection = new Vector3(0.0f, 1.0f, 0.0f);
	    public float spinAcceleration = 100.0f;
	    public float spinFriction = 0.125f;
	    public float maxSpinSpeed = 100.0f;
	    public bool tilts = false;
		public float tiltSpeed = 0.0f;
	    public float tiltAcceleration = 100.0f;
	    public float tiltRecovery = 0.125f;
	    public float maxTilt = 0.25f;

        public Transform cachedTransform;
        public Rigidbody cachedRigidbody;

        /// <summary>
        /// Degrees per second; grows only in `OnCollisionStay`, capped at `maxSpinSpeed`, and
        /// decays in `Update`.
        /// </summary>
        private float spinSpeed = 0.0f;
        private Vector3 startPos = Vector3.zero;
        private Quaternion startRot = Quaternion.identity;
        private Quaternion spinChildStartRot = Quaternion.identity;

        void Awake () 
        {
            cachedTransform = transform;
            cachedRigidbody = rigidbody;
            startPos = cachedTransform.position;
            startRot = cachedTransform.rotation;
            EventManager.OnGameStart += OnGameStart;
			if (spinChild != null) {
				spinChildStartRot = spinChild.rotation;
			}
        }

        void OnDestroy ()
        {
            EventManager.OnGameStart -= OnGameStart;
        }

        void OnDisable ()
        {
            // Fires on every disable, including the one before destruction.
            EventManager.TriggerWallVanished (this);
        }

        void OnGameStart ()
        {
            // Returns the wall to the pose captured in `Awake` and stops any spin or tilt in
            // progress.
            if (resetPosAtStart) {
                cachedTransform.position = startPos;
                cachedTransform.rotation = startRot;
                if (spinChild != null) {
                    spinChild.rotation = spinChildStartRot;
                }
                spinSpeed = 0;
				tiltSpeed = 0;
            }
        }

        void Update () 
        {
            if (spins) {
                float angle = spinSpeed * Time.deltaTime;
                if (spinChild) {
                    spinChild.Rotate(spinDirection * angle);
                } else {
                    cachedTransform.Rotate(spinDirection * angle);
                }

                // Friction is proportional; with `spinFriction` 0.125 and a frame of 0.02 s, speed
                // is multiplied by 0.9975.
                spinSpeed = (1.0f - Time.deltaTime * spinFriction) * spinSpeed;
            }

			if (tilts) {
				// This is the quaternion's z component, not an angle; for a pure z rotation it is
				// sin(angle/2), so `maxTilt` 0.25 allows about 29 degrees.
				float angularPosition = cachedTransform.rotation.z;
				// Spring pull back toward level, stronger the further the wall leans.
				tiltSpeed -= angularPosition * tiltRecovery * Time.deltaTime;
				float angle = tiltSpeed * Time.deltaTime;
				float nextPosition = (cachedTransform.rotation * Quaternion.Euler(0.0f, 0.0f, angle)).z;

				// Predicts the tilt after this step; if that would pass the limit, the step is
				// skipped and tilt speed drops to zero.
				if (nextPosition < -maxTilt || nextPosition > maxTilt) {
					tiltSpeed = 0.0f;
				} else {
					cachedTransform.Rotate (Vector3.forward * angle);
				}
			}
        }

        void OnCollisionStay(Collision col) 
        {
            if (spins && col.gameObject.GetComponent<Player>() != null) {
                spinSpeed += Time.fixedDeltaTime * spinAcceleration;
                spinSpeed = Mathf.Min (spinSpeed, maxSpinSpeed);
            }

            if (tilts && col.gameObject.GetComponent<Player>() != null) {
                // A player left of center gives a positive offset and positive tilt speed; a
                // player to the right gives negative.
                float xOffset = cachedTransform.position.x - col.transform.position.x;
                tiltSpeed += Time.fixedDeltaTime * xOffset * tiltAcceleration;

                float angularPosition = cachedTransform.rotation.z;
                float tiltSign = Mathf.Sign(tiltSpeed);

                // Stops pushing once the wall already leans past the limit in the direction it is
                // moving.
                if (angularPosition * tiltSign < -maxTilt || angularPosition * tiltSign > maxTilt) {
                    tiltSpeed = 0.0f;
                }
            }
        }

		public Vector3 Right {
			get {
				// Either world right or the wall's own right, which follows its rotation.
				return alwaysMoveRight ? Vector3.right : cachedTransform.right;
			}
		}
    }
}
