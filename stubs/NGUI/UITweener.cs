// Stand-in for NGUI's UITweener: the base of the tweens. While enabled it moves its factor from 0
// to 1 (or back) over duration seconds of game time, after delay, eased by method, once, looping or
// ping-ponging; each step sets the tweened value through OnUpdate. A tween played once stops at
// its end and runs its onFinished delegates. While a tween played once runs, a coroutine waits it out,
// so that the frame loop counts it as work still due (as the iTween stand-in does).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public enum Style { Once, Loop, PingPong }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float delay = 0f;
	public float duration = 1f;
	public int tweenGroup = 0;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool mStarted;
	float mStartTime;
	float mFactor;
	bool mForward = true;

	float amountPerDelta
	{
		get { float a = duration > 0f ? 1f / duration : 1000f; return mForward ? a : -a; }
	}

	void OnEnable()
	{
		if (style == Style.Once) StartCoroutine(HoldUntilDone());
	}

	IEnumerator HoldUntilDone()
	{
		while (enabled && style == Style.Once)
		{
			float left = mStarted ? Mathf.Max(mStartTime - Time.time, 0f) + (mForward ? 1f - mFactor : mFactor) * duration : delay + duration;
			yield return new WaitForSeconds(Mathf.Max(left, 0.01f));
		}
	}

	void Update()
	{
		if (!mStarted)
		{
			mStarted = true;
			mStartTime = Time.time + delay;
		}
		if (Time.time < mStartTime) return;

		mFactor += amountPerDelta * Time.deltaTime;
		if (style == Style.Loop)
		{
			if (mFactor > 1f || mFactor < 0f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f) { mFactor = 1f - (mFactor - Mathf.Floor(mFactor)); mForward = !mForward; }
			else if (mFactor < 0f) { mFactor = -mFactor - Mathf.Floor(-mFactor); mForward = !mForward; }
		}

		if (style == Style.Once && (mFactor >= 1f || mFactor <= 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
		else Sample(mFactor, false);
	}

	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		switch (method)
		{
			case Method.EaseIn: val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val)); break;
			case Method.EaseOut: val = Mathf.Sin(0.5f * Mathf.PI * val); break;
			case Method.EaseInOut: val = val - Mathf.Sin(val * 2f * Mathf.PI) / (2f * Mathf.PI); break;
		}
		OnUpdate(val, isFinished);
	}

	public void PlayForward()
	{
		mForward = true;
		enabled = true;
	}

	/// <summary>Puts the tween back at its start (its end when playing backwards), delay included.</summary>
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mForward ? 0f : 1f;
		Sample(mFactor, false);
	}

	/// <summary>Makes the tween start from the value its target has now.</summary>
	public abstract void SetStartToCurrentValue();

	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>The tween of type T on the object (added when missing), restarted to run once over duration.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.mFactor = 0f;
		comp.mForward = true;
		comp.duration = duration;
		comp.style = Style.Once;
		comp.onFinished.Clear();
		comp.enabled = true;
		return comp;
	}
}
