// Stand-in for the Everyplay SDK: keeps the recording state and metadata; replay only logs; sharing a recording logs it and reports its upload complete.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Everyplay
{
	public static event Action<int> UploadDidComplete;

	static bool sRecording;
	static bool sPaused;
	static bool sHasRecording;
	static int sTargetFPS;
	static readonly Dictionary<string, object> sMetadata = new Dictionary<string, object>();

	public static bool IsSupported()
	{
		return true;
	}

	public static bool IsRecording()
	{
		return sRecording;
	}

	public static bool IsPaused()
	{
		return sRecording && sPaused;
	}

	public static void SetTargetFPS(int fps)
	{
		sTargetFPS = fps;
	}

	public static void StartRecording()
	{
		sRecording = true;
		sPaused = false;
		sMetadata.Clear();
		Debug.Log("Everyplay: recording started at " + sTargetFPS + " fps");
	}

	public static void PauseRecording()
	{
		if (sRecording)
		{
			sPaused = true;
		}
	}

	public static void ResumeRecording()
	{
		sPaused = false;
	}

	public static void StopRecording()
	{
		if (sRecording)
		{
			sHasRecording = true;
		}
		sRecording = false;
		sPaused = false;
		Debug.Log("Everyplay: recording stopped");
	}

	public static void SetMetadata(string key, object value)
	{
		sMetadata[key] = value;
		Debug.Log("Everyplay: metadata " + key + " = " + value);
	}

	public static void PlayLastRecording()
	{
		Debug.Log(sHasRecording ? "Everyplay: playing last recording" : "Everyplay: no recording to play");
	}

	public static void ShowSharingModal()
	{
		Debug.Log(sHasRecording ? "Everyplay: sharing last recording" : "Everyplay: nothing to share");
		if (sHasRecording && UploadDidComplete != null)
		{
			// UploadDidComplete is raised at once with id 1 and no sharing view is shown, whereas
			// the SDK raises it only after the player shares and the upload ends, with that
			// video's id.
			UploadDidComplete(1);
		}
	}

	public static void Show()
	{
		Debug.Log("Everyplay: show");
	}
}
