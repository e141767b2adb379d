// Stand-in for the iOS Native plug-in's IOSSocialManager: sharing logs what it is given.
using UnityEngine;

public class IOSSocialManager
{
	static IOSSocialManager sInstance;

	public static IOSSocialManager instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = new IOSSocialManager();
			}
			return sInstance;
		}
	}

	public void ShareMedia(string text, Texture2D texture)
	{
		Debug.Log("IOSSocialManager: ShareMedia \"" + text + "\" with a " + texture.width + "x" + texture.height + " image");
	}
}
