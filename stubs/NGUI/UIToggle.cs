// Stand-in for NGUI's UIToggle: a click flips its value; onChange is raised when the value changes.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	public bool startsActive;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mValue;

	public bool value
	{
		get { return mValue; }
		set
		{
			if (value != mValue)
			{
				mValue = value;
				EventDelegate.Execute(onChange);
			}
		}
	}

	void OnClick()
	{
		Collider col = GetComponent<Collider>();
		if (enabled && (col == null || col.enabled))
		{
			value = !value;
		}
	}
}
