// Stand-in for the Facebook SDK for Unity: FB, FBResult, Facebook.HttpMethod. There is no Facebook
// here: Init completes with nobody logged in, a login is cancelled, and API and Feed calls fail.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook
{
	public enum HttpMethod
	{
		GET
	}
}

public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isGameShown);
public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
	public string Error { get; private set; }
	public string Text { get; private set; }

	public FBResult(string text, string error)
	{
		Text = text;
		Error = error;
	}
}

public static class FB
{
	public static bool IsInitialized { get; private set; }
	/// <summary>
	/// Fixed false here; the real SDK reports true after a successful login.
	/// </summary>
	public static bool IsLoggedIn { get { return false; } }
	public static string AppId { get { return ""; } }
	public static string AccessToken { get { return ""; } }

	static FB()
	{
		EngineHost.Resetting += () => IsInitialized = false;
	}

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
	{
		Debug.Log("[Facebook] Init");
		IsInitialized = true;
		EngineHost.Post(() => { if (onInitComplete != null) onInitComplete(); });
	}

	/// <summary>
	/// Here no dialog opens and the callback gets a cancelled result; the real SDK shows a Facebook
	/// login first.
	/// </summary>
	public static void Login(string scope, FacebookDelegate callback)
	{
		Debug.Log("[Facebook] Login " + scope + ": cancelled");
		Answer(callback, "{\"is_cancelled\":true}", "cancelled");
	}

	public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData = null)
	{
		Debug.Log("[Facebook] API " + method + " " + query + ": not logged in");
		Answer(callback, "", "not logged in");
	}

	public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture,
		string mediaSource, string actionName, string actionLink, string reference, Dictionary<string, string[]> properties, FacebookDelegate callback)
	{
		Debug.Log("[Facebook] Feed " + link + " \"" + linkName + "\": not logged in");
		Answer(callback, "", "not logged in");
	}

	static void Answer(FacebookDelegate callback, string text, string error)
	{
		EngineHost.Post(() => { if (callback != null) callback(new FBResult(text, error)); });
	}
}
