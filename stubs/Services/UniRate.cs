// Stand-in for the UniRate plug-in: the rating prompt asks the game's delegate and logs; nothing is shown.
using System;
using UnityEngine;

public class UniRate
{
	static UniRate sInstance;

	public event Func<bool> ShouldUniRatePromptForRating;

	public static UniRate Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = new UniRate();
			}
			return sInstance;
		}
	}

	public void PromptIfNetworkAvailable()
	{
		Func<bool> should = ShouldUniRatePromptForRating;
		if (should != null && !should())
		{
			Debug.Log("UniRate: rating prompt declined by the game");
			return;
		}
		Debug.Log("UniRate: rating prompt");
	}
}
