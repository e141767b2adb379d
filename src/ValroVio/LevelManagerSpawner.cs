/*
 * Creates the LevelManager singleton from a prefab the first time any spawner wakes, and keeps it
 * across scene loads.
 */
using UnityEngine;

namespace ValroVio
{
public class LevelManagerSpawner : MonoBehaviour {

    public LevelManager lmPrefab;

    void Awake()
    {
        if(LevelManager.Singleton == null)
        {
            LevelManager.Singleton = Instantiate(lmPrefab) as LevelManager;
            DontDestroyOnLoad(LevelManager.Singleton.gameObject);
        }
    }

}
}
