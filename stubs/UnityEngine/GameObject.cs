// Stand-in for the Unity engine: GameObject, Component, Behaviour and MonoBehaviour with the
// lifecycle Unity gives them (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy),
// messages by method name, Invoke and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool keepOnLoad;
		/// <summary>
		/// This stub accepts any string, unlike Unity, which throws when the tag is not defined in
		/// the project.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] types) : this(name, true) { foreach (Type t in types) AddComponent(t); }
		internal GameObject(string name, bool enter)
		{
			this.name = name;
			components.Add(new Transform { gameObjectValue = this });
			EngineHost.Register(this);
		}
		internal void EnterScene() { EngineHost.Sync(this); }

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy
		{
			get { return !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool value)
		{
			if (activeSelfValue == value) return;
			activeSelfValue = value;
			EngineHost.Sync(this);
		}
		public void SetActiveRecursively(bool value) { foreach (Transform t in GetComponentsInChildren<Transform>(true)) t.gameObject.SetActive(value); }
		public bool CompareTag(string t) { return tag == t; }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		/// <summary>
		/// This stub ignores RequireComponent attributes, so the components a script requires are
		/// not added, unlike Unity, which adds them.
		/// </summary>
		public Component AddComponent(Type t)
		{
			Component c = CreateComponent(t);
			EngineHost.Sync(this);
			return c;
		}
		/// <summary>The script named by its class name (namespace left out), as Unity 4 allowed.</summary>
		public Component AddComponent(string className)
		{
			Type t = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => a.GetExportedTypes())
				.FirstOrDefault(x => x.Name == className && typeof(Component).IsAssignableFrom(x) && !x.IsAbstract);
			if (t == null) { Debug.LogError("AddComponent: no script named " + className); return null; }
			return AddComponent(t);
		}
		internal Component CreateComponent(Type t)
		{
			Component c = (Component)Activator.CreateInstance(t, true);
			c.gameObjectValue = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type t) { return components.FirstOrDefault(c => !c.destroyed && t.IsInstanceOfType(c)); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type); }
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type t) { return components.Where(c => !c.destroyed && t.IsInstanceOfType(c)).ToArray(); }
		public T GetComponentInChildren<T>() { return transform.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return transform.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type t) { return transform.GetComponentInChildren(t); }
		public T[] GetComponentsInChildren<T>() { return transform.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return transform.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) { return transform.GetComponentsInChildren(t, includeInactive); }
		public T GetComponentInParent<T>() { return transform.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return transform.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string method) { SendMessage(method, null, SendMessageOptions.RequireReceiver, false); }
		public void SendMessage(string method, object value) { SendMessage(method, value, SendMessageOptions.RequireReceiver, true); }
		public void SendMessage(string method, SendMessageOptions options) { SendMessage(method, null, options, false); }
		public void SendMessage(string method, object value, SendMessageOptions options) { SendMessage(method, value, options, true); }
		void SendMessage(string method, object value, SendMessageOptions options, bool hasArg)
		{
			if (!activeInHierarchy) return;
			bool received = false;
			foreach (Component c in components.ToList())
				if (c is MonoBehaviour && !c.destroyed)
					received |= Messages.Call(c, method, value, hasArg);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver on " + name);
		}
		public void SendMessageUpwards(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			// This stub sends every level with DontRequireReceiver and ignores options, so a
			// missing receiver never logs an error, unlike Unity with RequireReceiver.
			for (Transform t = transform; t != null; t = t.parent) t.gameObject.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
		}
		public void BroadcastMessage(string method) { BroadcastMessage(method, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string method, object value) { BroadcastMessage(method, value, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string method, SendMessageOptions options) { BroadcastMessage(method, null, options); }
		public void BroadcastMessage(string method, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			// This stub sends each object with DontRequireReceiver, and options only passes down
			// to children, so a missing receiver never logs an error, unlike Unity with
			// RequireReceiver.
			SendMessage(method, value, SendMessageOptions.DontRequireReceiver, value != null);
			foreach (Transform child in transform.children.ToList()) child.gameObject.BroadcastMessage(method, value, options);
		}

		public static GameObject Find(string path)
		{
			string[] parts = path.TrimStart('/').Split('/');
			foreach (GameObject go in EngineHost.Live())
				if (go.transform.parent == null && go.name == parts[0] && go.activeInHierarchy)
				{
					Transform t = parts.Length == 1 ? go.transform : go.transform.Find(string.Join("/", parts.Skip(1)));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
			if (parts.Length == 1)
				foreach (GameObject go in EngineHost.Live())
					if (go.name == path && go.activeInHierarchy) return go;
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
		/// <summary>
		/// In this stub an undefined tag finds nothing, unlike Unity, which throws for a tag that
		/// is not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) { return EngineHost.Live().Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }
		/// <summary>
		/// This stub adds only a MeshRenderer, unlike Unity, which also adds a MeshFilter with the
		/// primitive's mesh and a matching collider.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type) { var g = new GameObject(type.ToString()); g.AddComponent<MeshRenderer>(); return g; }

		internal override void DestroyNow()
		{
			if (destroyed) return;
			foreach (Transform child in transform.children.ToList()) child.gameObject.DestroyNow();
			foreach (Component c in components.ToList()) EngineHost.Teardown(c);
			foreach (Component c in components) c.destroyed = true;
			transform.Detach();
			base.DestroyNow();
			EngineHost.Unregister(this);
		}
	}

	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

	public class Component : Object
	{
		internal GameObject gameObjectValue;
		internal bool awoken, onEnabled;

		public GameObject gameObject { get { return gameObjectValue; } }
		public Transform transform { get { return gameObjectValue.transform; } }
		public override string name { get { return gameObjectValue.name; } set { gameObjectValue.name = value; } }
		public string tag { get { return gameObjectValue.tag; } set { gameObjectValue.tag = value; } }
		public bool CompareTag(string t) { return gameObjectValue.tag == t; }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public T GetComponent<T>() { return gameObjectValue.GetComponent<T>(); }
		public Component GetComponent(Type t) { return gameObjectValue.GetComponent(t); }
		public Component GetComponent(string t) { return gameObjectValue.GetComponent(t); }
		public T[] GetComponents<T>() { return gameObjectValue.GetComponents<T>(); }
		public Component[] GetComponents(Type t) { return gameObjectValue.GetComponents(t); }
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type t, bool includeInactive = false) { return GetComponentsInChildren(t, includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive = false)
		{
			var list = new List<Component>();
			Collect(transform, t, includeInactive, list);
			return list.ToArray();
		}
		static void Collect(Transform tr, Type t, bool inactive, List<Component> list)
		{
			if (!inactive && !tr.gameObject.activeInHierarchy) return;
			list.AddRange(tr.gameObject.GetComponents(t));
			foreach (Transform c in tr.children) Collect(c, t, inactive, list);
		}
		public T GetComponentInParent<T>() { return GetComponentsInParent<T>().FirstOrDefault(); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			for (Transform t = transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
			return list.ToArray();
		}

		public void SendMessage(string method) { gameObjectValue.SendMessage(method); }
		public void SendMessage(string method, object value) { gameObjectValue.SendMessage(method, value); }
		public void SendMessage(string method, SendMessageOptions o) { gameObjectValue.SendMessage(method, o); }
		public void SendMessage(string method, object value, SendMessageOptions o) { gameObjectValue.SendMessage(method, value, o); }
		public void SendMessageUpwards(string method, object value = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) { gameObjectValue.SendMessageUpwards(method, value, o); }
		public void BroadcastMessage(string method) { gameObjectValue.BroadcastMessage(method); }
		public void BroadcastMessage(string method, object value) { gameObjectValue.BroadcastMessage(method, value); }
		public void BroadcastMessage(string method, SendMessageOptions o) { gameObjectValue.BroadcastMessage(method, o); }
		public void BroadcastMessage(string method, object value, SendMessageOptions o) { gameObjectValue.BroadcastMessage(method, value, o); }

		internal override void DestroyNow()
		{
			if (destroyed) return;
			if (this is Transform) { gameObjectValue.DestroyNow(); return; }
			EngineHost.Teardown(this);
			gameObjectValue.components.Remove(this);
			base.DestroyNow();
		}
	}

	public class Behaviour : Component
	{
		internal bool enabledValue = true;
		public bool enabled
		{
			get { return enabledValue; }
			set { if (enabledValue == value) return; enabledValue = value; EngineHost.Sync(this); }
		}
		public bool isActiveAndEnabled { get { return enabledValue && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool startCalled;

		public bool useGUILayout { get; set; }
		public static void print(object message) { Debug.Log(message); }

		public void Invoke(string method, float time) { EngineHost.AddInvoke(this, method, time, -1); }
		public void InvokeRepeating(string method, float time, float repeatRate) { EngineHost.AddInvoke(this, method, time, repeatRate); }
		public void CancelInvoke() { EngineHost.CancelInvoke(this, null); }
		public void CancelInvoke(string method) { EngineHost.CancelInvoke(this, method); }
		public bool IsInvoking() { return EngineHost.IsInvoking(this, null); }
		public bool IsInvoking(string method) { return EngineHost.IsInvoking(this, method); }

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string method) { return StartCoroutine(method, null); }
		public Coroutine StartCoroutine(string method, object value)
		{
			IEnumerator e = Messages.Invoke(this, method, value, value != null) as IEnumerator;
			return e == null ? null : EngineHost.StartCoroutine(this, e, method);
		}
		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }
		public void StopCoroutine(IEnumerator routine) { EngineHost.StopCoroutines(this, c => c.Routine == routine); }
		public void StopCoroutine(Coroutine routine) { EngineHost.StopCoroutines(this, c => c == routine); }
		public void StopCoroutine(string method) { EngineHost.StopCoroutines(this, c => c.Method == method); }
		public void StopAllCoroutines() { EngineHost.StopCoroutines(this, c => true); }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour Owner;
		internal IEnumerator Routine;
		internal string Method;
		internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
		internal Func<bool> Ready;
		internal bool AtEndOfFrame, Done;
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal float Seconds;
		public WaitForSeconds(float seconds) { Seconds = seconds; }
	}
	public class WaitForEndOfFrame : YieldInstruction { }
	/// <summary>
	/// The frame loop has no case for this yield, so in this stub the coroutine resumes on the next
	/// frame's coroutine pass, unlike Unity, which resumes after the next FixedUpdate.
	/// </summary>
	public class WaitForFixedUpdate : YieldInstruction { }
	/// <summary>
	/// As a WaitForSeconds, this waits on scaled Time.time in this stub, so timeScale stretches or
	/// stops it, unlike Unity's version, which counts unscaled real time.
	/// </summary>
	public class WaitForSecondsRealtime : WaitForSeconds { public WaitForSecondsRealtime(float s) : base(s) { } }
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		/// <summary>
		/// This stub gives only 0 or 1, unlike Unity, which reports the progress along the way.
		/// </summary>
		public float progress { get { return isDone ? 1 : 0; } }
		/// <summary>
		/// This stub ignores this flag: a requested scene loads at the end of the frame whatever it
		/// holds, unlike Unity, which holds activation back while it is false.
		/// </summary>
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
	}
}
