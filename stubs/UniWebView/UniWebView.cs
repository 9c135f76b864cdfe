// Stand-in for the UniWebView plug-in: UniWebView, UniWebViewMessage, UniWebViewEdgeInsets,
// UniWebViewHelper. Web views are not supported here: a load completes as failed.
using System.Collections.Generic;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
	public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
	public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
	public delegate void EvalJavaScriptFinishedDelegate(UniWebView webView, string result);
	public delegate bool WebViewShouldCloseDelegate(UniWebView webView);

	public event LoadCompleteDelegate OnLoadComplete;
	public event ReceivedMessageDelegate OnReceivedMessage;
	public event EvalJavaScriptFinishedDelegate OnEvalJavaScriptFinished;
	public event WebViewShouldCloseDelegate OnWebViewShouldClose;

	public string url;
	public UniWebViewEdgeInsets insets;

	public void Load()
	{
		Debug.Log("[UniWebView] Load " + url + ": not supported");
		// Unlike UniWebView, which loads and shows the page, this stub loads nothing and reports
		// the load as failed through OnLoadComplete, and only while the component still exists.
		EngineHost.Post(() => { if (this && OnLoadComplete != null) OnLoadComplete(this, false, "web views are not supported"); });
	}

	public void Show()
	{
		Debug.Log("[UniWebView] Show");
	}

	public void Hide()
	{
		Debug.Log("[UniWebView] Hide");
	}

	public void EvaluatingJavaScript(string script)
	{
		Debug.Log("[UniWebView] EvaluatingJavaScript " + script + ": not supported");
	}
}

public class UniWebViewMessage
{
	public string path;
	public Dictionary<string, string> args = new Dictionary<string, string>();
}

public class UniWebViewEdgeInsets
{
	public int top, left, bottom, right;

	public UniWebViewEdgeInsets(int top, int left, int bottom, int right)
	{
		this.top = top;
		this.left = left;
		this.bottom = bottom;
		this.right = right;
	}
}

public static class UniWebViewHelper
{
	public static int screenHeight { get { return Screen.height; } }
	public static int screenWidth { get { return Screen.width; } }
}
