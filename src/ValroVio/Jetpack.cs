/*
 * Carries the player on a jetpack. Each physics step it sets the player's x velocity to xSpeed in
 * the facing direction. It then adds thrustForce upward while thrusting, or the negative fallForce
 * otherwise. Thrust acts only when the thruster turns on: it clears the vertical speed and plays
 * thrustSound following the jetpack. LateUpdate snaps the jetpack to cargoAnchor. A hidden copy of
 * disableEffect is made in advance and shown at the jetpack's pose when the component is disabled.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

namespace ValroVio
{
	public class Jetpack : MonoBehaviour
	{
		public Player cargo;
		public Transform cargoAnchor;
		public Transform disableEffect;
		public AudioClip thrustSound;
		public float xSpeed = 20f;
		public float thrustForce = 10f;
		public float fallForce = -10f;
		private bool thrusterOn;
		private Transform cachedTransform;
		private Transform disableEffectInstance;

		#region Unity Functions
		private void Awake()
		{
			cachedTransform = transform;
			EventManager.OnGameStart += this.OnGameStart;
			PrepareEffects();
		}

		private void OnDestroy()
		{
			EventManager.OnGameStart -= this.OnGameStart;
			if (disableEffectInstance != null) {
				Destroy(disableEffectInstance.gameObject);
				disableEffectInstance = null;
			}
		}

		private void OnGameStart()
		{
			PrepareEffects();
		}

		private void OnDisable()
		{
			if (disableEffectInstance != null && !disableEffectInstance.gameObject.activeSelf) {
				disableEffectInstance.position = cachedTransform.position;
				disableEffectInstance.rotation = cachedTransform.rotation;
				disableEffectInstance.gameObject.SetActive(true);
			}
		}

		private void FixedUpdate()
		{
			if (cargo == null) {
				return;
			}
			Rigidbody rb = cargo.cachedRigidbody;
			if (rb == null) {
				return;
			}
			Vector3 vel = rb.velocity;
			vel.x = xSpeed * cargo.FacingDirection.x;
			rb.velocity = vel;
			float f = thrusterOn ? thrustForce : fallForce;
			// With the defaults and a step of 0.02, that is +0.2 while thrusting and -0.2
			// otherwise.
			rb.AddForce(f * Time.fixedDeltaTime * Vector3.up);
		}

		private void LateUpdate()
		{
			if (cargoAnchor != null) {
				cachedTransform.position = cargoAnchor.position;
				cachedTransform.rotation = cargoAnchor.rotation;
			}
		}
		#endregion
		#region Public Functions
		public void Thrust(bool enable)
		{
			if (cargo == null) {
				return;
			}
			Rigidbody rb = cargo.cachedRigidbody;
			if (rb == null) {
				return;
			}
			if (!thrusterOn && enable) {
				Vector3 vel = rb.velocity;
				// Clearing the vertical speed lets the thrust start from a hover rather than first
				// having to cancel a fall.
				rb.velocity = new Vector3(vel.x, 0, vel.z);
				if (thrustSound != null) {
					// The clip's name is passed to MasterAudio as the sound to play, so the sound
					// follows the jetpack's transform.
					MasterAudio.PlaySound3DFollowTransformAndForget(thrustSound.name, cachedTransform);
				}
			}
			thrusterOn = enable;
		}
		#endregion
		#region Private Functions
		private void PrepareEffects()
		{
			if (disableEffectInstance != null && disableEffectInstance.gameObject.activeSelf) {
				Destroy(disableEffectInstance.gameObject);
				disableEffectInstance = null;
			}
			if (disableEffectInstance == null) {
				disableEffectInstance = Instantiate(disableEffect) as Transform;
				disableEffectInstance.gameObject.SetActive(false);
			}
		}
		#endregion
	}
}
