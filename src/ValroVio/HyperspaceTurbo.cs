/*
 * Swaps the material on the spline path mesh's renderer as game events arrive. A combo bonus
 * applies targetMaterial, while game start or a combo multiplier of zero or less restores the
 * material read in Awake. With no path mesh builder or renderer, each swap does nothing.
 */
using UnityEngine;

namespace ValroVio
{
	public class HyperspaceTurbo : MonoBehaviour
	{
		Renderer pathRenderer;
		Material defaultMaterial;

		public float duration = 2.0f;
		public Material targetMaterial;

		void Awake ()
		{
			SplinePathMeshBuilder pathMeshBuilder = (SplinePathMeshBuilder)FindObjectOfType(typeof(SplinePathMeshBuilder));
			if (pathMeshBuilder != null) {
				pathRenderer = pathMeshBuilder.renderer;
				if (pathRenderer != null) {
					defaultMaterial = pathRenderer.material;
				}
			}
			
			EventManager.OnCombo += OnCombo;
			EventManager.OnComboBonus += OnComboBonus;
			EventManager.OnGameStart += OnGameStart;
		}
		
		void OnGameStart ()
		{
			CancelInvoke();
			
			RestoreDefault();
		}
		
		void OnDestroy ()
		{
			EventManager.OnCombo -= OnCombo;
			EventManager.OnComboBonus -= OnComboBonus;
			EventManager.OnGameStart -= OnGameStart;
		}
		
		void OnComboBonus ()
		{
			ShowEffect();
		}
		
		void OnCombo (int multiplier)
		{
			// A positive multiplier leaves the current material alone; only a reset combo reverts
			// it.
			if (multiplier <= 0) {
				RestoreDefault();
			}
		}
		
		void ShowEffect ()
		{
			if (pathRenderer != null) {
				pathRenderer.material = targetMaterial;
			}
		}
		
		void RestoreDefault ()
		{
			if (pathRenderer != null && defaultMaterial != null) {
				pathRenderer.material = defaultMaterial;
			}
		}
	}
}
