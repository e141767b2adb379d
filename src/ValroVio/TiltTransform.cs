/*
 * Turns device acceleration into a rotation offset that builds with tilt, is clamped to
 * maxDistance degrees on each axis and decays back toward zero. When applyDirectly is set, the
 * offset is applied on top of the rotation captured in Awake. CurrentTilt exposes the offset for
 * other code.
 */
using UnityEngine;

namespace ValroVio {
	public class TiltTransform : MonoBehaviour {
		public float tiltSpeed = 10.0f;
		public float returnSpeed = 1.0f;
		public float maxDistance = 10.0f;
		public bool applyDirectly = true;

		public Quaternion CurrentTilt { 
			get {
				return Quaternion.Euler(lookOffset);
			}
		}

		Transform cachedTransform;
		Quaternion startRot;
		Vector3 lookOffset;

		void Awake() {
			cachedTransform = transform;
			startRot = cachedTransform.rotation;
		}

		void LateUpdate() {
			// The x and y axes are swapped, so acceleration along y turns the object about x, and
			// acceleration along x turns it about y.
			Vector3 deltaAccel = new Vector3(Input.acceleration.y, Input.acceleration.x, Input.acceleration.z);
			lookOffset += tiltSpeed*Time.deltaTime*deltaAccel;
			lookOffset.x = Mathf.Clamp(lookOffset.x, -maxDistance, maxDistance);
			lookOffset.y = Mathf.Clamp(lookOffset.y, -maxDistance, maxDistance);
			lookOffset.z = Mathf.Clamp(lookOffset.z, -maxDistance, maxDistance);
			lookOffset = Vector3.Lerp(lookOffset, Vector3.zero, returnSpeed*Time.deltaTime);

			if (applyDirectly) cachedTransform.rotation = startRot * CurrentTilt;
		}
	}
}
