// Stand-in for NGUI's TweenColor: tweens the colour of the object's widget.
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	UIWidget mWidget;

	Color value
	{
		get { UIWidget w = Widget(); return w != null ? w.color : Color.white; }
		set { UIWidget w = Widget(); if (w != null) w.color = value; }
	}

	UIWidget Widget()
	{
		if (mWidget == null) mWidget = GetComponent<UIWidget>();
		return mWidget;
	}

	public override void SetStartToCurrentValue() { from = value; }

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Color.Lerp(from, to, factor);
	}

	/// <summary>Tints the object from its present colour to the given one over duration.</summary>
	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = UITweener.Begin<TweenColor>(go, duration);
		comp.from = comp.value;
		comp.to = color;
		return comp;
	}
}
