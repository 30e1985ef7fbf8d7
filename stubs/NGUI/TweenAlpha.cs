// Stand-in for NGUI's TweenAlpha: tweens the alpha of the object's widget or panel.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIRect mRect;

	float value
	{
		get { UIRect r = Rect(); return r != null ? r.alpha : 1f; }
		set { UIRect r = Rect(); if (r != null) r.alpha = value; }
	}

	UIRect Rect()
	{
		if (mRect == null) mRect = GetComponent<UIRect>();
		return mRect;
	}

	public override void SetStartToCurrentValue() { from = value; }

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}

	/// <summary>Fades the object from its present alpha to the given one over duration.</summary>
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		return comp;
	}
}
