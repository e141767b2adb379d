// Stand-in for PoolManager's PoolManager and SpawnPoolsDict: the table of spawn pools by name.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		static SpawnPoolsDict pools = new SpawnPoolsDict();

		public static SpawnPoolsDict Pools
		{
			get { return pools; }
		}
	}

	public class SpawnPoolsDict
	{
		Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

		public SpawnPool this[string poolName]
		{
			get { return pools[poolName]; }
		}

		public bool ContainsKey(string poolName)
		{
			return pools.ContainsKey(poolName);
		}

		// Makes a new object holding a SpawnPool of that name; an existing pool of that name is kept and returned.
		public SpawnPool Create(string poolName)
		{
			SpawnPool existing;
			if (pools.TryGetValue(poolName, out existing))
			{
				return existing;
			}
			SpawnPool pool = new GameObject(poolName + "Pool").AddComponent<SpawnPool>();
			pool.poolName = poolName;
			Add(pool);
			return pool;
		}

		internal void Add(SpawnPool pool)
		{
			pools[pool.poolName] = pool;
		}

		internal void Remove(SpawnPool pool)
		{
			SpawnPool registered;
			if (pools.TryGetValue(pool.poolName, out registered) && ReferenceEquals(registered, pool))
			{
				pools.Remove(pool.poolName);
			}
		}
	}
}
