/*
 * Moves and turns this object toward the node picked by the slider value, easing every frame and
 * adding the TiltTransform's current tilt to the node rotation.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ValroVio
{
[RequireComponent(typeof(TiltTransform))]
public class LevelSelectBackground : MonoBehaviour
{
    public UISlider slider;
    public List<Transform> nodes = new List<Transform>();
    public float animSpeed = 2.0f;
    
    TiltTransform tiltEffect;
    bool startAtFirstChange = true;
    float value;
    float targetValue;
    Vector3 targetPos;
    Quaternion targetRot;
    Vector3 lookOffset;

    void Start()
    {
        EventDelegate.Add( slider.onChange, OnSliderChange );
        tiltEffect = GetComponent<TiltTransform>();
    }
    
    void Update()
    {
        // Each frame moves a fraction animSpeed × deltaTime of the remaining gap. For example, 2 ×
        // 0.016 covers 3.2 % per frame.
        value += animSpeed * Time.deltaTime * (targetValue - value );
        UpdateView( value );
        
        transform.position = Vector3.Lerp( transform.position, targetPos, animSpeed * Time.deltaTime );
        transform.rotation = Quaternion.Slerp( transform.rotation, targetRot * tiltEffect.CurrentTilt, animSpeed * Time.deltaTime );
    }
    
    void OnSliderChange()
    {   
        targetValue = slider.value;
        // The first slider change snaps straight to its node instead of easing.
        if ( startAtFirstChange )
        {
            value = targetValue;
            UpdateView( value );
            
            transform.position = targetPos;
            transform.rotation = targetRot;
            startAtFirstChange = false;
        }
    }
    
    void UpdateView( float value )
    {
        if ( nodes.Count >= 2 )
        {
            // The value is scaled over the node indices and rounded. For example, 5 nodes at 0.6
            // give round(2.4) = 2; with fewer than two nodes the target does not change.
            int index = Mathf.Clamp( Mathf.RoundToInt((nodes.Count - 1) * value ), 0, nodes.Count - 1 );
            Transform trans = nodes[index];
            targetPos = trans.position;
            targetRot = trans.rotation;
        }
    }
}
} // namespace ValroVio
