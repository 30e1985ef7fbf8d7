// Stand-in for NGUI's UIScrollView: content under a clipping panel, scrolled by moving the object
// while the panel's clipOffset moves the other way, so the clip region stays put on screen.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted }

	public Movement movement = Movement.Horizontal;
	public bool disableDragIfFits = false;

	public System.Action onScroll;
	public System.Action onScrollToBegin;
	public System.Action onScrollToEnd;

	UIPanel mPanel;

	public UIPanel panel
	{
		get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; }
	}

	/// <summary>Box around the content, in the scroll view's space.</summary>
	public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform); } }

	public bool canMoveHorizontally
	{
		get
		{
			return (movement == Movement.Horizontal || movement == Movement.Unrestricted) &&
				(!disableDragIfFits || bounds.size.x > panel.finalClipRegion.z);
		}
	}

	public bool canMoveVertically
	{
		get
		{
			return (movement == Movement.Vertical || movement == Movement.Unrestricted) &&
				(!disableDragIfFits || bounds.size.y > panel.finalClipRegion.w);
		}
	}

	/// <summary>Scrolls the content by the given amount.</summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		panel.clipOffset -= new Vector2(relative.x, relative.y);
		if (onScroll != null) onScroll();
		float amount = DragAmount();
		if (amount <= 0f && onScrollToBegin != null) onScrollToBegin();
		else if (amount >= 1f && onScrollToEnd != null) onScrollToEnd();
	}

	/// <summary>Scrolls back to the start: the top left of the content at the top left of the view.</summary>
	public void ResetPosition()
	{
		SetDragAmount(0f, 0f);
	}

	/// <summary>Scrolls so the view shows the content at x (0 left, 1 right) and y (0 top, 1 bottom).</summary>
	public void SetDragAmount(float x, float y)
	{
		Bounds b = bounds;
		Vector4 clip = panel.finalClipRegion;
		float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
		float left = b.min.x + hx, right = Mathf.Max(left, b.max.x - hx);
		float top = b.max.y - hy, bottom = Mathf.Min(top, b.min.y + hy);
		Vector3 move = Vector3.zero;
		if (movement != Movement.Vertical) move.x = clip.x - Mathf.Lerp(left, right, x);
		if (movement != Movement.Horizontal) move.y = clip.y - Mathf.Lerp(top, bottom, y);
		if (move != Vector3.zero) MoveRelative(move);
	}

	/// <summary>Moves the content back inside the view where it has been scrolled past its edges,
	/// at once or by a spring. True when it had to move.</summary>
	public bool RestrictWithinBounds(bool instant, bool horizontal = true, bool vertical = true)
	{
		Bounds b = bounds;
		Vector4 clip = panel.finalClipRegion;
		Vector3 offset = Vector3.zero;
		if (horizontal)
			offset.x = Constrain(b.min.x, b.max.x, clip.x - clip.z * 0.5f, clip.x + clip.z * 0.5f, true);
		if (vertical)
			offset.y = Constrain(b.min.y, b.max.y, clip.y - clip.w * 0.5f, clip.y + clip.w * 0.5f, false);
		if (offset.sqrMagnitude < 0.01f) return false;
		if (instant) MoveRelative(offset);
		else SpringPanel.Begin(gameObject, transform.localPosition + offset, 13f);
		return true;
	}

	/// <summary>How far content [min, max] must move to cover view [vmin, vmax]; content smaller
	/// than the view goes to its start (left, or top).</summary>
	static float Constrain(float min, float max, float vmin, float vmax, bool startAtMin)
	{
		if (max - min < vmax - vmin) return startAtMin ? vmin - min : vmax - max;
		if (min > vmin) return vmin - min;
		if (max < vmax) return vmax - max;
		return 0f;
	}

	/// <summary>How far along its movement the view is: 0 at the start, 1 at the end.</summary>
	float DragAmount()
	{
		Bounds b = bounds;
		Vector4 clip = panel.finalClipRegion;
		if (movement == Movement.Horizontal)
		{
			float span = b.size.x - clip.z;
			return span <= 0f ? 0f : (clip.x - clip.z * 0.5f - b.min.x) / span;
		}
		float vspan = b.size.y - clip.w;
		return vspan <= 0f ? 0f : (b.max.y - (clip.y + clip.w * 0.5f)) / vspan;
	}
}
