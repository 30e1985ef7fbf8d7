// Stand-in for NGUI's TweenPosition: tweens the object's local position from one point to another.
using UnityEngine;

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	Vector3 value
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	public override void SetStartToCurrentValue() { from = value; }

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from * (1f - factor) + to * factor;
	}
}
