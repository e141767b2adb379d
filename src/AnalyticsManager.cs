/*
 * Sends screen views, categorized events, exceptions and purchases to Unity Analytics through its
 * custom-event and transaction calls; callers reach it via the static Singleton, which stays null
 * until something assigns it, as the analytics spawner does.
 */
using UnityEngine;

public class AnalyticsManager : MonoBehaviour
{
	//the singleton instance
	private static AnalyticsManager am = null; 

	//the public singleton accessor property
	public static AnalyticsManager Singleton
	{
		get
		{
			return AnalyticsManager.am;
		}
		set
		{
			AnalyticsManager.am = value;
		}
	}
	
	public void LogScreen(string title)
	{
		// Every screen shares the event name "screen" and the action "view", so only the name
		// entry tells screens apart.
		UnityEngine.Cloud.Analytics.UnityAnalytics.CustomEvent("screen", new System.Collections.Generic.Dictionary<string, object>()
	    {
	        { "action", "view" },
	        { "name", title }
	    });
	}

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value = 0)
	{
		// The category becomes the event name; value defaults to 0, so a "value" entry is always
		// sent.
		UnityEngine.Cloud.Analytics.UnityAnalytics.CustomEvent(eventCategory, new System.Collections.Generic.Dictionary<string, object>()
	    {
	        { "action", eventAction },
	        { "name", eventLabel },
	        { "value", value }
	    });
	}

	public void LogException(string exceptionDescription, bool isFatal)
	{
		UnityEngine.Cloud.Analytics.UnityAnalytics.CustomEvent("exception", new System.Collections.Generic.Dictionary<string, object>()
		{
	        { "description", exceptionDescription },
	        { "fatal", isFatal },
		});
	}

	public void LogTransaction(string productId, decimal amount, string currency, string receiptPurchaseData = null, string signature = null)
	{
		UnityEngine.Cloud.Analytics.UnityAnalytics.Transaction(productId, amount, currency, receiptPurchaseData, signature);
	}
}
