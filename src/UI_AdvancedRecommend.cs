/*
 * Shows a recommendation dialog with an opening tween and reports the player's choice through one
 * of two callbacks. Which callback is used depends on the Open overload called. Each Open clears
 * the other overload's callback, so OnButton can call both Close and CloseByBool and only the
 * callback from the latest Open fires.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_AdvancedRecommend : MonoBehaviour
{
	[SerializeField]
	private UITweener openTween;
	private EventDelegate onCompleteOpen;

	private System.Action callbackComplete;
	private System.Action<bool> callbackComplete_Force;

	void Awake()
	{
		// NGUI binds this delegate by method name, so renaming RefleshDrawCalls breaks it; Awake
		// must run before Open adds it to the tween.
		this.onCompleteOpen = new EventDelegate(this, "RefleshDrawCalls");
	}

	public void Open(System.Action onComplete)
	{
		this.callbackComplete = onComplete;
		this.callbackComplete_Force = null;
		this.openTween.enabled = true;
		this.openTween.ResetToBeginning();
		this.openTween.PlayForward();

		// The guard keeps repeated Opens from registering the redraw handler more than once.
		if (!this.openTween.onFinished.Contains(this.onCompleteOpen))
		{
			this.openTween.onFinished.Add(this.onCompleteOpen);
		}
	}
	public void Open(System.Action<bool> onComplete)
	{
		this.callbackComplete_Force = onComplete;
		this.callbackComplete = null;
		this.openTween.enabled = true;
		this.openTween.ResetToBeginning();
		this.openTween.PlayForward();

		if (!this.openTween.onFinished.Contains(this.onCompleteOpen))
		{
			this.openTween.onFinished.Add(this.onCompleteOpen);
		}
	}

	void RefleshDrawCalls()
	{
		// Collects each distinct panel that owns a draw call for a child widget, then forces it to
		// rebuild; widgets with no draw call yet are skipped.
		List<UIPanel> updatePanel = new List<UIPanel>();
		UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
		foreach (UIWidget widget in widgets)
		{
			if (widget.drawCall == null) continue;

			if (!updatePanel.Contains(widget.drawCall.panel))
			{
				updatePanel.Add(widget.drawCall.panel);
			}
		}
		foreach (UIPanel panel in updatePanel)
		{
			panel.Update();
			panel.SetDirty();
			panel.Refresh();
		}
	}

	public void OnOpenComplete()
	{
	}

	public void Close()
	{
		if (this.callbackComplete != null)
		{
			this.callbackComplete();
		}
	}
	public void CloseByBool(bool force)
	{
		if (this.callbackComplete_Force != null)
		{
			this.callbackComplete_Force(force);
		}
	}

	private void OnButton(GameObject buttonObject)
	{
		switch (buttonObject.name)
		{
			// Yes passes false and No passes true to the bool callback.
			case "ButtonYes":
				this.Close();
				this.CloseByBool(false);
				break;
			case "ButtonNo":
				this.Close();
				this.CloseByBool(true);
				break;
		}
	}
}
