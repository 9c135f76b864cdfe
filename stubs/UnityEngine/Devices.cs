// Stand-in for the Unity engine: input, screen and device facts. There is no device: a run (or a
// test) sets the values it wants the scripts to see.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { None, Escape, Space, Return, Backspace, Mouse0, Mouse1, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, UpArrow, DownArrow, LeftArrow, RightArrow }
	public enum DeviceType { Unknown, Handheld, Console, Desktop }
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		public static Vector3 mousePosition { get; set; }
		public static bool multiTouchEnabled { get; set; } = true;
		public static List<Touch> Touches { get; } = new List<Touch>();
		public static Touch[] touches { get { return Touches.ToArray(); } }
		public static int touchCount { get { return Touches.Count; } }
		public static Touch GetTouch(int i) { return Touches[i]; }
		public static HashSet<int> MouseButtons { get; } = new HashSet<int>();
		public static HashSet<KeyCode> KeysDown { get; } = new HashSet<KeyCode>();
		public static Dictionary<string, float> Axes { get; } = new Dictionary<string, float>();
		public static bool GetMouseButton(int b) { return MouseButtons.Contains(b); }
		/// <summary>
		/// This stub reports true on every frame the button stays in MouseButtons, unlike Unity,
		/// which gives true only on the frame of the press.
		/// </summary>
		public static bool GetMouseButtonDown(int b) { return MouseButtons.Contains(b); }
		/// <summary>
		/// This stub always gives false, unlike Unity, which gives true on the frame the button is
		/// released.
		/// </summary>
		public static bool GetMouseButtonUp(int b) { return false; }
		/// <summary>
		/// Like GetKey, this stub gives true on every frame the key is held, unlike Unity, which
		/// reports only the frame of the press.
		/// </summary>
		public static bool GetKeyDown(KeyCode k) { return KeysDown.Contains(k); }
		public static bool GetKey(KeyCode k) { return KeysDown.Contains(k); }
		public static bool GetKeyUp(KeyCode k) { return false; }
		public static float GetAxis(string name) { float v; return Axes.TryGetValue(name, out v) ? v : 0; }
		public static Vector3 acceleration { get; set; }
		/// <summary>
		/// This stub counts only held keys, on every frame and never mouse buttons, unlike Unity,
		/// which reports the first frame of any key or mouse press.
		/// </summary>
		public static bool anyKeyDown { get { return KeysDown.Count > 0; } }
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi { get; set; } = 160;
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
		public static int sleepTimeout { get; set; }
		public static bool fullScreen { get; set; }
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}

	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class SystemInfo
	{
		public static int graphicsMemorySize { get; set; } = 1024;
		public static int systemMemorySize { get; set; } = 4096;
		public static string operatingSystem { get; set; } = System.Environment.OSVersion.VersionString;
		public static string processorType { get; set; } = "x86_64";
		public static int processorCount { get; set; } = System.Environment.ProcessorCount;
		public static string graphicsDeviceName { get; set; } = "None";
		public static string deviceUniqueIdentifier { get; set; } = "device-0001";
		public static string deviceModel { get; set; } = "Stand-in";
		public static string deviceName { get; set; } = "Stand-in";
		public static DeviceType deviceType { get; set; } = DeviceType.Handheld;
	}

	public static class Handheld
	{
		public static void Vibrate() { }
		public static void StartActivityIndicator() { }
		public static void StopActivityIndicator() { }
	}
}
