/*
 * Turns this object to face the player, or the hyperspace ship when no player exists, each frame
 * after movement updates.
 */
using UnityEngine;

namespace ValroVio
{
public class LookAtPlayer : MonoBehaviour {

    private Transform target;
    private Transform cachedTransform;

	// Use this for initialization
	void Start () {
        cachedTransform = transform;
        // The target is chosen only once, so if neither singleton exists at Start the object never
        // turns.
        if(Player.Singleton != null)
        {
            target = Player.Singleton.cachedTransform;
        }
	    else if(HyperspaceShip.Singleton != null)
        {
            target = HyperspaceShip.Singleton.cachedTransform;
        }
	}
	
	// Update is called once per frame
	void LateUpdate () {
        if(target == null) return;
        Vector3 towards = target.position - cachedTransform.position;
        cachedTransform.rotation = Quaternion.LookRotation(towards);
	}
}
}
