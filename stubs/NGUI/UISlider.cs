// Stand-in for NGUI's UISlider: keeps a 0..1 value and raises onChange when it changes.
using System.Collections.Generic;
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public UIWidget backgroundWidget;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v != mValue)
			{
				mValue = v;
				EventDelegate.Execute(onChange);
			}
		}
	}

	public void ForceUpdate()
	{
	}
}
