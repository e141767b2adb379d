/*
 * Keeps pools of inactive prefab instances and hands out an idle one instead of creating a new
 * object. Static calls look up a shared pooler by prefab name, creating one from the
 * ObjectPoolerStandard resource on first use. The registry is emptied on every scene load, and an
 * entry is dropped when its pooler is destroyed. Callers get inactive objects and must activate
 * them, because being active is what marks an object as in use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ValroVio {

public class ObjectPooler : MonoBehaviour 
{
    // static dictionary for pooling objects in a shared pool
    static Dictionary<string, ObjectPooler> globalPools = new Dictionary<string, ObjectPooler>();
    
    [Tooltip("Object being pooled")]
    public GameObject objectPrefab;

    List<GameObject> pooledObjects;
    [Tooltip("Capacity of object pool")]
    public int pooledAmount = 20;
    [Tooltip("Can pool automatically expand once it's at capacity?")]
    public bool willGrow = true;
    [Tooltip("Use pooling or always instantiate new objects?")]
    public bool usePooling = true;
    public bool warmup = true;

    void Start()
	{
		Initialize();
	}
	
	// refresh the pool on each scene, we could do this differently if static gets annoying
	void OnLevelWasLoaded(int level)
	{
		globalPools.Clear();
	}

	// The global pool of this object has been destroyed.
	void OnDestroy()
	{
		if (objectPrefab != null && globalPools.ContainsKey(objectPrefab.name))
		{
			globalPools.Remove(objectPrefab.name);
		}
	}

    void Initialize()
    {
        // Runs only once per pooler. CreateGlobalPool calls this right away, so the later Start
        // call finds the list already built and returns. A failed instantiation is logged and the
        // loop goes on.
        if(pooledObjects == null)
        {
            pooledObjects = new List<GameObject>();
            for (int i = 0; i < pooledAmount; i++)
            {
                try
                {
                    GameObject obj = GetNewObject();
                    if (warmup)
					{
						// Only the first object is warmed up, because clearing the flag stops the
						// later ones.
						StartCoroutine(Warmup(obj));
						warmup = false;
					}
                }
                catch (System.Exception e)
                {
                    Debug.Log(objectPrefab + " " + e);
                }

            }
        }
    }

	IEnumerator Warmup(GameObject proto)
	{
		if (Camera.main != null) {
			// The object is shown for one frame 100 units in front of the main camera with its
			// audio sources disabled, then hidden again.
			proto.transform.position = Camera.main.transform.position + 100f * Camera.main.transform.forward;
		}
		proto.SetActive(true);
		warmup = false;

		// enable and disable sound
		AudioSource[] audioSources = proto.GetComponentsInChildren<AudioSource>();
		for (int i = 0; i < audioSources.Length; ++i) {
			audioSources[i].enabled = false;
		}
		yield return new WaitForEndOfFrame();
		for (int i = 0; i < audioSources.Length; ++i) {
			audioSources[i].enabled = true;
		}
		
		if (proto != null) {
			proto.SetActive(false);
			proto = null;
		}
	}

    public static ObjectPooler CreateGlobalPool(GameObject prefab, int size = -1)
	{
		if (prefab == null) return null;
		if (!globalPools.ContainsKey(prefab.name))
		{
			GameObject gameObj = Instantiate(Resources.Load("ObjectPoolerStandard")) as GameObject;
			gameObj.name = "ObjectPool_" + prefab.name;
			
			ObjectPooler pooler = gameObj.GetComponent<ObjectPooler>();
			pooler.objectPrefab = prefab;
			// A size of -1 or 0 keeps the pooledAmount saved on the ObjectPoolerStandard resource.
			if (size > 0) pooler.pooledAmount = size;

			globalPools.Add(prefab.name, pooler);
			pooler.Initialize();
            return pooler;
        }

        return globalPools[prefab.name];
	}
	
	// Get an existing object from a prefab
	public static GameObject GetPooledObject(GameObject prefab)
	{
		if (prefab == null) return null;
		
		ObjectPooler pooler = null;
		if (globalPools.TryGetValue(prefab.name, out pooler))
		{
			return pooler.GetPooledObject();
		}
		else
		{
			pooler = CreateGlobalPool(prefab);
			if (pooler != null)
				return pooler.GetPooledObject();
		}

		return null;
	}

    /// <summary>
    /// poolName is the prefab name used as the registry key, not the pool object's "ObjectPool_"
    /// name.
    /// </summary>
    public static void DeactivateAll(string poolName)
    {
        ObjectPooler pooler = null;
        if (globalPools.TryGetValue(poolName, out pooler))
        {
            // Deactive all allocated game objects
            int length = pooler.pooledObjects.Count;
            for (int i = 0; i < length; ++i)
            {
                pooler.pooledObjects[i].SetActive(false);
            }
        }
    }

    public GameObject GetPooledObject()
    {
        // Without pooling, each call instantiates a new object, and that object still joins
        // pooledObjects.
        if (!usePooling)
        {
            return GetNewObject();
        }

        // Returns the first entry that is not active. It stays inactive until the caller activates
        // it, so two calls without activation return the same object.
        for (int i = 0; i < pooledObjects.Count; i++)
        {
            if (pooledObjects[i] != null)
            {
                if (!pooledObjects[i].activeSelf)
                {
                    return pooledObjects[i];

                }
            }
        }
        
        if (willGrow)
        {
            return GetNewObject();
        }

        // With growth off and every entry active, callers get null.
        return null;
    }

    GameObject GetNewObject()
    {
        GameObject obj = (GameObject)Instantiate(objectPrefab);
        GameEnt ent = obj.GetComponent<GameEnt>();
        if(ent != null)
        {
            ent.preallocated = true;
        }
        obj.SetActive(false);
        pooledObjects.Add(obj);
        return obj;
    }
}
}
