using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Small helpers shared by the whole game.
/// </summary>
public static class Util
{
	/// <summary>Float to int, cutting off the fraction (2.9 gives 2, -2.9 gives -2).</summary>
	public static int Ftoi(float value)
	{
		return (int)value;
	}

	/// <summary>Double to int, cutting off the fraction.</summary>
	public static int DtoI(double value)
	{
		return (int)value;
	}

	public static void GCCollect()
	{
		System.GC.Collect();
	}

	/// <summary>The name of an instance without the "(Clone)" that Instantiate adds.</summary>
	public static string GetWithoutClone(string name)
	{
		return name.Replace("(Clone)", string.Empty);
	}

	/// <summary>Quaternion.LookRotation that also takes a zero or straight up/down direction.</summary>
	public static Quaternion LookRotation(Vector3 forward)
	{
		if (forward == Vector3.zero)
		{
			return Quaternion.identity;
		}
		Vector3 up = Vector3.Cross(forward, Vector3.up) == Vector3.zero ? Vector3.forward : Vector3.up;
		return Quaternion.LookRotation(forward, up);
	}

	/// <summary>Puts the object and all below it on the named layer.</summary>
	public static void SetLayerInChildren(this Transform root, string layerName)
	{
		SetLayerInChildren(root, LayerMask.NameToLayer(layerName));
	}

	/// <summary>Puts the object and all below it on the layer of the number given.</summary>
	public static void SetLayerInChildren(Transform root, int layer)
	{
		foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
		{
			t.gameObject.layer = layer;
		}
	}

	/// <summary>Stops the tweens of the object (and of the objects below it).</summary>
	public static void RemoveiTween(GameObject go, bool includeChildren)
	{
		if (!includeChildren)
		{
			iTween.Stop(go);
			return;
		}
		foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
		{
			iTween.Stop(t.gameObject);
		}
	}

	/// <summary>Scrolls a clipped panel back: puts it at the position given with no clip offset.</summary>
	public static void ClearPanelScroll(UIPanel panel, Vector3 position)
	{
		foreach (SpringPanel spring in panel.GetComponents<SpringPanel>())
		{
			spring.enabled = false;
		}
		panel.transform.localPosition = position;
		panel.clipOffset = Vector2.zero;
	}

	/// <summary>A copy of the atlas drawn with another shader (the copy's object is new).</summary>
	public static UIAtlas CreateOtherShaderAtlas(UIAtlas source, Shader shader)
	{
		GameObject go = new GameObject(source.name + " " + shader.name);
		UIAtlas atlas = go.AddComponent<UIAtlas>();
		Material material = new Material(shader);
		if (source.spriteMaterial != null)
		{
			material.mainTexture = source.spriteMaterial.mainTexture;
		}
		atlas.spriteMaterial = material;
		atlas.spriteList = new List<UISpriteData>(source.spriteList);
		return atlas;
	}

	/// <summary>Text made safe to send in a URL or form (UTF-8 percent escapes).</summary>
	public static string Escape(string text)
	{
		return WWW.EscapeURL(text);
	}

	public static List<XorInt> IntArrayToXorIntList(int[] values)
	{
		List<XorInt> list = new List<XorInt>();
		foreach (int v in values)
		{
			list.Add((XorInt)v);
		}
		return list;
	}

	/// <summary>Plays a movie over the whole screen. This build has no movie player: nothing plays.</summary>
	public static void PlayFullScreenMovie(string movieName)
	{
	}
}
