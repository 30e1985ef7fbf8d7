// Stand-in for NGUI's NGUIMath: the widget geometry helpers the code calls.
using UnityEngine;

public static class NGUIMath
{
	/// <summary>Share of a widget's size that lies left of and below the pivot.</summary>
	public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
	{
		Vector2 v = Vector2.zero;
		if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
		else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
		if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
		else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
		return v;
	}

	/// <summary>Box around the active widgets at and below t, in t's local space.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform t)
	{
		bool any = false;
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		foreach (UIWidget w in t.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled) continue;
			Vector4 d = w.drawingDimensions;
			foreach (Vector3 corner in new[] { new Vector3(d.x, d.y, 0f), new Vector3(d.x, d.w, 0f),
				new Vector3(d.z, d.y, 0f), new Vector3(d.z, d.w, 0f) })
			{
				Vector3 p = t.InverseTransformPoint(w.transform.TransformPoint(corner));
				if (any) b.Encapsulate(p);
				else { b = new Bounds(p, Vector3.zero); any = true; }
			}
		}
		return b;
	}

	/// <summary>Moves the widget's left, bottom, right and top edges by the given amounts, keeping
	/// its pivot where it belongs on the new rectangle.</summary>
	public static void AdjustWidget(UIWidget w, float left, float bottom, float right, float top)
	{
		Vector4 d = w.drawingDimensions;
		float x0 = d.x + left, y0 = d.y + bottom, x1 = d.z + right, y1 = d.w + top;
		Vector2 po = w.pivotOffset;
		Vector3 move = new Vector3(Mathf.Lerp(x0, x1, po.x), Mathf.Lerp(y0, y1, po.y), 0f);
		Transform t = w.transform;
		t.localPosition += t.localRotation * Vector3.Scale(t.localScale, move);
		w.width = Mathf.RoundToInt(x1 - x0);
		w.height = Mathf.RoundToInt(y1 - y0);
	}
}
