/*
 * Creates the LoadingIndicator singleton from the prefab on the first Awake and keeps it across
 * scene loads. Later spawners do nothing.
 */
using UnityEngine;

namespace ValroVio
{
public class LoadingIndicatorSpawner : MonoBehaviour {

    public LoadingIndicator prefab;

    void Awake()
    {
        if(LoadingIndicator.Singleton == null)
        {
            LoadingIndicator.Singleton = Instantiate(prefab) as LoadingIndicator;
            DontDestroyOnLoad(LoadingIndicator.Singleton.gameObject);
        }
    }
}
}
