// Stand-in for NGUI's UIWidget: a rectangle of width x height around its pivot, with colour, alpha
// and depth, drawn by the nearest UIPanel above it. Nothing is rendered; the state is kept.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] Color mColor = Color.white;
	[SerializeField] Pivot mPivot = Pivot.Center;
	[SerializeField] int mWidth = 100;
	[SerializeField] int mHeight = 100;
	[SerializeField] int mDepth = 0;

	UIDrawCall mDrawCall;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; color = c; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public int width
	{
		get { return mWidth; }
		set { mWidth = value; }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = value; }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { mPivot = value; }
	}

	/// <summary>Share of the size that lies left of and below the pivot (0, 0.5 or 1 each way).</summary>
	public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }

	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	/// <summary>The rectangle in local coordinates: left, bottom, right, top.</summary>
	public Vector4 drawingDimensions
	{
		get
		{
			Vector2 offset = pivotOffset;
			float x0 = -offset.x * mWidth;
			float y0 = -offset.y * mHeight;
			return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
		}
	}

	/// <summary>The panel that draws the widget: the nearest UIPanel above it.</summary>
	public UIPanel panel { get { return NGUITools.FindInParents<UIPanel>(gameObject); } }

	/// <summary>The batch of the panel that draws the widget; null while it isn't drawn.</summary>
	public UIDrawCall drawCall
	{
		get
		{
			UIPanel p = enabled && gameObject.activeInHierarchy ? panel : null;
			if (p == null) return null;
			if (mDrawCall == null) mDrawCall = new UIDrawCall();
			mDrawCall.panel = p;
			return mDrawCall;
		}
	}

	/// <summary>Sizes the widget to its content (its sprite or texture).</summary>
	public virtual void MakePixelPerfect()
	{
	}

	/// <summary>Fits the box collider of the object to the widget's rectangle.</summary>
	public void ResizeCollider()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box == null) return;
		Vector4 d = drawingDimensions;
		box.center = new Vector3((d.x + d.z) * 0.5f, (d.y + d.w) * 0.5f, box.center.z);
		box.size = new Vector3(d.z - d.x, d.w - d.y, box.size.z);
	}
}
