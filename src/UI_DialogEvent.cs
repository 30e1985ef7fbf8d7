/*
 * Runs an event-styled message box that works like the plain dialog but can switch between three
 * backgrounds. Open sets the body text, resets its colour, picks the background from windowType,
 * chooses OK or Yes and No buttons and plays the open tween. Close records the result, locks the
 * buttons and plays the close tween, and OnCloseComplete hides the box and hands the result to the
 * stored callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using live;

public class UI_DialogEvent : MonoBehaviour
{
	[SerializeField]
	private GameObject m_AnchorObject;
	[SerializeField]
	private UISprite m_SpriteBG;
	[SerializeField]
	private UISprite m_SpriteBG2;
	[SerializeField]
	private UISprite m_SpriteBG3;
	[SerializeField]
	private UISprite m_SpriteTitleBG;
	[SerializeField]
	private UILabel m_LabelBody;
	[SerializeField]
	private UILabel m_LabelTitle;
	[SerializeField]
	private UIButton m_ButtonOK;
	[SerializeField]
	private UIButton m_ButtonYes;
	[SerializeField]
	private UIButton m_ButtonNo;
	/// <summary>
	/// The first colour is applied on every open; the second replaces it only for window type 2.
	/// </summary>
	private static readonly Color DEFAULT_FONT_COLOR = new Color(0.47058824f, 0.32156864f, 0.22745098f, 1f);
	private static readonly Color DUG2_FONT_COLOR = new Color(0.5372549f, 1f, 0f, 1f);
	private UITweener m_TweenOpen;
	private UITweener m_TweenClose;
	public Action<Dialog.Result> m_CompleteHandle;
	private Dialog.Result m_Result;
	/// <summary>
	/// Set by Close and cleared when new content is applied; it keeps a second Open from starting
	/// another close.
	/// </summary>
	private bool m_Closing;
	private EventDelegate onCompleteOpen;
	public UILabel LabelBody
	{
		get
		{
			return this.m_LabelBody;
		}
	}

	public UITweener TweenClose
	{
		get
		{
			return this.m_TweenClose;
		}
	}

	private void Awake()
	{
		// The first UITweener on the anchor is taken as the open tween and the second as the close
		// tween, so their component order matters.
		UITweener[] tweens = this.m_AnchorObject.gameObject.GetComponents<UITweener>();
		this.m_TweenOpen = tweens[0];
		this.m_TweenClose = tweens[1];
		// Refers to RefleshDrawCalls by name and is attached to the open tween's finish list.
		this.onCompleteOpen = new EventDelegate(this, "RefleshDrawCalls");
	}

	public void Init()
	{
		base.gameObject.SetActive(false);
	}

	public bool IsEnable()
	{
		return base.gameObject.activeInHierarchy;
	}

	public void Open(Dialog.Type type, string body, Action<Dialog.Result> onComplete = null, int windowType = 0)
	{
		Action<Dialog.Result> action = delegate(Dialog.Result ret)
		{
			this.m_CompleteHandle = onComplete;
			this.m_Closing = false;
			this.m_LabelBody.text = body;
			// The colour is reset on every open so window type 2's colour does not carry into the
			// next box.
			this.m_LabelBody.color = UI_DialogEvent.DEFAULT_FONT_COLOR;
			this.m_SpriteTitleBG.gameObject.SetActive(false);
			base.gameObject.SetActive(true);
			// Type 0 and any unknown value show the first background, 1 the second and 2 the
			// third.
			switch (windowType)
			{
			case 0:
				this.m_SpriteBG.gameObject.SetActive(true);
				this.m_SpriteBG2.gameObject.SetActive(false);
				this.m_SpriteBG3.gameObject.SetActive(false);
				break;
			case 1:
				this.m_SpriteBG.gameObject.SetActive(false);
				this.m_SpriteBG2.gameObject.SetActive(true);
				this.m_SpriteBG3.gameObject.SetActive(false);
				break;
			case 2:
				this.m_SpriteBG.gameObject.SetActive(false);
				this.m_SpriteBG2.gameObject.SetActive(false);
				this.m_SpriteBG3.gameObject.SetActive(true);
				this.m_LabelBody.color = UI_DialogEvent.DUG2_FONT_COLOR;
				break;
			default:
				this.m_SpriteBG.gameObject.SetActive(true);
				this.m_SpriteBG2.gameObject.SetActive(false);
				this.m_SpriteBG3.gameObject.SetActive(false);
				break;
			}
			// Buttons are enabled again because Close disabled them.
			this.m_ButtonOK.collider.enabled = (this.m_ButtonOK.isEnabled = true);
			this.m_ButtonYes.collider.enabled = (this.m_ButtonYes.isEnabled = true);
			this.m_ButtonNo.collider.enabled = (this.m_ButtonNo.isEnabled = true);
			switch (type)
			{
			case Dialog.Type.YesNo:
				this.m_ButtonOK.gameObject.SetActive(false);
				this.m_ButtonYes.gameObject.SetActive(true);
				this.m_ButtonNo.gameObject.SetActive(true);
				break;
			case Dialog.Type.OK:
			default:
				this.m_ButtonOK.gameObject.SetActive(true);
				this.m_ButtonYes.gameObject.SetActive(false);
				this.m_ButtonNo.gameObject.SetActive(false);
				break;
			}
			this.m_TweenOpen.enabled = true;
			this.m_TweenOpen.ResetToBeginning();
			this.m_TweenOpen.PlayForward();
			// Added only once, so repeated opens do not stack the refresh call.
			if (!this.m_TweenOpen.onFinished.Contains(this.onCompleteOpen))
			{
				this.m_TweenOpen.onFinished.Add(this.onCompleteOpen);
			}
		};
		// When a dialog is already visible it is closed with No, unless a close is already
		// running, and this open runs in that close's callback chain.
		if (this.IsEnable())
		{
			if (!this.m_Closing)
			{
				this.Close(Dialog.Result.No);
			}
			iTween.StopAndCompleteByName(this.m_AnchorObject.gameObject, "dialog");
			this.m_CompleteHandle = (Action<Dialog.Result>)Delegate.Combine(this.m_CompleteHandle, action);
			return;
		}
		action(Dialog.Result.None);
	}

	private void RefleshDrawCalls()
	{
		// Each distinct panel drawing one of this box's widgets is rebuilt once; widgets without a
		// draw call are skipped.
		List<UIPanel> panels = new List<UIPanel>();
		UIWidget[] widgets = base.GetComponentsInChildren<UIWidget>();
		for (int i = 0; i < widgets.Length; i++)
		{
			UIWidget widget = widgets[i];
			if (!(widget.drawCall == null))
			{
				if (!panels.Contains(widget.drawCall.panel))
				{
					panels.Add(widget.drawCall.panel);
				}
			}
		}
		using (List<UIPanel>.Enumerator enumerator = panels.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				UIPanel panel = enumerator.Current;
				panel.Update();
				panel.SetDirty();
				panel.Refresh();
			}
		}
	}

	public void OnOpenComplete()
	{
	}

	public void Close(Dialog.Result result)
	{
		this.m_Result = result;
		this.m_Closing = true;
		// Buttons are locked so the recorded result cannot change while the close tween plays.
		this.m_ButtonOK.collider.enabled = (this.m_ButtonOK.isEnabled = false);
		this.m_ButtonYes.collider.enabled = (this.m_ButtonYes.isEnabled = false);
		this.m_ButtonNo.collider.enabled = (this.m_ButtonNo.isEnabled = false);
		this.m_TweenClose.enabled = true;
		this.m_TweenClose.ResetToBeginning();
		this.m_TweenClose.PlayForward();
	}

	public void OnCloseComplete()
	{
		base.gameObject.SetActive(false);
		if (this.m_CompleteHandle != null)
		{
			Action<Dialog.Result> completeHandle = this.m_CompleteHandle;
			// Clearing before the call lets a callback that opens another box keep the handle it
			// stores.
			this.m_CompleteHandle = null;
			completeHandle(this.m_Result);
		}
	}

	public void OnButton(GameObject buttonObj)
	{
		string name = buttonObj.name;
		switch (name)
		{
		// OK and Yes both report Yes; any other button name is ignored.
		case "Button OK":
			this.Close(Dialog.Result.Yes);
			break;
		case "Button Yes":
			this.Close(Dialog.Result.Yes);
			break;
		case "Button No":
			this.Close(Dialog.Result.No);
			break;
		}
	}
}
