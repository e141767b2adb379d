// Stand-in for NGUI's UIFollowTarget: each frame puts the object where its target shows through the game camera, as seen by the UI camera.
using UnityEngine;

public class UIFollowTarget : MonoBehaviour
{
	public Transform target;
	public Camera gameCamera;
	public Camera uiCamera;

	void Update()
	{
		if (target == null || gameCamera == null || uiCamera == null)
		{
			return;
		}
		Vector3 pos = gameCamera.WorldToViewportPoint(target.position);
		transform.position = uiCamera.ViewportToWorldPoint(new Vector3(pos.x, pos.y, 0f));
	}
}
