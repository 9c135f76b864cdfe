// Stand-in for the Flurry analytics plug-in: FlurryAnalytics. Nothing is sent; each event is logged.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FlurryAnalytics
{
	static FlurryAnalytics instance;

	public static FlurryAnalytics Instance()
	{
		if (instance == null)
			instance = new FlurryAnalytics();
		return instance;
	}

	/// <summary>
	/// Only writes to the Unity log; the real plug-in sends the event to Flurry.
	/// </summary>
	public void LogEvent(string eventName, Dictionary<string, string> parameters = null, bool timed = false)
	{
		string text = parameters == null ? "" : " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
		Debug.Log("[Flurry] " + (timed ? "timed " : "") + eventName + text);
	}

	public void LogTimedEvent(string eventName)
	{
		Debug.Log("[Flurry] begin " + eventName);
	}

	public void EndTimedEvent(string eventName)
	{
		Debug.Log("[Flurry] end " + eventName);
	}

	public void SetUserId(string userId)
	{
		Debug.Log("[Flurry] user " + userId);
	}
}
