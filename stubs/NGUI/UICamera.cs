// Stand-in for NGUI's UICamera: the camera that sends touches to the interface. Touches and clicks
// reach scripts as OnPress/OnClick/OnDragStart/OnDrag/OnDragEnd/OnScroll messages, with the current
// camera, touch id and positions set while each is sent; a run or a test sends them through the
// static Press, Click, Drag and Scroll below, as a player's finger or mouse would.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>One finger or mouse button: where it is, how far it moved, what it pressed.</summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 lastPos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public GameObject pressed;
		public bool dragStarted;
	}

	static readonly List<UICamera> list = new List<UICamera>();
	static readonly Dictionary<int, MouseOrTouch> touches = new Dictionary<int, MouseOrTouch>();

	/// <summary>The camera of the event being sent.</summary>
	public static Camera currentCamera;
	/// <summary>-1 the left mouse button, -2 the right, -3 the middle; 0 and up a finger.</summary>
	public static int currentTouchID = -1;
	public static MouseOrTouch currentTouch;
	public static Vector2 lastTouchPosition;

	/// <summary>The camera of the first event camera, or the main camera when there is none.</summary>
	public static Camera mainCamera
	{
		get
		{
			foreach (UICamera c in list) { Camera cam = c.GetComponent<Camera>(); if (cam != null) return cam; }
			return Camera.main;
		}
	}

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }

	/// <summary>NGUI handles the mouse every frame, which sets the event camera before any touch.</summary>
	void Update() { if (list[0] == this) currentCamera = mainCamera; }

	/// <summary>Sends a message to the object (when it is active) the way NGUI does.</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	static MouseOrTouch Begin(int touchId, Vector2 pos)
	{
		MouseOrTouch t;
		if (!touches.TryGetValue(touchId, out t)) touches[touchId] = t = new MouseOrTouch { pos = pos, lastPos = pos };
		t.lastPos = t.pos;
		t.pos = pos;
		t.delta = pos - t.lastPos;
		currentTouchID = touchId;
		currentTouch = t;
		currentCamera = mainCamera;
		lastTouchPosition = pos;
		Input.mousePosition = new Vector3(pos.x, pos.y, 0f);
		return t;
	}

	/// <summary>A finger or button goes down on (true) or up from (false) the object; a release
	/// without a drag is also a click.</summary>
	public static void Press(GameObject go, bool pressed, Vector2 pos, int touchId = -1)
	{
		MouseOrTouch t = Begin(touchId, pos);
		if (pressed)
		{
			t.pressed = go;
			t.totalDelta = Vector2.zero;
			t.dragStarted = false;
			Notify(go, "OnPress", true);
			return;
		}
		GameObject target = t.pressed != null ? t.pressed : go;
		if (t.dragStarted) Notify(target, "OnDragEnd", null);
		Notify(target, "OnPress", false);
		if (!t.dragStarted && target == go) Notify(go, "OnClick", null);
		touches.Remove(touchId);
	}

	/// <summary>A press and release on the object at a point.</summary>
	public static void Click(GameObject go, Vector2 pos, int touchId = -1)
	{
		Press(go, true, pos, touchId);
		Press(go, false, pos, touchId);
	}

	/// <summary>The pressed finger or button moves to a point: the pressed object gets OnDragStart on
	/// the first move, then OnDrag with the movement.</summary>
	public static void Drag(Vector2 pos, int touchId = -1)
	{
		MouseOrTouch t = Begin(touchId, pos);
		if (t.pressed == null || t.delta == Vector2.zero) return;
		t.totalDelta += t.delta;
		if (!t.dragStarted)
		{
			t.dragStarted = true;
			Notify(t.pressed, "OnDragStart", null);
		}
		Notify(t.pressed, "OnDrag", t.delta);
	}

	/// <summary>The mouse wheel turns over the object.</summary>
	public static void Scroll(GameObject go, float delta, Vector2 pos)
	{
		Begin(-1, pos);
		Notify(go, "OnScroll", delta);
	}
}
