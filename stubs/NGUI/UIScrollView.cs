// Stand-in for NGUI's UIScrollView, UIGrid and UICenterOnChild: a scroll view moves its panel's
// content (and shifts the clip the other way, so the visible area stays put); a grid lays out its
// active children in cells; centering moves the scroll view so a child sits in the middle.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted }

	public Movement movement = Movement.Horizontal;

	UIPanel mPanel;
	bool mStarted;
	Vector3 mStartPosition;
	Vector2 mStartOffset;

	public UIPanel panel { get { Init(); return mPanel; } }

	void Init()
	{
		if (mStarted) return;
		mStarted = true;
		mPanel = GetComponent<UIPanel>();
		mStartPosition = transform.localPosition;
		if (mPanel != null) mStartOffset = mPanel.clipOffset;
	}

	void Awake() { Init(); }

	/// <summary>Moves the content by an offset in the scroll view's space.</summary>
	public void MoveRelative(Vector3 relative)
	{
		Init();
		transform.localPosition += relative;
		if (mPanel != null) mPanel.clipOffset -= new Vector2(relative.x, relative.y);
	}

	/// <summary>Moves the content by an offset in world space.</summary>
	public void MoveAbsolute(Vector3 absolute)
	{
		Vector3 a = transform.InverseTransformPoint(absolute);
		Vector3 b = transform.InverseTransformPoint(Vector3.zero);
		MoveRelative(a - b);
	}

	/// <summary>Puts the content back where it started.</summary>
	public void ResetPosition()
	{
		Init();
		MoveRelative(mStartPosition - transform.localPosition);
		if (mPanel != null) mPanel.clipOffset = mStartOffset;
	}
}

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool sorted;
	public bool hideInactive = true;
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	/// <summary>The children laid out, in order (by name when sorted).</summary>
	public List<Transform> GetChildList()
	{
		var list = new List<Transform>();
		foreach (Transform t in transform)
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		return list;
	}

	/// <summary>Puts each child in its cell: along a line, then onto the next line after maxPerLine.</summary>
	public void Reposition()
	{
		List<Transform> list = GetChildList();
		for (int i = 0; i < list.Count; i++)
		{
			int along = maxPerLine > 0 ? i % maxPerLine : i;
			int across = maxPerLine > 0 ? i / maxPerLine : 0;
			float z = list[i].localPosition.z;
			list[i].localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(along * cellWidth, -across * cellHeight, z)
				: new Vector3(across * cellWidth, -along * cellHeight, z);
		}
	}
}

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback();

	public OnCenterCallback onFinished;

	GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	void OnEnable() { Recenter(); }

	/// <summary>Centers on the active child nearest the middle of the panel.</summary>
	public void Recenter()
	{
		UIScrollView view = GetComponentInParent<UIScrollView>();
		if (view == null || view.panel == null) return;
		Transform best = null;
		float bestDistance = float.MaxValue;
		foreach (Transform t in transform)
		{
			if (!t.gameObject.activeInHierarchy) continue;
			float d = (Offset(view, t)).sqrMagnitude;
			if (d < bestDistance) { bestDistance = d; best = t; }
		}
		if (best != null) CenterOn(view, best);
	}

	public void CenterOn(Transform target)
	{
		UIScrollView view = GetComponentInParent<UIScrollView>();
		if (view != null && view.panel != null && target != null) CenterOn(view, target);
	}

	void CenterOn(UIScrollView view, Transform target)
	{
		Vector3 offset = Offset(view, target);
		if (view.movement == UIScrollView.Movement.Horizontal) offset.y = 0f;
		if (view.movement == UIScrollView.Movement.Vertical) offset.x = 0f;
		offset.z = 0f;
		view.MoveRelative(-offset);
		mCenteredObject = target.gameObject;
		if (onFinished != null) onFinished();
	}

	/// <summary>How far the child is from the middle of the visible area, in the panel's space.</summary>
	static Vector3 Offset(UIScrollView view, Transform t)
	{
		UIPanel p = view.panel;
		return p.transform.InverseTransformPoint(t.position) - p.center;
	}
}
