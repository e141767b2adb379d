// Stand-in for Unity Analytics (UnityEngine.Cloud.Analytics): logs what it is given.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Cloud.Analytics
{
	public static class UnityAnalytics
	{
		public static void StartSDK(string projectId)
		{
			Debug.Log("UnityAnalytics: StartSDK " + projectId);
		}

		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			StringBuilder text = new StringBuilder("UnityAnalytics: CustomEvent " + customEventName);
			if (eventData != null)
			{
				foreach (KeyValuePair<string, object> pair in eventData)
				{
					text.Append(' ').Append(pair.Key).Append('=').Append(pair.Value);
				}
			}
			Debug.Log(text.ToString());
		}

		/// <summary>
		/// Only logs; the receipt and signature are dropped, whereas the real SDK sends them with
		/// the transaction.
		/// </summary>
		public static void Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
		{
			Debug.Log("UnityAnalytics: Transaction " + productId + " " + amount + " " + currency);
		}
	}
}
