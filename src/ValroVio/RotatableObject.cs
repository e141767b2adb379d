using UnityEngine;

namespace ValroVio {
    public class RotatableObject : MonoBehaviour {
		
		public float angleX;
        public float angleY;
		public float angleZ;
		
		private float currentAngleX;
        private float currentAngleY;
		private float currentAngleZ;
		
		private Transform cachedTransform;
		
		// Use this for initialization
		void Start () {
			cachedTransform = transform;
		}
		
		// Update is called once per frame
		void Update () {
			// Any non-zero speed rotates the object, negative ones backwards.
			if (angleX != 0 || angleY != 0 || angleZ != 0) {
                currentAngleX += angleX * Time.deltaTime;
				currentAngleY += angleY * Time.deltaTime;
				currentAngleZ += angleZ * Time.deltaTime;
				
				// The whole rotation is rebuilt from the accumulated angles, overwriting any
				// rotation set elsewhere.
				cachedTransform.rotation = Quaternion.Euler(currentAngleX, currentAngleY, currentAngleZ);
			}
		}

        /// <summary>
        /// Offsets are added to the accumulated angles and take effect on the next frame where
        /// rotation runs.
        /// </summary>
        public void AddDegrees(Vector3 angle) {
            currentAngleX += angle.x;
            currentAngleY += angle.y;
            currentAngleZ += angle.z;
        }
	}
}
