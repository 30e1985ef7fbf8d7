using System.Collections;
using UnityEngine;

/// <summary>
/// Screen transitions over the common UI's fade texture: FadeOut/ColorOut cover the screen (alpha
/// 0 to 1), FadeIn/ColorIn uncover it, each over a time in seconds of game time (at least a frame),
/// then call back.
/// Touches are blocked by the fade collider while a fade runs and while the screen is covered. A new
/// fade replaces the one running, from the alpha reached.
/// </summary>
public class TransitionManager : Singleton<TransitionManager>
{
	public class TransitionInfo
	{
		public float time;
		/// <summary>Shows a hint window while the screen is covered.</summary>
		public bool isShowHint;
		public System.Action onComplete;
	}

	private int m_FadeId;

	/// <summary>The plane that shows the captured screen while it slides away.</summary>
	public UITexture crossFadePlane
	{
		get { return CommonUI != null ? CommonUI.CrossFadeTexture : null; }
	}

	private UI_Common CommonUI
	{
		get { return Singleton<UIManager>.IsValid() ? Singleton<UIManager>.I.CommonUI : null; }
	}

	private float Alpha
	{
		get
		{
			UI_Common common = CommonUI;
			return common != null && common.FadeTexture != null && common.FadeTexture.gameObject.activeInHierarchy ? common.FadeTexture.alpha : 0f;
		}
		set
		{
			UI_Common common = CommonUI;
			if (common == null || common.FadeTexture == null) return;
			common.FadeTexture.alpha = value;
			SetActiveUpTo(common.FadeTexture.transform, common.transform, value > 0f);
		}
	}

	// The fade texture (and what holds it, below the common UI) shows only while it covers something.
	private static void SetActiveUpTo(Transform t, Transform root, bool active)
	{
		t.gameObject.SetActive(active);
		if (!active) return;
		for (Transform p = t.parent; p != null && p != root; p = p.parent)
		{
			p.gameObject.SetActive(true);
		}
	}

	private void BlockTouch(bool block)
	{
		UI_Common common = CommonUI;
		if (common != null && common.FadeCollider != null)
		{
			common.FadeCollider.gameObject.SetActive(block);
		}
	}

	public void FadeOut(float delay, float time, System.Action onStart = null, System.Action onComplete = null)
	{
		Fade(1f, delay, time, false, onStart, onComplete);
	}

	public void FadeIn(float delay, float time, System.Action onStart = null, System.Action onComplete = null)
	{
		Fade(0f, delay, time, false, onStart, onComplete);
	}

	public void ColorOut(TransitionInfo info)
	{
		Fade(1f, 0f, info.time, info.isShowHint, null, info.onComplete);
	}

	public void ColorIn(TransitionInfo info)
	{
		Fade(0f, 0f, info.time, false, null, info.onComplete);
	}

	private void Fade(float to, float delay, float time, bool isShowHint, System.Action onStart, System.Action onComplete)
	{
		m_FadeId++;
		BlockTouch(true);
		StartCoroutine(FadeRoutine(m_FadeId, to, delay, time, isShowHint, onStart, onComplete));
	}

	private IEnumerator FadeRoutine(int id, float to, float delay, float time, bool isShowHint, System.Action onStart, System.Action onComplete)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
			if (id != m_FadeId) yield break;
		}
		if (onStart != null) onStart();
		if (to <= 0f && CommonUI != null)
		{
			CommonUI.ShowHintWindow(false);
		}

		// Even a fade of no time ends on a later frame, so a caller may go on setting up after asking.
		float from = Alpha;
		float t = 0f;
		do
		{
			Alpha = time > 0f ? Mathf.Lerp(from, to, t / time) : to;
			yield return null;
			if (id != m_FadeId) yield break;
			t += Time.deltaTime;
		}
		while (t < time);
		Alpha = to;
		BlockTouch(to > 0f);
		if (isShowHint && CommonUI != null)
		{
			CommonUI.ShowHintWindow(true);
		}
		if (onComplete != null) onComplete();
	}

	/// <summary>Takes the picture of the screen that the cross fade plane shows.</summary>
	public void CaptureCrossFade()
	{
		UITexture plane = crossFadePlane;
		if (plane == null) return;
		plane.mainTexture = new Texture2D(Screen.width, Screen.height);
	}

	/// <summary>Shows the captured screen and slides it away in the direction given, then hides it.</summary>
	public void EnableCrossFadePlane(Vector3 direction)
	{
		UITexture plane = crossFadePlane;
		if (plane == null) return;
		plane.transform.localPosition = Vector3.zero;
		plane.gameObject.SetActive(true);
		StartCoroutine(CrossFadeRoutine(plane, direction));
	}

	private IEnumerator CrossFadeRoutine(UITexture plane, Vector3 direction)
	{
		const float time = 0.5f;
		Vector3 end = new Vector3(direction.x * Screen.width, direction.y * Screen.height, 0f);
		for (float t = 0f; t < time && plane != null; t += Time.deltaTime)
		{
			plane.transform.localPosition = Vector3.Lerp(Vector3.zero, end, t / time);
			yield return null;
		}
		if (plane != null)
		{
			plane.gameObject.SetActive(false);
			plane.mainTexture = null;
		}
	}
}
