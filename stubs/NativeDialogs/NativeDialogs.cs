// Stand-in for the NativeDialogs plug-in (the system's message box). The answer is the button that
// the run or a test has put in ChosenButton; with none chosen, the last button (the cancel one).
using System;
using UnityEngine;

public class NativeDialogs
{
	static NativeDialogs instance;

	/// <summary>The label of the button the next message boxes answer with; null for the last one.</summary>
	public static string ChosenButton;

	static NativeDialogs()
	{
		EngineHost.Resetting += () => ChosenButton = null;
	}

	public static NativeDialogs Instance
	{
		get
		{
			if (instance == null)
				instance = new NativeDialogs();
			return instance;
		}
	}

	public void ShowMessageBox(string title, string message, string[] buttons, bool flag, Action<string> callback)
	{
		string button = ChosenButton ?? (buttons.Length > 0 ? buttons[buttons.Length - 1] : "");
		Debug.Log("[NativeDialogs] " + title + ": " + message + " [" + string.Join("|", buttons) + "] -> " + button);
		EngineHost.Post(() => { if (callback != null) callback(button); });
	}
}
