/*
 * Shows the indicator object and enables this object's camera while a scene loads, and hides both
 * at start and when loading completes.
 */
using UnityEngine;

namespace ValroVio
{
public class LoadingIndicator : MonoBehaviour
{
    private static LoadingIndicator singleton = null;
    public static LoadingIndicator Singleton
    {
        get { return singleton; } 
        set { singleton = value; }
    }
    
    public GameObject indicator;

    void Start()
    {
        EventManager.OnSceneLoad += OnSceneLoad;
        EventManager.OnSceneLoadCompleted += OnSceneLoadCompleted;
        Show( false );
    }
    
    void OnDestroy()
    {
        EventManager.OnSceneLoad -= OnSceneLoad;
        EventManager.OnSceneLoadCompleted -= OnSceneLoadCompleted;
    }
    
    void OnSceneLoad()
    {
        Show( true );
    }
    
    void OnSceneLoadCompleted()
    {
        Show( false );
    }
    
    /// <summary>
    /// A Unity level-load message also hides the indicator, even if no completion event arrives.
    /// </summary>
    void OnLevelWasLoaded( int level )
    {
        Show( false );
    }
    
    void Show( bool show )
    {
        // The camera on this same object is toggled along with the indicator.
        if ( gameObject.camera != null )
        {
            gameObject.camera.enabled = show;
        }
        if ( indicator != null )
        {
            indicator.SetActive( show );
        }
    }
}
} // namespace ValroVio
