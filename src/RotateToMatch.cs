/*
 * Every frame, and once at Start, sets this object's rotation to a pure Z-axis turn equal to the
 * target's Z Euler angle minus 90 degrees.
 */
using UnityEngine;

public class RotateToMatch : MonoBehaviour {

    public Transform target;

	void Start () {
        transform.rotation = Quaternion.AngleAxis(target.rotation.eulerAngles.z - 90, Vector3.forward);
	}
	
	void Update () {
        transform.rotation = Quaternion.AngleAxis(target.rotation.eulerAngles.z - 90, Vector3.forward);
	}
}
