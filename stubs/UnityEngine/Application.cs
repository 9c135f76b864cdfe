// Stand-in for the Unity engine: Application, Time, PlayerPrefs, Resources and Debug.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian }

	public static class Application
	{
		/// <summary>The environment variable that names the data folder.</summary>
		public const string DataFolderVariable = "GAME_DATA_DIR";

		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel { get; internal set; } = -1;
		/// <summary>
		/// Always false in this stub, whereas Unity reports true while a level loads.
		/// </summary>
		public static bool isLoadingLevel { get { return false; } }
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static bool isEditor { get; set; }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate { get; set; } = 30;
		public static bool runInBackground { get; set; }
		public static string version { get; set; } = "1.0";
		public static string bundleIdentifier { get; set; } = "com.example.game";
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		public static string temporaryCachePath { get { return Path.Combine(persistentDataPath, "cache"); } }
		public static string persistentDataPath
		{
			get
			{
				// Unlike Unity's fixed per-platform folder, the environment variable chooses the
				// folder, and the folder is created on every read.
				string dir = Environment.GetEnvironmentVariable(DataFolderVariable);
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
		/// <summary>Every address the game asked the system to open.</summary>
		public static readonly List<string> OpenedUrls = new List<string>();

		public static void LoadLevel(string name) { EngineHost.RequestLevel(name); }
		public static AsyncOperation LoadLevelAsync(string name) { return EngineHost.RequestLevel(name); }
		public static void Quit() { Debug.Log("[Engine] Application.Quit"); EngineHost.Quit(); }
		public static void OpenURL(string url) { Debug.Log("[Engine] OpenURL " + url); OpenedUrls.Add(url); }
		/// <summary>
		/// Only logs; unlike Unity, no image file is written.
		/// </summary>
		public static void CaptureScreenshot(string file) { Debug.Log("[Engine] CaptureScreenshot " + file); }
		/// <summary>
		/// Does nothing here, where Unity would call a function in the hosting web page.
		/// </summary>
		public static void ExternalCall(string f, params object[] args) { }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		/// <summary>
		/// Equals time here and, unlike Unity, does not restart at zero when a level loads.
		/// </summary>
		public static float timeSinceLevelLoad { get { return time; } }
		public static float fixedDeltaTime { get; set; } = EngineHost.Step;
		/// <summary>
		/// Not smoothed as Unity's is; it is the last frame's deltaTime.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float timeScale { get; set; } = 1;
		public static int frameCount { get; internal set; }
		internal static void Reset() { time = deltaTime = unscaledDeltaTime = unscaledTime = realtimeSinceStartup = 0; timeScale = 1; frameCount = 0; }
	}

	/// <summary>Kept in a file under Application.persistentDataPath, written on Save.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (values == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = File.Exists(loadedFrom)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(loadedFrom))
						: new Dictionary<string, JsonElement>();
				}
				return values;
			}
		}
		internal static void Reload() { values = null; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }
		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
		public static void SetInt(string key, int v) { Values[key] = JsonSerializer.SerializeToElement(v); }
		public static void SetFloat(string key, float v) { Values[key] = JsonSerializer.SerializeToElement(v); }
		public static void SetString(string key, string v) { Values[key] = JsonSerializer.SerializeToElement(v); }
		public static int GetInt(string key, int def = 0)
		{
			JsonElement e; int i;
			return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out i) ? i : def;
		}
		public static float GetFloat(string key, float def = 0)
		{
			JsonElement e;
			return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : def;
		}
		public static string GetString(string key, string def = "")
		{
			JsonElement e;
			return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : def;
		}
	}

	public static class Resources
	{
		/// <summary>Prefabs and other assets that the host (or a test) registers by path.</summary>
		internal static readonly Dictionary<string, Object> Registry = new Dictionary<string, Object>();
		static readonly string[] textEndings = { ".txt", ".json", ".bytes", ".csv", ".xml", "" };

		public static Object Load(string path)
		{
			Object o;
			if (Registry.TryGetValue(path, out o)) return o;
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
			foreach (string ending in textEndings)
			{
				string file = Path.Combine(dir, path + ending);
				if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
			}
			return null;
		}
		public static Object Load(string path, Type type) { Object o = Load(path); return type.IsInstanceOfType(o) ? o : null; }
		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
		/// <summary>
		/// Unlike Load and unlike Unity, only registered assets are searched, by plain prefix of
		/// their path, so files under the Resources folder are never returned.
		/// </summary>
		public static Object[] LoadAll(string path) { return Registry.Where(p => p.Key.StartsWith(path)).Select(p => p.Value).ToArray(); }
		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path).OfType<T>().ToArray(); }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
		public static void UnloadAsset(Object o) { }
	}

	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset() : this(new byte[0]) { }
		public TextAsset(byte[] data) { this.data = data; }
		public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text); }
		public string text { get { return System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
		public byte[] bytes { get { return data; } }
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		public static bool isDebugBuild { get; set; } = true;
		public static void Log(object m) { Console.WriteLine(m); }
		public static void Log(object m, Object context) { Log(m); }
		public static void LogWarning(object m) { Console.WriteLine("WARNING: " + m); }
		public static void LogWarning(object m, Object context) { LogWarning(m); }
		public static void LogError(object m) { Console.WriteLine("ERROR: " + m); }
		public static void LogError(object m, Object context) { LogError(m); }
		public static void LogException(Exception e) { Console.WriteLine("EXCEPTION: " + e); }
		public static void LogFormat(string f, params object[] a) { Log(string.Format(f, a)); }
		public static void LogErrorFormat(string f, params object[] a) { LogError(string.Format(f, a)); }
		public static void LogWarningFormat(string f, params object[] a) { LogWarning(string.Format(f, a)); }
		public static void DrawLine(Vector3 a, Vector3 b, Color c = default(Color), float d = 0) { }
		public static void DrawRay(Vector3 a, Vector3 b, Color c = default(Color), float d = 0) { }
		public static void Break() { }
	}
}
