// Stand-in for the UniRate plug-in: the player's request for the rating prompt logs it; the game's delegate is kept for prompts UniRate decides on by itself (none here); nothing is shown.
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
		Debug.Log("UniRate: rating prompt");
	}
}
