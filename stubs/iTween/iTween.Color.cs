// Stands in for iTween's colour tweens (ColorTo, FadeFrom): the colours of the renderers' materials
// on the object and its children move over the tween's time. Part of the iTween stand-in (iTween.cs).
using System.Collections;
using UnityEngine;

public partial class iTween
{
	Renderer[] renderers;
	Color[] fromColors;
	Color[] toColors;

	public static void ColorTo(GameObject target, Hashtable args)
	{
		Launch(target, Clean(args), "color", "to");
	}

	public static void FadeFrom(GameObject target, float alpha, float time)
	{
		// The renderers' colours drop to the given alpha now and fade back to what they were.
		Renderer[] found = target.GetComponentsInChildren<Renderer>();
		Color[] originals = new Color[found.Length];
		for (int i = 0; i < found.Length; i++)
		{
			Color c = originals[i] = found[i].material.color;
			c.a = alpha;
			found[i].material.color = c;
		}
		Launch(target, Hash("time", time, "originals", originals), "color", "from");
	}

	partial void CaptureColors()
	{
		renderers = GetComponentsInChildren<Renderer>();
		fromColors = new Color[renderers.Length];
		toColors = new Color[renderers.Length];
		Color[] originals = args["originals"] as Color[];
		for (int i = 0; i < renderers.Length; i++)
		{
			fromColors[i] = renderers[i].material.color;
			toColors[i] = originals != null && i < originals.Length ? originals[i] : TargetColor(fromColors[i]);
		}
	}

	partial void ApplyColors(float e)
	{
		for (int i = 0; i < renderers.Length; i++)
		{
			if (renderers[i] != null)
			{
				renderers[i].material.color = LerpColor(fromColors[i], toColors[i], e);
			}
		}
	}

	Color TargetColor(Color start)
	{
		Color to = args["color"] is Color ? (Color)args["color"] : start;
		if (args.Contains("r")) to.r = ArgFloat("r", to.r);
		if (args.Contains("g")) to.g = ArgFloat("g", to.g);
		if (args.Contains("b")) to.b = ArgFloat("b", to.b);
		if (args.Contains("a")) to.a = ArgFloat("a", to.a);
		if (args.Contains("alpha")) to.a = ArgFloat("alpha", to.a);
		return to;
	}
}
