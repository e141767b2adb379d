using UnityEngine;
using System.Collections;

namespace ValroVio
{
	public class LoadingScreen : MonoBehaviour
	{
		IEnumerator Start()
		{
			// Additive async loading needs a Pro licence; otherwise the scene is replaced
			// synchronously.
			if (Application.HasProLicense())
			{
				// asynchronously load the level
				AsyncOperation async = Application.LoadLevelAdditiveAsync("LevelSelectMenu");
				yield return async;
			}
			else
			{
				Application.LoadLevel("LevelSelectMenu");
			}
		}

		// hide once the additive scene has finished loading
		void OnLevelWasLoaded(int level)
		{
			// Hides the loading object after any scene load, since the additive scene keeps it
			// alive.
			gameObject.SetActive(false);
		}
	}
}
