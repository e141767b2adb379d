// Stand-in for PoolManager's PrefabPool: the spawned and despawned instances of one prefab in a SpawnPool.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public class PrefabPool
	{
		public Transform prefab;
		public int preloadAmount = 1;

		internal List<Transform> spawned = new List<Transform>();
		internal List<Transform> despawned = new List<Transform>();

		public PrefabPool(Transform prefab)
		{
			this.prefab = prefab;
		}

		internal static int IndexOf(List<Transform> list, Transform instance)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (ReferenceEquals(list[i], instance))
				{
					return i;
				}
			}
			return -1;
		}

		// A despawned instance that still exists, taken out of the despawned list; null if there is none.
		internal Transform TakeDespawned()
		{
			while (despawned.Count > 0)
			{
				Transform instance = despawned[despawned.Count - 1];
				despawned.RemoveAt(despawned.Count - 1);
				if (instance != null)
				{
					return instance;
				}
			}
			return null;
		}
	}
}
