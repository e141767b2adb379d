/*
 * Drives a riding Player's rigidbody for the pogo stick. FixedUpdate pins the horizontal speed to
 * the facing direction and adds extra downward pull while falling. Bounce launches the player
 * upward, and LateUpdate keeps the boot models on their anchors. A disable effect is instantiated
 * inactive in Awake and again on each game start. It is shown at this object's pose when the
 * component is disabled, and OnDestroy unsubscribes from the event and removes it.
 */
using UnityEngine;

namespace ValroVio {
    public class PogoStick : MonoBehaviour {
        public Player cargo;
        public Transform leftBootAnchor;
        public Transform rightBootAnchor;
        public Transform leftBoot;
        public Transform rightBoot;
        public float xSpeed = 20.0f;
        public float bounceScale = 0.75f;
        public float minBounce = 20.0f;
        public float maxBounce = 40.0f;
        public float fallingForce = 15.0f;
        public Transform disableEffect;
        public AudioClip bounceSound;

        private Transform cachedTransform;
        private Transform disableEffectInstance;
        private float timeSinceApex;

        void Awake() {
            cachedTransform = transform;
            EventManager.OnGameStart += OnGameStart;
            PrepareEffects();
        }

        void OnDestroy() {
            EventManager.OnGameStart -= OnGameStart;
            if (disableEffectInstance != null) {
                Destroy(disableEffectInstance.gameObject);
                disableEffectInstance = null;
            }
        }

        void OnGameStart() {
            PrepareEffects();
        }

        void OnDisable() {
            if (disableEffectInstance != null && !disableEffectInstance.gameObject.activeSelf) {
                disableEffectInstance.position = cachedTransform.position;
                disableEffectInstance.rotation = cachedTransform.rotation;
                disableEffectInstance.gameObject.SetActive(true);
            }
        }

        void FixedUpdate() {
            if (cargo == null) {
                return;
            }
            Rigidbody playerRigidbody = cargo.cachedRigidbody;
            if (playerRigidbody == null) {
                return;
            }
            Vector3 playerVelocity = playerRigidbody.velocity;
            // The sign of FacingDirection.x picks left or right. The y and z velocity are carried
            // over unchanged.
            playerVelocity.x = xSpeed * cargo.FacingDirection.x;
            playerRigidbody.velocity = playerVelocity;

            // Extra pull applies only while airborne and descending, so the rising part of a jump
            // keeps normal gravity.
            if (!cargo.IsGrounded) {
                if (playerRigidbody.velocity.y < 0.0f) {
                    // Each step adds fallingForce times fixedDeltaTime downward. For example, 15 ×
                    // 0.02 gives 0.3 units per second of speed per step.
                    playerRigidbody.velocity += Vector3.up * -fallingForce * Time.fixedDeltaTime;
                }
            }
        }

        void LateUpdate() {
            if (cargo == null) {
                return;
            }
            if (leftBoot != null && leftBootAnchor != null) {
                leftBoot.position = leftBootAnchor.position;
                leftBoot.rotation = leftBootAnchor.rotation;
            }
            if (rightBoot != null && rightBootAnchor != null) {
                rightBoot.position = rightBootAnchor.position;
                rightBoot.rotation = rightBootAnchor.rotation;
            }
            // A vertical speed under 10 counts as being near the top of the arc and zeroes the
            // timer. Otherwise the timer gathers frame time.
            if (Mathf.Abs(cargo.cachedRigidbody.velocity.y) < 10.0f) {
                timeSinceApex = 0.0f;
            } else {
                timeSinceApex += Time.deltaTime;
            }
        }

        public void Bounce(Vector3 relativeVelocity) {
            if (cargo == null) {
                return;
            }
            Rigidbody playerRigidbody = cargo.cachedRigidbody;
            if (playerRigidbody == null) {
                return;
            }
            Vector3 playerVelocity = playerRigidbody.velocity;
            // The vertical speed is replaced outright with maxBounce, while the x and z components
            // are kept.
            playerVelocity.y = maxBounce;
            playerRigidbody.velocity = playerVelocity;
        }

        void PrepareEffects() {
            // An active instance is still showing from an earlier disable, so it is destroyed and
            // replaced. An inactive instance is kept and reused.
            if (disableEffectInstance != null && disableEffectInstance.gameObject.activeSelf) {
                Destroy(disableEffectInstance.gameObject);
                disableEffectInstance = null;
            }
            if (disableEffectInstance == null) {
                disableEffectInstance = Instantiate(disableEffect) as Transform;
                disableEffectInstance.gameObject.SetActive(false);
            }
        }
    }
}
