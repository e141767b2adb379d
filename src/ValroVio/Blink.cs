/*
 * Flashes a renderer with another material for duration seconds each time the component is
 * enabled, then restores the material captured in Awake.
 */
using UnityEngine;

namespace ValroVio
{
	public class Blink : MonoBehaviour
	{
		public Material mat;
		public Renderer targetRenderer;
		private Material defaultMat;
		public float duration = 0.1f;

		void Awake()
		{
			if (this.targetRenderer != null)
			{
				defaultMat = targetRenderer.material;
			}
		}

		void OnEnable()
		{
			this.StartBlink();
		}

		void StartBlink()
		{
			if (this.targetRenderer != null)
			{
				this.SetMaterial(this.mat);
				
				// Cancelling first lets a re-enable in the middle of a blink restart the full
				// duration.
				CancelInvoke("EndBlink");
				
				Invoke("EndBlink", duration);
			}
			else
			{
				Debug.Log("missing renderer");
			}
		}
		
		void EndBlink()
		{
			this.SetMaterial(this.defaultMat);
		}

		void SetMaterial(Material mat)
		{
			if (this.targetRenderer != null && mat != null)
			{
				targetRenderer.material = mat;
			}
		}
	}
}
