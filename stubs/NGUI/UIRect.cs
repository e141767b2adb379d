// Stand-in for NGUI's UIRect, the base of widgets and panels: an alpha and the nearest such parent.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }

	public UIRect parent
	{
		get
		{
			Transform p = transform.parent;
			return p != null ? p.GetComponentInParent<UIRect>() : null;
		}
	}

	public Transform cachedTransform
	{
		get { return transform; }
	}
}
