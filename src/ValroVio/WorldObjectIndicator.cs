/*
 * Shows an indicator when a world target, seen by the main camera, maps beyond x = aspect in the
 * UI camera's world space but below maxRange. Each LateUpdate projects the target through the main
 * camera's viewport into the UI camera, pins the indicator at 0.8 × aspect on x, and pulses its
 * scale between minScale and maxScale.
 */
using UnityEngine;

namespace ValroVio
{
	public class WorldObjectIndicator : MonoBehaviour 
	{
		public Transform indicator;
		public Transform worldTarget;
		public float maxRange = 50;
		public float minScale = 0.5f;
		public float maxScale = 1.0f;
		public float bounceSpeed = 100f;
		public bool isVerticalBounded;

		private float t = 0.0f;

		void Awake () 
		{
			// Hidden until LateUpdate finds the target in range.
			if(this.indicator != null)
				this.indicator.gameObject.SetActive(false);
		}

		void LateUpdate () 
		{
			// Each missing reference returns early, leaving the indicator's active state as it
			// was.
			if(this.worldTarget == null)
				return;

			if(GameInterface.Singleton == null)
				return;

			Camera camera = GameInterface.Singleton.uiCamera;
			if(camera == null) 
			{
                UnityEngine.Debug.Log("missing ui camera");
				return;
			}

			if(this.indicator == null)
				return;

			Vector3 viewportPos = Camera.main.WorldToViewportPoint(this.worldTarget.position);
			// The main camera's depth is replaced by the negated near clip distance before
			// converting through the UI camera.
			viewportPos.z = -camera.nearClipPlane;
			Vector3 viewportScreenWorldPos = camera.ViewportToWorldPoint(viewportPos);
			float aspect = camera.aspect;
			bool isVisible = false;
			if(viewportScreenWorldPos.x > aspect && viewportScreenWorldPos.x < maxRange)
			{
				// With isVerticalBounded any height qualifies and y is clamped to ±0.8 below;
				// otherwise the indicator shows only while |y| < 1.
				if(isVerticalBounded || Mathf.Abs(viewportScreenWorldPos.y) < 1) 
				{
					isVisible = true;
					viewportScreenWorldPos.x = aspect * 0.8f;
					viewportScreenWorldPos.z = 0;
					if(isVerticalBounded)
					{
						float clampY = 0.8f;
						if(viewportScreenWorldPos.y > clampY)
						{
							viewportScreenWorldPos.y = clampY;
						}
						else if(viewportScreenWorldPos.y < -clampY)
						{
							viewportScreenWorldPos.y = -clampY;
						}
					}
					this.indicator.position = viewportScreenWorldPos;
					this.indicator.rotation = Quaternion.identity;
					// x is already pinned, so the divisor is 1 + maxRange − 0.8 × aspect: with
					// maxRange 50 and aspect 1.5 it is 49.8, and bounceSpeed 100 advances t about
					// 2 per second.
					this.t += bounceSpeed * Time.deltaTime/(1.0f + maxRange - viewportScreenWorldPos.x);
					this.indicator.localScale = Vector3.one * (this.minScale + (this.maxScale - this.minScale) * Mathf.Abs(Mathf.Sin(this.t)));
				}
			}
			// Hidden on every frame the target is out of range.
			this.indicator.gameObject.SetActive(isVisible);
		}
	}
}
