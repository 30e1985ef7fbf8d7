// Stand-in for NGUI's UIPanel: draws the widgets below it, optionally clipped to a region that
// scroll views move through clipOffset. Nothing is drawn here, so refreshing draws nothing.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipOffset = Vector2.zero;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	public int depth { get { return mDepth; } set { mDepth = value; } }

	/// <summary>Clip region before the offset: centre x, y and size z, w.</summary>
	public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }

	/// <summary>How far scrolling has moved the clip region.</summary>
	public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }

	/// <summary>Clip region with the offset applied.</summary>
	public Vector4 finalClipRegion
	{
		get { return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w); }
	}

	public Vector4 clipRange
	{
		get { return finalClipRegion; }
		set { mClipRange = new Vector4(value.x - mClipOffset.x, value.y - mClipOffset.y, value.z, value.w); }
	}

	public float width { get { return mClipRange.z; } }

	public float height { get { return mClipRange.w; } }

	public Vector2 GetViewSize() { return new Vector2(mClipRange.z, mClipRange.w); }

	/// <summary>Marks the panel's draw calls for rebuilding (no draw calls here).</summary>
	public void SetDirty() { }

	/// <summary>Rebuilds the panel's draw calls at once (no draw calls here).</summary>
	public void Refresh() { }
}
