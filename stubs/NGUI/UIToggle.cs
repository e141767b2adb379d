// Stand-in for NGUI's UIToggle: starts at startsActive (a value set before its start becomes its start value); a click flips its value; onChange is raised when the value changes.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	public bool startsActive;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mValue;
	bool mStarted;

	public bool value
	{
		get { return mStarted ? mValue : startsActive; }
		set
		{
			if (!mStarted)
			{
				startsActive = value;
			}
			else if (value != mValue)
			{
				mValue = value;
				EventDelegate.Execute(onChange);
			}
		}
	}

	void Start()
	{
		mValue = startsActive;
		mStarted = true;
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
