using UnityEngine;
using System.Collections;
using PathologicalGames;
using DarkTonic.MasterAudio;

namespace ValroVio
{

public class ObjectPreloader : MonoBehaviour {

    static ObjectPreloader preloader;
    static public ObjectPreloader Singleton
    {
        get
        {
            return preloader;
        }
        set
        {
            preloader = value;
        }
    }

    public void Preload(string poolName, GameObject proto)
    {
        if(proto != null)
        {
            StartCoroutine(Warmup(poolName, proto));
        }
    }

    public void Preload(string poolName, Transform proto)
    {
        if (proto != null)
        {
            Preload(poolName, proto.gameObject);
        }
    }

    public void CancelAll()
    {
        StopAllCoroutines();
        MasterAudio.UnmuteEverything();
    }

    void Awake()
    {
        Singleton = this;
    }

    // A warmup stopped while it waits for the end of the frame never reaches its unmute.
    void OnDisable()
    {
        MasterAudio.UnmuteEverything();
    }

    void OnDestroy()
    {
        if(Singleton == this)
        {
            Singleton = null;
        }
    }


    /// <summary>
    /// Creates a PoolManager prefab pool once per prefab and spawns one instance for a frame, with
    /// sound silenced, then despawns it.
    /// </summary>
    IEnumerator Warmup(string poolName, GameObject proto)
	{
        if (proto == null) yield break;
        if (!PoolManager.Pools.ContainsKey(poolName)) yield break;
        // Skips prefabs that already have a pool, and pools not registered with PoolManager.
        if (PoolManager.Pools[poolName].GetPrefabPool(proto) != null) yield break;

        PrefabPool protoPool = new PrefabPool(proto.transform);
        protoPool.preloadAmount = 10;
        PoolManager.Pools[poolName].CreatePrefabPool(protoPool);

        Transform instance = PoolManager.Pools[poolName].Spawn(proto);
        if (instance == null) yield break;

        // Hack: disable sound during this spawn cycle
        MasterAudio.MuteEverything(); 

        // Hack: Put object where Player isn't in the scene
        if (Camera.main != null)
        {
            instance.position = Camera.main.transform.position + 100f * Camera.main.transform.forward;
        }

        // Hack: disable audio events during spawn cycle as a hack to avoid sounds weirdness
        EventSounds[] soundEvents = instance.GetComponentsInChildren<EventSounds>();
        for (int i = 0; i < soundEvents.Length; ++i)
        {
            soundEvents[i].enabled = false;
        }

        // Hack: disable regular audio source during spawn cycle as a hack to avoid sounds weirdness
        AudioSource[] sounds = instance.GetComponentsInChildren<AudioSource>();
        for (int i = 0; i < sounds.Length; ++i)
        {
            sounds[i].enabled = false;
        }

        // remember the name, then despawn
        string name = instance.name;

		yield return new WaitForEndOfFrame();
    	// The instance may be destroyed or despawned elsewhere during the frame; in that case its
    	// audio components stay disabled.
    	if(instance != null && PoolManager.Pools[poolName].IsSpawned(instance))
    	{
        	PoolManager.Pools[poolName].Despawn(instance, true);

            // Hack: Restore audio events
            for (int i = 0; i < soundEvents.Length; ++i)
            {
                soundEvents[i].enabled = true;
            }

            // Hack: Restore audio source
            for (int i = 0; i < sounds.Length; ++i)
            {
                sounds[i].enabled = true;
            }

        }
    	else
    	{
        	Debug.Log("could not despawn " + name );
   		}
           
        MasterAudio.StopMixer();
        MasterAudio.UnmuteEverything();
    }




}
}
