/*
 * Gives the player boots that keep pushing them either up or down. The dir field chooses the
 * direction: +1 pushes up with riseForce and -1 pushes down with fallForce. FlipGravity reverses
 * dir, plays a pooled flip effect and resets the vertical speed toward the new direction.
 * OnNewWall plays a pooled land effect. LateUpdate keeps both boot models on their anchors. As
 * with the other carried abilities, a hidden copy of disableEffect is prepared in advance and
 * shown where the boots were when the component is disabled.
 */
using PathologicalGames;
using UnityEngine;

namespace ValroVio
{
	public class GravityBoots : MonoBehaviour
	{
		public Player cargo;
		public Transform leftBootAnchor;
		public Transform rightBootAnchor;
		public Transform leftBoot;
		public Transform rightBoot;
		public Transform disableEffect;
		public GameObject flipEffectPrefab;
		public GameObject landEffectPrefab;
		public float riseForce = 20f;
		public float fallForce = 10f;
		private Transform cachedTransform;
		private Transform disableEffectInstance;
		/// <summary>
		/// Always 1 or -1. It is reset to 1 on enable, so the boots start by pushing up and
		/// IsInverted starts true.
		/// </summary>
		private float dir = 1f;

		#region Unity Functions
		public bool IsInverted {
			get {
				return dir > 0;
			}
		}

		private void Awake()
		{
			cachedTransform = transform;
			EventManager.OnGameStart += this.OnGameStart;
			EventManager.OnNewWall += this.OnNewWall;
			PrepareEffects();
		}

		void Start()
		{
			if (ObjectPreloader.Singleton != null) {
				// Both prefabs are registered under the same "effects" name that OnNewWall and
				// FlipGravity spawn from.
				ObjectPreloader.Singleton.Preload("effects", flipEffectPrefab);
				ObjectPreloader.Singleton.Preload("effects", landEffectPrefab);
			}
		}

		private void OnEnable()
		{
			dir = 1f;
		}

		private void OnDestroy()
		{
			EventManager.OnGameStart -= this.OnGameStart;
			EventManager.OnNewWall -= this.OnNewWall;
			if (disableEffectInstance != null) {
				Destroy(disableEffectInstance.gameObject);
				disableEffectInstance = null;
			}
		}

		private void OnGameStart()
		{
			PrepareEffects();
		}

		private void OnNewWall(Wall w, bool running)
		{
			// The subscription lasts from Awake until OnDestroy, so the event also arrives while
			// the boots are disabled. This guard skips the effect then.
			if (!isActiveAndEnabled) {
				return;
			}
			if (landEffectPrefab != null) {
				Transform trans = PoolManager.Pools["effects"].Spawn(landEffectPrefab, cachedTransform.position, cachedTransform.rotation);
				// Each land effect is handed back to the pool after 2 seconds.
				PoolManager.Pools["effects"].Despawn(trans, 2f);
			}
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
			float f = dir > 0 ? riseForce : fallForce;
			// The force is dir times the force chosen for that direction times the step. With dir
			// -1, fallForce 10 and a step of 0.02, that is -0.2 per step.
			rb.AddForce(Vector3.up * (dir * f * Time.fixedDeltaTime));
		}

		private void LateUpdate()
		{
			if (leftBoot != null && leftBootAnchor != null) {
				leftBoot.position = leftBootAnchor.position;
				leftBoot.rotation = leftBootAnchor.rotation;
			}
			if (rightBoot != null && rightBootAnchor != null) {
				rightBoot.position = rightBootAnchor.position;
				rightBoot.rotation = rightBootAnchor.rotation;
			}
		}
		#endregion
		#region Public Functions
		public void FlipGravity()
		{
			if (cargo == null) {
				return;
			}
			Rigidbody rb = cargo.cachedRigidbody;
			if (rb == null) {
				return;
			}
			// A kinematic body is skipped entirely, so neither dir nor the effect changes.
			if (rb.isKinematic) {
				return;
			}
			if (flipEffectPrefab != null) {
				Transform trans = PoolManager.Pools["effects"].Spawn(flipEffectPrefab, cachedTransform.position, cachedTransform.rotation);
				PoolManager.Pools["effects"].Despawn(trans, 2f);
			}
			dir *= -1;
			Vector3 vel = rb.velocity;
			// The new vertical speed keeps its size, capped at 10, and points in the new
			// direction. Falling at -14, a flip to dir 1 gives 10; rising at 3, a flip to dir -1
			// gives -3.
			rb.velocity = new Vector3(vel.x, dir * Mathf.Clamp(Mathf.Abs(vel.y), 0, 10f), vel.z);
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
