/*
 * Deactivates its GameObject lifetime seconds after each enable; disabling it earlier cancels the
 * pending call.
 */
using UnityEngine;

namespace ValroVio
{
	public class DisableAfterTime : MonoBehaviour
	{
		public float lifetime;
		
		void OnEnable()
		{
			Invoke("DisableMe", lifetime);
		}
		
		void OnDisable()
		{
			CancelInvoke ();
		}

		void DisableMe()
		{
			if (gameObject != null)
			{
				gameObject.SetActive(false);
			}
		}
	}
}
