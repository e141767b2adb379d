/*
 * Instantiates the analytics prefab only while Singleton is null, assigns it, and keeps its object
 * alive across scene loads.
 */
using UnityEngine;

namespace ValroVio
{
	public class AnalyticsManagerSpawner : MonoBehaviour
	{
		public AnalyticsManager amPrefab;
		
		void Awake()
		{
			if (AnalyticsManager.Singleton == null)
			{
				AnalyticsManager.Singleton = Instantiate(this.amPrefab) as AnalyticsManager;
				DontDestroyOnLoad(AnalyticsManager.Singleton.gameObject);
			}
		}
	}
}
