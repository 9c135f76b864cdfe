// Stand-in for NGUI's UIWidget: a rectangle of a size around a pivot, with a colour, alpha and
// depth. Nothing is drawn; the values are kept for the scripts that read them.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth;

	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
	public virtual int width { get { return mWidth; } set { mWidth = Mathf.Max(value, 2); } }
	public virtual int height { get { return mHeight; } set { mHeight = Mathf.Max(value, 2); } }
	public Vector2 localSize { get { return new Vector2(width, height); } }

	/// <summary>Where the pivot sits in the rectangle: (0,0) bottom-left to (1,1) top-right.</summary>
	public Vector2 pivotOffset
	{
		get
		{
			int p = (int)mPivot;
			return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
		}
	}

	/// <summary>Corners around the pivot: bottom-left, top-left, top-right, bottom-right.</summary>
	public Vector3[] localCorners
	{
		get
		{
			Vector2 o = pivotOffset;
			float x0 = -o.x * width, y0 = -o.y * height, x1 = x0 + width, y1 = y0 + height;
			return new Vector3[] { new Vector3(x0, y0, 0), new Vector3(x0, y1, 0), new Vector3(x1, y1, 0), new Vector3(x1, y0, 0) };
		}
	}

	public override Vector3[] worldCorners
	{
		get
		{
			Vector3[] c = localCorners;
			for (int i = 0; i < 4; i++) c[i] = transform.TransformPoint(c[i]);
			return c;
		}
	}

	public Bounds CalculateBounds()
	{
		Vector3[] c = localCorners;
		return new Bounds((c[0] + c[2]) * 0.5f, c[2] - c[0]);
	}

	public void SetDimensions(int w, int h) { width = w; height = h; }

	/// <summary>Nothing is drawn, so there is no geometry to rebuild.</summary>
	public virtual void MarkAsChanged() { }

	public virtual void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z));
	}

	protected override void OnAnchor(float left, float bottom, float right, float top)
	{
		Vector2 o = pivotOffset;
		mWidth = Mathf.Max(Mathf.RoundToInt(right - left), 2);
		mHeight = Mathf.Max(Mathf.RoundToInt(top - bottom), 2);
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Lerp(left, right, o.x), Mathf.Lerp(bottom, top, o.y), p.z);
	}
}
