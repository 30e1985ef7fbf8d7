// Stand-in for NGUI's UIButtonColor: tints the widget of tweenTarget while the button is pressed
// and when it is disabled, back to its own colour otherwise.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public GameObject tweenTarget;
	public Color hover = new Color(0.88f, 0.88f, 0.88f, 1f);
	public Color pressed = new Color(0.72f, 0.72f, 0.72f, 1f);
	public Color disabledColor = Color.grey;
	public float duration = 0.2f;

	Color mDefaultColor;
	bool mInitDone;

	/// <summary>The target's own colour, taken from its widget the first time it is needed.</summary>
	public Color defaultColor
	{
		get { Init(); return mDefaultColor; }
		set { mInitDone = true; mDefaultColor = value; }
	}

	void Init()
	{
		if (mInitDone) return;
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget w = tweenTarget.GetComponent<UIWidget>();
		mDefaultColor = w != null ? w.color : Color.white;
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (!enabled) return;
		Init();
		TweenColor.Begin(tweenTarget, duration, isPressed ? pressed : mDefaultColor);
	}

	/// <summary>Shows the enabled or the disabled colour, at once or over the duration.</summary>
	public void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		Init();
		Color c = shouldBeEnabled ? mDefaultColor : disabledColor;
		if (!immediate)
		{
			TweenColor.Begin(tweenTarget, duration, c);
			return;
		}
		TweenColor tc = tweenTarget.GetComponent<TweenColor>();
		if (tc != null) tc.enabled = false;
		UIWidget w = tweenTarget.GetComponent<UIWidget>();
		if (w != null) w.color = c;
	}
}
