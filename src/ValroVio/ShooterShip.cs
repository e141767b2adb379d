/*
 * Flies a riding Player as a ship. While enabled it makes the player's rigidbody kinematic. Each
 * physics step it moves the player with MovePosition: a constant x speed along the facing
 * direction plus a y speed from vertical mouse drag. A disable effect is instantiated inactive on
 * Awake and on each game start, then shown at this object's pose when the component is disabled.
 * OnDestroy unsubscribes and destroys the effect.
 */
using UnityEngine;

namespace ValroVio {
    public class ShooterShip : MonoBehaviour {
        public Player cargo;
        public Transform cargoAnchor;
        public float xSpeed = 10.0f;
        public Transform disableEffect;
        public float sensitivity = 1.0f;

        private Transform cachedTransform;
        private Transform disableEffectInstance;
        private bool mouseDown;
        private Vector3 lastMousePos;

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

        void OnEnable() {
            if (cargo != null) {
                Rigidbody playerRigidbody = cargo.cachedRigidbody;
                if (playerRigidbody != null) {
                    // A kinematic body is not moved by gravity or collisions, so the MovePosition
                    // calls alone set where the player goes.
                    playerRigidbody.isKinematic = true;
                }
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

            float velX = xSpeed * cargo.FacingDirection.x;
            float velY = 0.0f;
            if (Input.GetMouseButton(0)) {
                Vector3 mousePos = Input.mousePosition;
                // The first step of a press only records the mouse position. Speed comes from the
                // drag since the previous step.
                if (mouseDown) {
                    // Drag is measured as a fraction of screen height. On a 1080-pixel screen, 108
                    // pixels give 0.1 times sensitivity.
                    velY = sensitivity * (mousePos.y - lastMousePos.y) / Screen.height;
                }
                mouseDown = true;
                lastMousePos = mousePos;
            } else {
                mouseDown = false;
            }

            // The step starts from the cargo's transform position. Inside FixedUpdate,
            // Time.deltaTime returns the fixed timestep.
            playerRigidbody.MovePosition(cargo.cachedTransform.position + (Vector3.right * velX + Vector3.up * velY) * Time.deltaTime);
        }

        void PrepareEffects() {
            // An active instance is still showing from an earlier disable, so it is destroyed and
            // replaced with a fresh inactive one. An inactive one is reused.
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
