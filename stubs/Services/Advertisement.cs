// Stand-in for Unity Ads (UnityEngine.Advertisements): initializes and logs; no ad is ever ready, so a show fails at once.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static bool isSupported
		{
			get { return true; }
		}

		public static void Initialize(string appId, bool testMode)
		{
			Debug.Log("Advertisement: Initialize '" + appId + "' test mode " + testMode);
		}

		public static bool IsReady()
		{
			return false;
		}

		public static void Show(string zoneId, ShowOptions options)
		{
			Debug.Log("Advertisement: Show " + (zoneId ?? "(default zone)") + " (no ad ready)");
			if (options != null && options.resultCallback != null)
			{
				options.resultCallback(ShowResult.Failed);
			}
		}
	}
}
