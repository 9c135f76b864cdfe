// Stand-in for NGUI's UIRect: the base of widgets and panels, with the four anchors that pin
// its edges to another object's rectangle (a relative point on it plus an absolute offset).
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public enum AnchorUpdate { OnEnable, OnUpdate, OnStart }

	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);
	public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

	public Transform cachedTransform { get { return transform; } }
	public abstract float alpha { get; set; }
	public bool isAnchored { get { return leftAnchor.target || rightAnchor.target || bottomAnchor.target || topAnchor.target; } }

	/// <summary>Corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
	public abstract Vector3[] worldCorners { get; }

	/// <summary>Pins all four edges to the object, keeping the rectangle where it is now.</summary>
	public void SetAnchor(GameObject go)
	{
		Transform t = go != null ? go.transform : null;
		leftAnchor.target = rightAnchor.target = bottomAnchor.target = topAnchor.target = t;
		leftAnchor.relative = 0f; rightAnchor.relative = 1f; bottomAnchor.relative = 0f; topAnchor.relative = 1f;
		if (t == null) return;
		Vector3[] mine = ParentCorners(worldCorners);
		Vector3[] theirs = ParentCorners(TargetCorners(t));
		leftAnchor.absolute = Mathf.RoundToInt(mine[0].x - theirs[0].x);
		rightAnchor.absolute = Mathf.RoundToInt(mine[2].x - theirs[2].x);
		bottomAnchor.absolute = Mathf.RoundToInt(mine[0].y - theirs[0].y);
		topAnchor.absolute = Mathf.RoundToInt(mine[2].y - theirs[2].y);
	}

	/// <summary>Moves the edges to where the anchors put them.</summary>
	public void UpdateAnchors()
	{
		if (!isAnchored) return;
		Vector3[] c = worldCorners;
		float left = c[0].x, right = c[2].x, bottom = c[0].y, top = c[2].y;
		Vector3[] local = ParentCorners(c);
		left = Edge(leftAnchor, true, local[0].x);
		right = Edge(rightAnchor, true, local[2].x);
		bottom = Edge(bottomAnchor, false, local[0].y);
		top = Edge(topAnchor, false, local[2].y);
		OnAnchor(left, bottom, right, top);
	}

	float Edge(AnchorPoint a, bool horizontal, float current)
	{
		if (a.target == null) return current;
		Vector3[] t = ParentCorners(TargetCorners(a.target));
		float from = horizontal ? t[0].x : t[0].y, to = horizontal ? t[2].x : t[2].y;
		return Mathf.Lerp(from, to, a.relative) + a.absolute;
	}

	/// <summary>Sets the rectangle from its edges in the parent's space.</summary>
	protected abstract void OnAnchor(float left, float bottom, float right, float top);

	static Vector3[] TargetCorners(Transform t)
	{
		UIRect r = t.GetComponent<UIRect>();
		if (r != null) return r.worldCorners;
		Vector3 p = t.position;
		return new Vector3[] { p, p, p, p };
	}

	Vector3[] ParentCorners(Vector3[] world)
	{
		Transform p = transform.parent;
		var r = new Vector3[4];
		for (int i = 0; i < 4; i++) r[i] = p != null ? p.InverseTransformPoint(world[i]) : world[i];
		return r;
	}

	protected virtual void OnEnable() { if (updateAnchors == AnchorUpdate.OnEnable) UpdateAnchors(); }
	protected virtual void Start() { if (updateAnchors != AnchorUpdate.OnUpdate) UpdateAnchors(); }
	protected virtual void Update() { if (updateAnchors == AnchorUpdate.OnUpdate) UpdateAnchors(); }
}
