using UnityEngine;

namespace ValroVio {
	public class AccessoryManagerSpawner : MonoBehaviour {
		public AccessoriesManager amPrefab;
		
		private void Awake() {
			// Only the first spawner instantiates the manager. Spawners in later scenes reuse the
			// persisted one.
			if (AccessoriesManager.Singleton==null) {
				AccessoriesManager.Singleton = Instantiate(amPrefab) as AccessoriesManager;
				//We want it to live forever, so that we can use different scenes and keep our equipment info
				DontDestroyOnLoad(AccessoriesManager.Singleton.gameObject);
			}
		}
	}
}
