// Stand-in for the DisplayMetricsAndroid plug-in (Android's display metrics): it reports the
// stand-in engine's Screen size and dpi.
using UnityEngine;

public static class DisplayMetricsAndroid
{
	public static int WidthPixels { get { return Screen.width; } }
	public static int HeightPixels { get { return Screen.height; } }
	public static float XDPI { get { return Screen.dpi; } }
	public static float YDPI { get { return Screen.dpi; } }
}
