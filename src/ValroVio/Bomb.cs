/*
 * Timed bomb. Start schedules Explode after lifetime seconds and, when a renderer is found, starts
 * a blink loop that swaps between the base and alternate materials at ever shorter intervals.
 * Explode spawns the explosion prefab at the bomb and deactivates it.
 */
using UnityEngine;

namespace ValroVio
{
	public class Bomb : MonoBehaviour 
	{
		[Tooltip("Explosion spawned when bomb goes off")]
		public Explosion explosionPrefab;
		[Tooltip("Time until bomb goes off")]
		public float lifetime = 2;
		[Tooltip("Reference to renderer for blinking material effect. Leave blank to find automatically")]
		public Renderer mainRenderer;
		[Tooltip("Flashing material when bomb is getting ready to explode")]
		public Material altMaterial;
		[Tooltip("Frequency of flashing")]
		public float blinkRate;

		Material baseMaterial;
		bool isAlt;

		void Start()
		{
			Invoke("Explode", lifetime);

			if (mainRenderer == null && renderer == null)
			{
				mainRenderer = GetComponentInChildren<Renderer>();
			}
			else if (mainRenderer == null)
			{
				mainRenderer = renderer;
			}

			if (mainRenderer != null)
			{
				baseMaterial = mainRenderer.material;
				// The first blink comes after the fraction blinkRate of the lifetime. With
				// lifetime 2 and blinkRate 0.25, that is 0.5 s.
				Invoke("Blink", blinkRate * lifetime);
			}
		}

		void Explode()
		{
			Instantiate(explosionPrefab, transform.position, Quaternion.identity);
			gameObject.SetActive(false);
		}

		void Blink()
		{
			mainRenderer.material = isAlt ? baseMaterial : altMaterial;
			isAlt = !isAlt;
			// The lifetime field becomes a shrinking budget: each blink removes the fraction
			// blinkRate of what remains. With the values above, 2 becomes 1.5, so the next
			// interval is 0.375 s. The loop stops once the budget drops below 0.1, and the Explode
			// call already scheduled is not affected.
			lifetime -= blinkRate * lifetime;
			if (lifetime > 0.1f)
			{
				Invoke("Blink", blinkRate * lifetime);
			}
		}
	}

}
