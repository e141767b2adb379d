/*
 * Creates the daily challenge manager from its prefab when Singleton is null and keeps it across
 * scene loads.
 */
using UnityEngine;

namespace ValroVio
{
	public class DailyChallengeSpawner : MonoBehaviour
	{
		public DailyChallengeManager dcPrefab;
		
		void Awake()
		{
			if (DailyChallengeManager.Singleton == null)
			{
				DailyChallengeManager.Singleton = Instantiate(this.dcPrefab) as DailyChallengeManager;
				DontDestroyOnLoad(DailyChallengeManager.Singleton.gameObject);
			}
		}
	}
}
