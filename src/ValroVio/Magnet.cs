/*
 * Pulls collectibles that enter its sphere trigger toward itself, one coroutine per item, each
 * step moving the item a deltaTime-scaled fraction of the way; SetRadius resizes the trigger.
 */
using UnityEngine;
using System.Collections;

namespace ValroVio
{
	/// <summary>
	/// Magnet.
	/// </summary>
	[RequireComponent(typeof(SphereCollider))]
	public class Magnet : MonoBehaviour 
	{
		private SphereCollider sphereCollider;
		private Transform cachedTransform;

		public void Awake() 
		{
			sphereCollider = GetComponent<SphereCollider> ();
			cachedTransform = transform;
		}

		public void SetRadius(float radius)
		{
			sphereCollider.radius = radius;
		}

		public void OnTriggerEnter(Collider collider)
		{
			Collection curCollection = collider.GetComponent<Collection>();

			if (curCollection != null && curCollection.gameObject.activeInHierarchy)
			{
				StartCoroutine("AttractCollection", curCollection);
			}
		}
		
		private IEnumerator AttractCollection (Collection c) 
		{
			// The pull stops when the item deactivates or is 10 or more units away, so an item
			// that first touches the trigger at that distance is not pulled.
			while (c.gameObject.activeInHierarchy && Vector3.Distance(c.cachedTransform.position, cachedTransform.position) < 10f)
			{
				c.cachedTransform.position = Vector3.Lerp (c.cachedTransform.position, cachedTransform.position, 10*Time.deltaTime);
				yield return null;
			}
		}
	}
}
