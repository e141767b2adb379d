/*
 * Creates the shared LeaderboardManager from a prefab when none is registered yet, and keeps it
 * alive across scene loads.
 */
using UnityEngine;

namespace ValroVio
{
	public class LeaderboardManagerSpawner : MonoBehaviour
	{
		public LeaderboardManager lmPrefab;

		void Awake () {
			if(LeaderboardManager.Singleton == null)
			{
				LeaderboardManager.Singleton = Instantiate(lmPrefab) as LeaderboardManager;
				DontDestroyOnLoad(LeaderboardManager.Singleton.gameObject);
			}
		}
	}
}
