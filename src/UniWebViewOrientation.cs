using UnityEngine;

/// <summary>
/// Describe the display orientation of the screen. 
/// If this is the first time a UniWebView is displayed, it will appear on the specific screen orientation.
/// </summary>
public enum UniWebViewOrientation
{
	/// <summary>
	/// Portrait is zero and so the default orientation.
	/// </summary>
	Portrait,   // Display in a portrait orientation, normal or upsidedown.
	LandScape   // Display in a landscape orientation, left or right.
}
