/*
 * Creates the GameManager from its prefab only when none exists, and keeps it across scene loads.
 */
using UnityEngine;

namespace ValroVio
{
	public class GameManagerSpawner : MonoBehaviour
	{
		public GameManager gmPrefab;
		
		void Awake()
		{
			if(GameManager.Singleton == null)
			{
				GameManager.Singleton = Instantiate(gmPrefab) as GameManager;
				DontDestroyOnLoad(GameManager.Singleton.gameObject);
			}
		}
	}
}
