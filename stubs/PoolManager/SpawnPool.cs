// Stand-in for PoolManager's SpawnPool: spawns clones of prefabs under its object, reuses despawned (deactivated) ones, and sends OnSpawned/OnDespawned.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public class SpawnPool : MonoBehaviour
	{
		public string poolName = "";

		List<PrefabPool> prefabPools = new List<PrefabPool>();

		void Awake()
		{
			// A pool made on an object named "<name>Pool" takes <name> when no name was given.
			if (string.IsNullOrEmpty(poolName))
			{
				// Only a trailing "Pool" is cut from the object's name here; PoolManager's
				// SpawnPool removes every "Pool" in the name and a "(Clone)" as well.
				poolName = gameObject.name.EndsWith("Pool") ? gameObject.name.Substring(0, gameObject.name.Length - 4) : gameObject.name;
			}
			PoolManager.Pools.Add(this);
		}

		void OnDestroy()
		{
			PoolManager.Pools.Remove(this);
		}

		public PrefabPool GetPrefabPool(GameObject prefab)
		{
			for (int i = 0; i < prefabPools.Count; i++)
			{
				if (prefabPools[i].prefab != null && ReferenceEquals(prefabPools[i].prefab.gameObject, prefab))
				{
					return prefabPools[i];
				}
			}
			return null;
		}

		// Adds the prefab pool and makes its preloadAmount instances, despawned.
		public void CreatePrefabPool(PrefabPool prefabPool)
		{
			prefabPools.Add(prefabPool);
			for (int i = 0; i < prefabPool.preloadAmount; i++)
			{
				Transform instance = NewInstance(prefabPool, prefabPool.prefab.position, prefabPool.prefab.rotation);
				instance.parent = transform;
				instance.gameObject.SetActive(false);
				prefabPool.despawned.Add(instance);
			}
		}

		public Transform Spawn(Transform prefab)
		{
			return Spawn(prefab, prefab.position, prefab.rotation, null);
		}

		public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
		{
			return Spawn(prefab, pos, rot, null);
		}

		public Transform Spawn(GameObject prefab)
		{
			return Spawn(prefab.transform);
		}

		public Transform Spawn(GameObject prefab, Vector3 pos, Quaternion rot)
		{
			return Spawn(prefab.transform, pos, rot, null);
		}

		public Transform Spawn(GameObject prefab, Vector3 pos, Quaternion rot, Transform parent)
		{
			return Spawn(prefab.transform, pos, rot, parent);
		}

		Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot, Transform parent)
		{
			PrefabPool prefabPool = GetPrefabPool(prefab.gameObject);
			if (prefabPool == null)
			{
				prefabPool = new PrefabPool(prefab);
				prefabPools.Add(prefabPool);
			}
			Transform instance = prefabPool.TakeDespawned();
			if (instance == null)
			{
				instance = NewInstance(prefabPool, pos, rot);
			}
			instance.parent = parent != null ? parent : transform;
			instance.position = pos;
			instance.rotation = rot;
			prefabPool.spawned.Add(instance);
			instance.gameObject.SetActive(true);
			// OnSpawned goes by SendMessage with no argument, so only components on the root
			// object get it and they are not given the pool, unlike PoolManager, which broadcasts
			// it to children too with the pool as its argument.
			instance.gameObject.SendMessage("OnSpawned", null, SendMessageOptions.DontRequireReceiver);
			return instance;
		}

		Transform NewInstance(PrefabPool prefabPool, Vector3 pos, Quaternion rot)
		{
			GameObject clone = (GameObject)Instantiate(prefabPool.prefab.gameObject, pos, rot);
			return clone.transform;
		}

		public bool IsSpawned(Transform instance)
		{
			return FindSpawner(instance) != null;
		}

		// Despawns at once; sendEventMessage says whether the instance gets OnDespawned.
		public void Despawn(Transform instance, bool sendEventMessage)
		{
			PrefabPool prefabPool = FindSpawner(instance);
			if (prefabPool == null)
			{
				Debug.LogWarning("SpawnPool " + poolName + ": " + (ReferenceEquals(instance, null) ? "null" : instance.name) + " was not spawned by this pool.");
				return;
			}
			prefabPool.spawned.RemoveAt(PrefabPool.IndexOf(prefabPool.spawned, instance));
			if (instance == null)
			{
				return;
			}
			if (sendEventMessage)
			{
				// OnDespawned is sent the same way as OnSpawned: root object only, no pool
				// argument.
				instance.gameObject.SendMessage("OnDespawned", null, SendMessageOptions.DontRequireReceiver);
			}
			instance.gameObject.SetActive(false);
			instance.parent = transform;
			prefabPool.despawned.Add(instance);
		}

		// Despawns after the delay, unless the instance was despawned (deactivated) meanwhile.
		public void Despawn(Transform instance, float seconds)
		{
			StartCoroutine(DespawnAfter(instance, seconds));
		}

		IEnumerator DespawnAfter(Transform instance, float seconds)
		{
			GameObject go = instance.gameObject;
			while (seconds > 0f)
			{
				yield return null;
				if (go == null || !go.activeInHierarchy)
				{
					yield break;
				}
				seconds -= Time.deltaTime;
			}
			if (IsSpawned(instance))
			{
				Despawn(instance, true);
			}
		}

		PrefabPool FindSpawner(Transform instance)
		{
			for (int i = 0; i < prefabPools.Count; i++)
			{
				if (PrefabPool.IndexOf(prefabPools[i].spawned, instance) >= 0)
				{
					return prefabPools[i];
				}
			}
			return null;
		}
	}
}
