/*
 * Jiggles the listed items one after another every delay seconds, wrapping around the list and
 * skipping items that are inactive or disabled without stopping the cycle.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ValroVio
{
public class JiggleChain : MonoBehaviour
{
    public List<JiggleItem> jiggles = new List<JiggleItem>();
    public float delay = 0.5f;
    
    int jiggleIndex = -1;
    
    public void Start()
    {
        Invoke( "NextJiggle", delay );
    }
    
    public void NextJiggle()
    {
        // The index starts at -1, so the first call uses item 0.
        jiggleIndex = (jiggleIndex + 1) % jiggles.Count;
        
        JiggleItem jiggle = jiggles[jiggleIndex];
    
        if ( jiggle.gameObject.activeInHierarchy && jiggle.enabled )
        {
            jiggle.Jiggle();
        }
        Invoke( "NextJiggle", delay );
    }
}
} // namespace ValroVio
