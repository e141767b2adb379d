/*
 * Draws a burning fuse as a two-point line that shrinks from maxLength to zero over duration once
 * Activate is called, keeping an optional tip object at the burning end. It raises OnCompleted
 * once on reaching zero; Reset refills it and stops burning.
 */
using UnityEngine;

namespace ValroVio
{
	[RequireComponent(typeof(LineRenderer))]
	public class Fuse : MonoBehaviour 
	{
		public delegate void Completed();
		public event Completed OnCompleted;

		public Transform tip;
		
		public float maxLength = 1f;
		public float currentLength = 1f;
		public float duration = 1f;

		private bool activated;
		private LineRenderer lineRenderer;
		private Transform cachedTransform;

		private void Awake()
		{
			lineRenderer = GetComponent<LineRenderer>();
			cachedTransform = transform;

			lineRenderer.SetPosition (0, new Vector3 (0, 0, 0));			
			lineRenderer.SetPosition (1, new Vector3 (0, maxLength, 0));
		}
		
		private void Update() 
		{
			if (tip != null)
			{
				tip.position = cachedTransform.position + currentLength*cachedTransform.up;
				tip.rotation = cachedTransform.rotation;
			}

			if (activated)
			{	
				// Burns maxLength per duration seconds whatever the current length, for example
				// maxLength 1 and duration 1 empty a full fuse in one second.
				currentLength = Mathf.Max(0f, currentLength - maxLength * (Time.deltaTime / duration));
				lineRenderer.SetPosition (1, new Vector3 (0, currentLength, 0));
				
				if (currentLength <= 0f)
				{
					activated = false;
					if (OnCompleted != null) OnCompleted.Invoke();
				}
			}
		}

		public void Activate()
		{
			activated = true;
		}

		public void Reset()
		{
			currentLength = maxLength;
			activated = false;
		}
	}
}
