/*
 * Carries the player as a glider. Each physics step it sets the player's x velocity to xSpeed in
 * the facing direction. It then either pushes down with diveForce while diving or limits the fall
 * to glideFallSpeed. Dive acts only when the state changes: entering a dive forces a fast start
 * downward, and leaving one bounces the player up by a fraction of the vertical speed. LateUpdate
 * snaps the glider to cargoAnchor. A hidden copy of disableEffect is made in advance and shown at
 * the glider's pose when the component is disabled.
 */
using UnityEngine;

namespace ValroVio
{
	public class Glider : MonoBehaviour
	{
		public Player cargo;
		public Transform cargoAnchor;
		public Transform disableEffect;
		public AudioClip diveSound;
		public float xSpeed = 20f;
		/// <summary>
		/// Negative, so the force points down. At 191 it is scaled by the fixed step: with -10 and
		/// a step of 0.02 that is -0.2 per step.
		/// </summary>
		public float diveForce = -10f;
		public float glideFallSpeed = -2f;
		public float bounceUpScale = 0.5f;
		public float diveStartSpeed = -10f;
		private bool diveOn;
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
			// Only a hidden effect is moved and shown, so a copy that is already playing is not
			// pulled to a new spot.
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
			if (diveOn) {
				rb.AddForce(diveForce * Time.fixedDeltaTime * Vector3.up);
			} else if (vel.y < glideFallSpeed) {
				vel.y = glideFallSpeed;
				rb.velocity = vel;
			}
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
		public void Dive(bool enable)
		{
			if (cargo == null) {
				return;
			}
			Rigidbody rb = cargo.cachedRigidbody;
			if (rb == null) {
				return;
			}
			if (diveOn != enable) {
				Vector3 vel = rb.velocity;
				if (enable) {
					// Mathf.Min keeps the more downward value: a vel.y of -3 becomes -10, while
					// -15 stays -15.
					rb.velocity = new Vector3(vel.x, Mathf.Min(diveStartSpeed, vel.y), vel.z);
				} else {
					// Reverses the vertical speed and scales it: falling at -12 with bounceUpScale
					// 0.5 becomes rising at 6.
					rb.velocity = new Vector3(vel.x, -bounceUpScale * vel.y, vel.z);
				}
			}
			diveOn = enable;
		}
		#endregion
		#region Private Functions
		private void PrepareEffects()
		{
			// A copy that was already shown is destroyed and replaced, so each game start has a
			// fresh hidden effect ready.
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
