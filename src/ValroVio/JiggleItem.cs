/*
 * After startDelay, fires the Animator's Pressed and Release triggers and can play a synced tween
 * forward and then back. With loop set, it repeats every startDelay plus loopDelay seconds.
 */
using UnityEngine;
using System.Collections;

namespace ValroVio
{
public class JiggleItem : MonoBehaviour
{
    public bool autoStart = false;
    public bool loop = false;
    public float startDelay = 0.5f;
    public float loopDelay = 0.5f;
    public UITweener tweenSync;
    
    Animator itemAnimator;
    
    private void OnEnable()
    {
        // The Animator is fetched before the autoStart Jiggle so that Bounce can use it.
        itemAnimator = gameObject.GetComponent<Animator>();
        
        if ( autoStart )
        {
            Jiggle();
        }
    }
    
    public void Jiggle()
    {
        // Pending Bounce and BeginTween runs are stopped, so a new Jiggle restarts the delay
        // instead of overlapping the old one.
        StopAllCoroutines();
        if ( gameObject.activeInHierarchy )
        {
            StartCoroutine( "Bounce" );
        }
    }
    
    IEnumerator Bounce()
    {
        yield return new WaitForSeconds( startDelay );
        itemAnimator.SetTrigger( "Pressed" );
        itemAnimator.SetTrigger( "Release" );
        StartCoroutine( "BeginTween" );

        if ( loop )
        {
            yield return new WaitForSeconds( loopDelay );
            // Calling Jiggle here also stops a BeginTween that is still waiting, which skips its
            // PlayReverse.
            Jiggle();
        }
    }

    IEnumerator BeginTween()
    {
        if ( tweenSync != null )
        {
            tweenSync.gameObject.SetActive( true );
            tweenSync.ResetToBeginning();
            tweenSync.PlayForward();
            yield return new WaitForSeconds( tweenSync.duration );
            tweenSync.PlayReverse();
        }
    }
}
} // namespace ValroVio
