// Stand-in for NGUI's NGUITools: the object and widget helpers the code calls.
using UnityEngine;

public static class NGUITools
{
	/// <summary>Volume of the UI sounds (none are played here).</summary>
	public static float soundVolume = 1f;

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	/// <summary>The first T on the object or above it (none is added where missing).</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			T[] comps = t.GetComponents<T>();
			if (comps.Length > 0) return comps[0];
		}
		return null;
	}

	/// <summary>Adds a child object holding a sprite of the atlas, drawn above the object's widgets.</summary>
	public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName)
	{
		int depth = -1;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true))
			depth = Mathf.Max(depth, w.depth);
		GameObject child = new GameObject("Sprite");
		child.layer = go.layer;
		Transform t = child.transform;
		t.parent = go.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		UISprite sprite = child.AddComponent<UISprite>();
		sprite.atlas = atlas;
		sprite.spriteName = spriteName;
		sprite.depth = depth + 1;
		return sprite;
	}

	/// <summary>Raises the depth of every widget and panel at and below the object.</summary>
	public static void AdjustDepth(GameObject go, int adjustment)
	{
		if (go == null) return;
		foreach (UIPanel p in go.GetComponentsInChildren<UIPanel>(true))
			p.depth += adjustment;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true))
			w.depth += adjustment;
	}
}
