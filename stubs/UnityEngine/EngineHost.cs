// Stand-in for the Unity engine: the part of the engine that runs the game. It keeps the live
// objects, runs the frame loop on simulated time (a fixed step a frame, so every run repeats),
// loads scenes from a registry that the host fills, and fills serialized fields the way scene
// data does. The host example and the tests drive it; the game's scripts never call it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		public const float Step = 0.05f;

		static readonly List<GameObject> live = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Timer> timers = new List<Timer>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static List<GameObject> deferred;
		static GameObject prefabStore;
		static string pendingLevel;
		static AsyncOperation pendingOperation;

		class Timer { public MonoBehaviour Owner; public string Method; public Action Action; public float Due, Repeat; }

		/// <summary>Set by Application.Quit; the host's loop stops on it.</summary>
		public static bool QuitRequested { get; internal set; }
		/// <summary>Every exception a script threw in a callback (the engine logs them and goes on).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();
		/// <summary>Called with each scene name as it loads.</summary>
		public static event Action<string> SceneLoaded;
		/// <summary>Raised by Reset, so stand-ins that keep state drop it.</summary>
		public static event Action Resetting;

		internal static void Register(GameObject go) { live.Add(go); }
		internal static void Unregister(GameObject go) { live.Remove(go); }
		internal static IEnumerable<GameObject> Live() { return live.Where(g => !g.destroyed).ToList(); }

		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogException(e);
		}

		// ---- lifecycle ----

		internal static void Sync(GameObject go)
		{
			if (deferred != null) { if (!deferred.Contains(go)) deferred.Add(go); return; }
			foreach (Component c in go.components.ToList()) Sync(c);
			foreach (Transform child in go.transform.children.ToList()) Sync(child.gameObject);
		}

		internal static void Sync(Component c)
		{
			if (c.destroyed) return;
			if (deferred != null) { Sync(c.gameObject); return; }
			GameObject go = c.gameObject;
			if (go.activeInHierarchy && !c.awoken)
			{
				c.awoken = true;
				Call(c, "Awake");
			}
			bool want = go.activeInHierarchy && (!(c is Behaviour b) || b.enabledValue);
			if (c.destroyed) return;
			if (want && !c.onEnabled) { c.onEnabled = true; Call(c, "OnEnable"); }
			else if (!want && c.onEnabled)
			{
				c.onEnabled = false;
				Call(c, "OnDisable");
				if (!go.activeInHierarchy && c is MonoBehaviour mb) StopCoroutines(mb, x => true);
			}
		}

		internal static void Teardown(Component c)
		{
			if (c.onEnabled) { c.onEnabled = false; Call(c, "OnDisable"); }
			if (c.awoken) Call(c, "OnDestroy");
			if (c is MonoBehaviour mb) { StopCoroutines(mb, x => true); timers.RemoveAll(t => t.Owner == mb); }
		}

		static void Call(Component c, string method)
		{
			if (c is MonoBehaviour) Messages.Call(c, method, null, false);
		}

		/// <summary>Builds objects the way a scene or prefab load does: Awake and OnEnable run once
		/// all of them exist and their fields are set.</summary>
		public static void Build(Action build) { Deferred<object>(() => { build(); return null; }); }

		internal static T Deferred<T>(Func<T> build)
		{
			if (deferred != null) return build();
			deferred = new List<GameObject>();
			T result;
			try { result = build(); }
			finally
			{
				List<GameObject> list = deferred;
				deferred = null;
				foreach (GameObject go in list) if (!go.destroyed) Sync(go);
			}
			return result;
		}

		/// <summary>Sets a serialized field (public or [SerializeField], in any base class), as
		/// scene or prefab data would.</summary>
		public static void Set(object target, string field, object value)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue(target, value); return; }
			}
			throw new ArgumentException("No field " + field + " on " + target.GetType().Name);
		}

		// ---- prefabs and scenes ----

		/// <summary>A new prefab: it lives outside the scene, so its scripts never run; Instantiate
		/// makes live copies.</summary>
		public static GameObject NewPrefab(string name)
		{
			if (prefabStore == null || prefabStore.destroyed)
			{
				prefabStore = new GameObject("(prefabs)");
				prefabStore.activeSelfValue = false;
				prefabStore.keepOnLoad = true;
			}
			var go = new GameObject(name);
			go.transform.SetParent(prefabStore.transform, false);
			return go;
		}

		public static void RegisterPrefab(string path, Object prefab) { Resources.Registry[path] = prefab; }

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		internal static AsyncOperation RequestLevel(string name)
		{
			pendingLevel = name;
			pendingOperation = new AsyncOperation();
			return pendingOperation;
		}

		static void LoadPendingLevel()
		{
			string name = pendingLevel;
			AsyncOperation op = pendingOperation;
			pendingLevel = null;
			foreach (GameObject go in Live())
				if (go.transform.parent == null && !go.keepOnLoad) go.DestroyNow();
			Application.loadedLevelName = name;
			Application.loadedLevel++;
			Debug.Log("[Engine] Loaded scene " + name);
			Action build;
			if (scenes.TryGetValue(name, out build)) Build(build);
			op.isDone = true;
			SceneLoaded?.Invoke(name);
		}

		/// <summary>Loads a scene at once (what a new run of the player does first).</summary>
		public static void LoadScene(string name) { RequestLevel(name); LoadPendingLevel(); }

		// ---- timers, Invoke, coroutines ----

		internal static void After(float seconds, Action action) { timers.Add(new Timer { Action = action, Due = Time.time + seconds, Repeat = -1 }); }
		/// <summary>Runs an action on a later frame, as an answer from outside the game would come.</summary>
		public static void Post(Action action) { After(0, action); }

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			timers.Add(new Timer { Owner = owner, Method = method, Due = Time.time + time, Repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour owner, string method) { timers.RemoveAll(t => t.Owner == owner && (method == null || t.Method == method)); }
		internal static bool IsInvoking(MonoBehaviour owner, string method) { return timers.Any(t => t.Owner == owner && t.Method != null && (method == null || t.Method == method)); }

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			var c = new Coroutine { Owner = owner, Routine = routine, Method = method };
			if (routine == null) return c;
			c.Stack.Push(routine);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in coroutines.Where(c => c.Owner == owner && which(c)).ToList()) { c.Done = true; coroutines.Remove(c); }
		}

		static void Advance(Coroutine c)
		{
			c.Ready = null; c.AtEndOfFrame = false;
			while (!c.Done)
			{
				IEnumerator top = c.Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Report(e); more = false; c.Stack.Clear(); }
				if (!more)
				{
					if (c.Stack.Count > 0) c.Stack.Pop();
					if (c.Stack.Count == 0) { c.Done = true; coroutines.Remove(c); }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { c.Stack.Push(nested); continue; }
				if (y is Coroutine other) { c.Ready = () => other.Done; return; }
				if (y is WaitForSeconds w) { float due = Time.time + w.Seconds; c.Ready = () => Time.time >= due - 1e-4f; return; }
				if (y is WaitForEndOfFrame) { c.AtEndOfFrame = true; return; }
				if (y is AsyncOperation op) { c.Ready = () => op.isDone; return; }
				if (y is WWW www) { c.Ready = () => www.isDone; return; }
				return;
			}
		}

		// ---- the frame ----

		/// <summary>Runs one frame: Start, Update, timers and Invoke, coroutines, LateUpdate, then
		/// the end of the frame (WaitForEndOfFrame, Destroy, a requested scene load).</summary>
		public static void Frame()
		{
			Time.frameCount++;
			Time.deltaTime = Step * Time.timeScale;
			Time.unscaledDeltaTime = Step;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += Step;
			Time.unscaledTime += Step;

			// A script made during the Start pass starts in the same pass, before any Update, as in Unity.
			List<MonoBehaviour> scripts, starting;
			while ((starting = (scripts = Live().SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
				.Where(mb => mb.onEnabled && !mb.startCalled && !mb.destroyed).ToList()).Count > 0)
				foreach (MonoBehaviour mb in starting)
					if (mb.onEnabled && !mb.startCalled && !mb.destroyed) { mb.startCalled = true; Messages.Call(mb, "Start", null, false); }
			foreach (MonoBehaviour mb in scripts)
				if (mb.onEnabled && mb.startCalled && !mb.destroyed) Messages.Call(mb, "Update", null, false);

			foreach (Timer t in timers.Where(t => t.Due <= Time.time + 1e-4f).OrderBy(t => t.Due).ToList())
			{
				if (!timers.Contains(t)) continue;
				if (t.Repeat > 0) t.Due += t.Repeat; else timers.Remove(t);
				if (t.Action != null) { try { t.Action(); } catch (Exception e) { Report(e); } }
				else if (!t.Owner.destroyed) Messages.Call(t.Owner, t.Method, null, false);
			}

			foreach (Coroutine c in coroutines.ToList())
				if (!c.Done && !c.AtEndOfFrame && (c.Ready == null || c.Ready())) Advance(c);

			foreach (MonoBehaviour mb in scripts)
				if (mb.onEnabled && mb.startCalled && !mb.destroyed) Messages.Call(mb, "LateUpdate", null, false);

			foreach (Coroutine c in coroutines.ToList())
				if (!c.Done && c.AtEndOfFrame) Advance(c);
			coroutines.RemoveAll(c => c.Done || c.Owner.destroyed);

			foreach (Object o in toDestroy.ToList()) o.DestroyNow();
			toDestroy.Clear();
			if (pendingLevel != null) LoadPendingLevel();
		}

		internal static void QueueDestroy(Object o) { if (!toDestroy.Contains(o)) toDestroy.Add(o); }

		public static void RunFrames(int frames) { for (int i = 0; i < frames && !QuitRequested; i++) Frame(); }
		public static void RunSeconds(float seconds) { RunFrames(Mathf.CeilToInt(seconds / Step)); }
		/// <summary>Runs frames until the condition holds or the simulated time runs out; true if it held.</summary>
		public static bool RunUntil(Func<bool> done, float maxSeconds = 30)
		{
			for (int i = 0; i < maxSeconds / Step && !QuitRequested; i++)
			{
				if (done()) return true;
				Frame();
			}
			return done();
		}

		/// <summary>Tells every script the application paused or resumed.</summary>
		public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused); }
		internal static void Quit() { Broadcast("OnApplicationQuit", null); PlayerPrefs.Save(); QuitRequested = true; }
		static void Broadcast(string method, object arg)
		{
			foreach (MonoBehaviour mb in Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
				if (!mb.destroyed) Messages.Call(mb, method, arg, arg != null);
		}

		/// <summary>Starts afresh: no objects, time zero, the data folder given (PlayerPrefs read anew).</summary>
		public static void Reset(string dataFolder = null)
		{
			Resetting?.Invoke();
			foreach (GameObject go in live.ToList()) if (!go.destroyed && go.transform.parent == null) go.DestroyNow();
			live.Clear(); coroutines.Clear(); timers.Clear(); toDestroy.Clear(); scenes.Clear();
			Resources.Registry.Clear(); Exceptions.Clear();
			Input.Touches.Clear(); Input.MouseButtons.Clear(); Input.KeysDown.Clear();
			prefabStore = null; pendingLevel = null; deferred = null; QuitRequested = false;
			Time.Reset(); Random.InitState(1);
			Application.loadedLevelName = ""; Application.loadedLevel = -1;
			if (dataFolder != null) Environment.SetEnvironmentVariable(Application.DataFolderVariable, dataFolder);
			PlayerPrefs.Reload();
		}
	}
}
