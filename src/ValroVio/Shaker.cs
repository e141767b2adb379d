/*
 * Moves a resting, visible object along dir from its start position by magnitude times
 * sin(frequency / horizontal distance to the player). The offset tends to zero when the player is
 * far away and grows as the player nears.
 */
using UnityEngine;

namespace ValroVio {
	public class Shaker : MonoBehaviour {
		
		public Renderer mainRenderer;
		public Transform cachedTransform;
		public Rigidbody cachedRigidbody;
		private Vector3 startPos;
		public Vector3 dir = Vector3.up;
		public float magnitude = 0.25f;
		public float frequency = 0.5f;
		
		void Awake() {
			cachedTransform = transform;
			cachedRigidbody = rigidbody;
			startPos = cachedTransform.position;
            if (renderer == null) {
                mainRenderer = GetComponentInChildren<Renderer>();
            } else {
                mainRenderer = renderer;
            }
        }
		
		void Update () {
            if (Player.Singleton == null) {
                return;
            }
			// Objects under gravity or already moving are left alone, so only static bodies shake.
			if (cachedRigidbody.useGravity || cachedRigidbody.velocity != Vector3.zero) {
				return;
			}
            if (mainRenderer != null && !mainRenderer.isVisible) {
                return;
            }
			float distToPlayer = Mathf.Abs(cachedTransform.position.x - Player.Singleton.cachedTransform.position.x);
			// A distance of zero is skipped, which avoids dividing by zero.
			if (distToPlayer > 0.0f) {
				// With frequency 0.5 and distance 0.5, sin(1) ≈ 0.84, which times 0.25 gives an
				// offset of about 0.21.
				cachedTransform.position = startPos + magnitude * Mathf.Sin(frequency / distToPlayer) * dir;
			}
		}
	}
}
