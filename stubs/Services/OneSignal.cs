// Stand-in for the OneSignal SDK: only the nested types the game's OneSignalPlatform interface names.
using System.Collections.Generic;

public static class OneSignal
{
	public enum LOG_LEVEL
	{
		NONE,
		ERROR,
		WARN,
		INFO,
		DEBUG
	}

	public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);
}
