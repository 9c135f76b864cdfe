// Stand-in for the Everyplay video recording plug-in. Recording is not supported here.
using System;
using UnityEngine;

public static class Everyplay
{
	public static event Action<int> UploadDidStart;
	public static event Action<int, float> UploadDidProgress;
	public static event Action<int> UploadDidComplete;
	public static event Action RecordingStarted;
	public static event Action RecordingStopped;

	/// <summary>
	/// Always false here; the real plug-in answers true on devices that can record.
	/// </summary>
	public static bool IsRecordingSupported()
	{
		return false;
	}

	public static void StartRecording()
	{
		Debug.Log("[Everyplay] StartRecording: not supported");
	}

	public static void StopRecording()
	{
		Debug.Log("[Everyplay] StopRecording: not supported");
	}

	public static void SetMetadata(string key, object value)
	{
		Debug.Log("[Everyplay] SetMetadata " + key + " = " + value);
	}

	public static void ShowSharingModal()
	{
		Debug.Log("[Everyplay] ShowSharingModal: not supported");
	}
}
