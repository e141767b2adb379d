/*
 * Logs failMessage as a Unity warning whenever the condition is false.
 */
using UnityEngine;

namespace ValroVio
{
	public class DebugUtils : MonoBehaviour
	{
		public static void Test(bool condition, string failMessage)
		{
			if (!condition)
			{
				Debug.LogWarning(failMessage);
			}
		}
	}
}
