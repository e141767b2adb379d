// Stand-in for the Chartboost SDK: no ad is ever cached or ready; the calls log what they are given.
using System;
using UnityEngine;

namespace ChartboostSDK
{
	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation("Default");

		readonly string mName;

		CBLocation(string name)
		{
			mName = name;
		}

		public override string ToString()
		{
			return mName;
		}
	}

	public static class Chartboost
	{
		/// <summary>
		/// None of these events is ever raised here, since no ad is cached or shown, whereas the
		/// SDK raises them as ads are displayed, dismissed or completed.
		/// </summary>
		public static event Action<CBLocation, int> didCompleteRewardedVideo;
		public static event Action<CBLocation> didDismissRewardedVideo;
		public static event Action<CBLocation> didDismissInterstitial;
		public static event Action<CBLocation> didDisplayInterstitial;

		public static void cacheInterstitial(CBLocation location)
		{
			Debug.Log("Chartboost: cacheInterstitial " + location);
		}

		public static void cacheRewardedVideo(CBLocation location)
		{
			Debug.Log("Chartboost: cacheRewardedVideo " + location);
		}

		public static bool hasInterstitial(CBLocation location)
		{
			return false;
		}

		public static bool hasRewardedVideo(CBLocation location)
		{
			return false;
		}

		public static void showInterstitial(CBLocation location)
		{
			Debug.Log("Chartboost: showInterstitial " + location + " (no ad)");
		}

		public static void showRewardedVideo(CBLocation location)
		{
			Debug.Log("Chartboost: showRewardedVideo " + location + " (no ad)");
		}

		public static bool isImpressionVisible()
		{
			return false;
		}
	}
}
