/*
 * Saves a DateTime to PlayerPrefs as its tick count in a string and reads it back.
 */
using System;
using UnityEngine;

public class UniRatePlayerPrefs
{
	
	public static void SetDate(string key, DateTime value)
	{
		PlayerPrefs.SetString(key, value.Ticks.ToString());
	}

	

	public static DateTime GetDate(string key)
	{
        string ticks = PlayerPrefs.GetString(key);
        long result = 0;
        if (long.TryParse(ticks, out result))
            return new DateTime(result);

        // A missing or unparsable value yields DateTime.MaxValue rather than a zero date.
        return DateTime.MaxValue;
	}
}
