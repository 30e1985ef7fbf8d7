// Stand-in for NGUI's UIAnchor: keeps its object at one side (or corner, or the centre) of a
// container widget, or of the screen seen by uiCamera, moved by pixelOffset.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

	public Camera uiCamera = null;
	public GameObject container = null;
	public Side side = Side.Center;
	public Vector2 pixelOffset = Vector2.zero;

	/// <summary>
	/// With no container widget and no uiCamera, this stub leaves the object where it is, unlike
	/// NGUI's UIAnchor, which looks up a camera for the object's layer.
	/// </summary>
	void Update()
	{
		Vector2 f = Factor(side);
		UIWidget[] ws = container != null ? container.GetComponents<UIWidget>() : new UIWidget[0];
		UIWidget w = ws.Length > 0 ? ws[0] : null;
		if (w != null)
		{
			Vector4 d = w.drawingDimensions;
			transform.position = container.transform.TransformPoint(
				new Vector3(Mathf.Lerp(d.x, d.z, f.x), Mathf.Lerp(d.y, d.w, f.y), 0f));
		}
		else if (uiCamera != null)
		{
			Vector3 p = uiCamera.ViewportToWorldPoint(new Vector3(f.x, f.y, 0f));
			transform.position = new Vector3(p.x, p.y, transform.position.z);
		}
		else return;
		transform.localPosition += new Vector3(pixelOffset.x, pixelOffset.y, 0f);
	}

	static Vector2 Factor(Side s)
	{
		switch (s)
		{
			case Side.BottomLeft: return new Vector2(0f, 0f);
			case Side.Left: return new Vector2(0f, 0.5f);
			case Side.TopLeft: return new Vector2(0f, 1f);
			case Side.Top: return new Vector2(0.5f, 1f);
			case Side.TopRight: return new Vector2(1f, 1f);
			case Side.Right: return new Vector2(1f, 0.5f);
			case Side.BottomRight: return new Vector2(1f, 0f);
			case Side.Bottom: return new Vector2(0.5f, 0f);
			default: return new Vector2(0.5f, 0.5f);
		}
	}
}
