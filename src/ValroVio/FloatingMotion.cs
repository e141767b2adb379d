using UnityEngine;

namespace ValroVio
{
	/// <summary>
	/// Generic script that will float its attached object around and or spin it
	/// </summary>
	internal class FloatingMotion : MonoBehaviour 
	{
		public bool randomizeStart;
		/// <summary>
		/// Speed to float around if is floating is set
		/// </summary>
		[Tooltip("Speed to float around if is floating is set")]
		public float floatingSpeed = 0.5f;
		/// <summary>
		/// Distance to float around if is floating is set
		/// </summary>
		[Tooltip("Distance to float around if is floating is set")]
		public float floatingOffset = 3f;
		/// <summary>
		/// How fast to rotate around the local z axis
		/// </summary>
		public float angleX;
		/// <summary>
		/// How fast to rotate around the local y axis
		/// </summary>
		public float angleY;
		/// <summary>
		/// How fast to ratate around the local x axis
		/// </summary>
		public float angleZ;
		[Tooltip("Reference to main renderer to check for visibility")]
		public Renderer mainRenderer;
		
		public Transform cachedTransform;

		private float t;
		private Vector3 floatAxis;

		/// <summary>
		/// Caches the transform, fixes the float axis to the starting up vector and, unless one
		/// is assigned, picks a renderer for the visibility check.
		/// </summary>
		private void Awake()
		{
			cachedTransform = transform;
			floatAxis = cachedTransform.up;
			if (mainRenderer == null && renderer == null)
			{
				mainRenderer = GetComponentInChildren<Renderer>();
			}
			else if (mainRenderer == null)
			{
				mainRenderer = renderer;
			}
			if (randomizeStart)
			{
				// Starts the float cycle somewhere in -1..1 so objects placed together drift out
				// of step.
				t = Random.value * 2f - 1f;
				cachedTransform.Rotate(Vector3.up, Random.value*360f);
				cachedTransform.Rotate(Vector3.forward, Random.value*360f);
				cachedTransform.Rotate(Vector3.right, Random.value*360f);
			}
		}
		

		// Update is called once per frame
		private void Update() 
		{
			// Objects off screen skip both float and spin; motion resumes from the same phase when
			// visible again.
			if (mainRenderer != null && !mainRenderer.isVisible) return;
			
			float delta = floatingSpeed*Time.deltaTime;
			// t climbs from -1 to 1, then wraps; its sign picks the direction, so the object moves
			// down while t is negative and up while positive, e.g. speed 0.5 gives two seconds
			// each way.
			t += delta;
			if (t >= 1f)
			{
				t = -1f;
			}
			cachedTransform.position += floatAxis * (Mathf.Sign(t) * floatingOffset * delta);
			
			// Any non-zero spin rate turns the object, negative ones backwards.
			if (angleX != 0 | angleY != 0 | angleZ != 0)
			{
				cachedTransform.Rotate(Vector3.up, angleY * Time.deltaTime);
				cachedTransform.Rotate(Vector3.forward, angleX * Time.deltaTime);
				cachedTransform.Rotate(Vector3.right, angleZ * Time.deltaTime);
			}
		}
	}
}
