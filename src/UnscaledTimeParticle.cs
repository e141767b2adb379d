/*
 * While timeScale is below 0.01, advances the particles by unscaled frame time.
 */
using UnityEngine;
 
public class UnscaledTimeParticle : MonoBehaviour {
 
    void Update() {
        if( Time.timeScale < 0.01f ) {
            particleSystem.Simulate( Time.unscaledDeltaTime, true, false );
        }
    }
}
