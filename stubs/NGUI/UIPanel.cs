// Stand-in for NGUI's UIPanel: a group of widgets with its own depth and alpha, and a clipping
// rectangle (centre and size; none means the whole screen) shifted by a clip offset as its scroll
// view moves.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] protected float mAlpha = 1f;
	[SerializeField] protected int mDepth;
	[SerializeField] protected Vector4 mClipRange;
	[SerializeField] protected Vector2 mClipOffset;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }
	public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }
	public float width { get { return mClipRange.z > 0f ? mClipRange.z : Screen.width; } }
	public float height { get { return mClipRange.w > 0f ? mClipRange.w : Screen.height; } }

	/// <summary>The middle of the visible area, in the panel's space.</summary>
	public Vector3 center { get { return new Vector3(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, 0f); } }

	public override Vector3[] worldCorners
	{
		get
		{
			Vector3 c = center;
			float hw = width * 0.5f, hh = height * 0.5f;
			return new Vector3[]
			{
				transform.TransformPoint(c.x - hw, c.y - hh, 0f), transform.TransformPoint(c.x - hw, c.y + hh, 0f),
				transform.TransformPoint(c.x + hw, c.y + hh, 0f), transform.TransformPoint(c.x + hw, c.y - hh, 0f)
			};
		}
	}

	protected override void OnAnchor(float left, float bottom, float right, float top)
	{
		Vector3 p = transform.localPosition;
		mClipRange = new Vector4((left + right) * 0.5f - p.x - mClipOffset.x, (bottom + top) * 0.5f - p.y - mClipOffset.y, right - left, top - bottom);
	}
}
