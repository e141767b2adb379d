/*
 * Fills a UISlider by checkpoints passed and by the current level kind, and places marker objects
 * along the width of the bar's BoxCollider. The bar listens for lose and new-checkpoint events,
 * and counts the scene's Checkpoint objects once in Awake. An instance flagged isMaster registers
 * itself statically, and other bars can mirror its value and markers through CopyMaster.
 */
using UnityEngine;

namespace ValroVio
{
// A progressive bar that fills in depending on the checkpoints and level your are at
[RequireComponent(typeof(UISlider))]
public class LevelProgressBar : MonoBehaviour
{
    public GameObject checkpointMarker;
    public GameObject runnerEnd;
    public GameObject hyperspaceEnd;
    public float runnerLevelPercentage = 0.75f;
    public bool isMaster;
    
    /// <summary>
    /// The last master to run Awake wins; only a master clears it in OnDestroy.
    /// </summary>
    private static LevelProgressBar masterProgressBar;
    
    UISlider levelProgress; 
    Checkpoint lastCheckpoint = null;
    int checkpointsPassed = 0;
    BoxCollider boxCollider;
    int totalCheckpoints = 0;
 
    private float Value
    {
        get
        {
            return levelProgress.value;
        }
    }
    
    void Awake()
    {
        if ( isMaster )
        {
            masterProgressBar = this;
        }
        boxCollider = GetComponent<BoxCollider>();
        levelProgress = GetComponent<UISlider>();
        EventManager.OnLose += OnLose;
        EventManager.OnNewCheckpoint += OnNewCheckpoint;
        
        Checkpoint[] checkpoints = FindObjectsOfType<Checkpoint>();
        // Counted once; checkpoints created later are not included.
        totalCheckpoints = checkpoints.Length;
         
        UpdateProgress();
    }
  
    public void CopyMaster()
    {
        if ( masterProgressBar == null )
        {
            return;
        }
        levelProgress.value = masterProgressBar.Value;
        // Mirroring needs a checkpointMarker on both bars, and the end markers are copied only
        // when this bar has them.
        checkpointMarker.SetActive( masterProgressBar.checkpointMarker.activeSelf );
        checkpointMarker.transform.localPosition = masterProgressBar.checkpointMarker.transform.localPosition;
        checkpointMarker.transform.localScale = masterProgressBar.checkpointMarker.transform.localScale;
        if ( runnerEnd != null )
        {       
            runnerEnd.SetActive( masterProgressBar.runnerEnd.activeSelf );
            runnerEnd.transform.localPosition = masterProgressBar.runnerEnd.transform.localPosition;
        }
        if ( hyperspaceEnd != null )
        {
            hyperspaceEnd.SetActive( masterProgressBar.hyperspaceEnd.activeSelf );
            hyperspaceEnd.transform.localPosition = masterProgressBar.hyperspaceEnd.transform.localPosition;
        }
    }

    void OnDestroy()
    {
        EventManager.OnLose -= OnLose;
        EventManager.OnNewCheckpoint -= OnNewCheckpoint;
        if ( isMaster )
        {
            masterProgressBar = null;
        }
    }

    void OnLose()
    {
        lastCheckpoint = null;
        // The count resets without calling UpdateProgress, so the bar keeps its value until the
        // next checkpoint.
        checkpointsPassed = 0;      
    }
    
    void OnNewCheckpoint( Checkpoint checkpoint )
    {
        // A repeated non-null checkpoint is ignored, but a null one always counts.
        if ( checkpoint == null || checkpoint != lastCheckpoint )
        {
            lastCheckpoint = checkpoint;
            ++checkpointsPassed;
            
            UpdateProgress();
      
            AnimateCurrentCheckpoint();
        }
    }
    
    public void AnimateCurrentCheckpoint()
    {
        // The marker starts at zero scale, turned by -180 degrees. After a 0.5 s delay, it grows
        // to half scale and turns back to 0 with a bounce over 0.5 s.
        checkpointMarker.transform.localScale = Vector3.zero;
        TweenScale scaleTween = TweenScale.Begin( checkpointMarker, 0.5f, Vector3.one * 0.5f );
        scaleTween.delay = 0.5f;
        scaleTween.method = UITweener.Method.BounceIn;
        
        checkpointMarker.transform.rotation = Quaternion.Euler( 0, 0, -180 );
        TweenRotation rotationTween = TweenRotation.Begin( checkpointMarker, 0.5f, Quaternion.Euler( 0, 0, 0) );
        rotationTween.delay = 0.5f;
        rotationTween.method = UITweener.Method.BounceIn;
    }

    void UpdateProgress()
    {
        if ( GameManager.Singleton != null && LevelManager.Singleton != null )
        {
            if ( LevelManager.Singleton.IsRunnerStart )
            {
                // position markers
                SetMarkerPosition( runnerEnd, runnerLevelPercentage );
                SetMarkerPosition( hyperspaceEnd, 1.0f );
                    
                // The total plus one is the divisor, so passing every checkpoint still stays below
                // runnerLevelPercentage. For example, with 3 checkpoints and 2 passed: 2/4 = 0.5,
                // and 0.75 × 0.5 = 0.375.
                float checkpointPercentage = 1.0f * checkpointsPassed / (totalCheckpoints + 1) ;
                levelProgress.value = runnerLevelPercentage * checkpointPercentage;
                // make label move 
                levelProgress.ForceUpdate();
            } 
            else if ( LevelManager.Singleton.IsBossFight )
            {
                if ( runnerEnd != null )
                {
                    runnerEnd.SetActive( false );
                }
                
                SetMarkerPosition( hyperspaceEnd, 1.0f );
                // Boss fights use five fixed steps, so for example 2 passed gives 0.4.
                levelProgress.value = checkpointsPassed / 5.0f;
            }
            else if ( LevelManager.Singleton.IsHyperspace )
            {
                if ( runnerEnd != null )
                {
                    runnerEnd.SetActive( false );
                }
                
                SetMarkerPosition( hyperspaceEnd, 1.0f );
                // In hyperspace the bar sits at the runner end whatever the checkpoint count.
                levelProgress.value = runnerLevelPercentage;
            }
            // When no level kind matches, the value is left as it is and only the marker is
            // placed.
            SetMarkerPosition( checkpointMarker, levelProgress.value );
        }
    }
    
    void SetMarkerPosition( GameObject obj, float progress )
    {
        if ( obj == null )
        {
            return;
        }
        if ( boxCollider == null )
        {
            return;
        }
        obj.SetActive( true );
        // Progress 0 to 1 maps to minus half to plus half the collider width on local x. For
        // example, a width of 400 at progress 0.75 gives x = 100.
        obj.transform.localPosition = (progress - 0.5f) * boxCollider.size.x * Vector3.right;
    }
}
} // namespace ValroVio
