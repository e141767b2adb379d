/*
 * Creates the ad manager from its prefab only while Singleton is null, and keeps it across scenes.
 */
using UnityEngine;

namespace ValroVio
{
	public class AdManagerSpawner : MonoBehaviour
	{
		public AdManager amPrefab;
		
		void Awake()
		{
			if (AdManager.Singleton == null)
			{
				AdManager.Singleton = Instantiate(this.amPrefab) as AdManager;
				DontDestroyOnLoad(AdManager.Singleton.gameObject);
			}
		}
	}
}
