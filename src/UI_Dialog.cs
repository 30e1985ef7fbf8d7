/*
 * Runs a modal message box with either an OK button or Yes and No buttons, opened and closed
 * through two tweens on the anchor object. Open fills the body text, chooses the buttons and plays
 * the open tween. A button press goes through OnButton to Close, which records the result, locks
 * the buttons and plays the close tween. OnCloseComplete then hides the box and passes the
 * recorded result to the stored callback.
 */
using live;
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_Dialog : MonoBehaviour
{
	[SerializeField]
	private GameObject m_AnchorObject;
	[SerializeField]
	private UISprite m_SpriteBG;
	[SerializeField]
	private UISprite m_SpriteTitleBG;
	[SerializeField]
	private UILabel m_LabelBody;
	[SerializeField]
	private UILabel m_LabelBodyEnc;
	[SerializeField]
	private UILabel m_LabelTitle;
	[SerializeField]
	private UIButton m_ButtonOK;
	[SerializeField]
	private UIButton m_ButtonYes;
	[SerializeField]
	private UIButton m_ButtonNo;
	private UITweener m_TweenOpen;
	private UITweener m_TweenClose;
	public Action<Dialog.Result> m_CompleteHandle;
	private Dialog.Result m_Result;
	/// <summary>
	/// True from Close until new content is applied, so an Open during a close does not start a
	/// second close.
	/// </summary>
	private bool m_Closing;
	private EventDelegate onCompleteOpen;
	/// <summary>
	/// Body label settings captured in Awake and restored by resetFontParam.
	/// </summary>
	private Color defaultColor;
	private int defaultSize;
	private Vector2 defaultSpacing;
	public UILabel LabelBody
	{
		get
		{
			return this.m_LabelBody;
		}
	}

	public UILabel LabelBodyEnc
	{
		get
		{
			return this.m_LabelBodyEnc;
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
		// The open tween must be the first UITweener on the anchor and the close tween the second;
		// component order alone decides which is which.
		UITweener[] tweens = this.m_AnchorObject.gameObject.GetComponents<UITweener>();
		this.m_TweenOpen = tweens[0];
		this.m_TweenClose = tweens[1];
		this.defaultColor = this.m_LabelBody.color;
		this.defaultSize = this.m_LabelBody.fontSize;
		this.defaultSpacing = new Vector2(this.m_LabelBody.spacingX, this.m_LabelBody.spacingY);
		// The delegate names RefleshDrawCalls by string, so renaming that method stops the refresh
		// after the open tween.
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

	public void Open(Dialog.Type type, string body, Action<Dialog.Result> onComplete = null, bool isEncoding = false)
	{
		Action<Dialog.Result> action = delegate(Dialog.Result ret)
		{
			this.m_CompleteHandle = onComplete;
			this.m_Closing = false;
			if (!isEncoding)
			{
				this.m_LabelBody.text = body;
				this.m_LabelBodyEnc.text = string.Empty;
			}
			else
			{
				this.m_LabelBody.text = string.Empty;
				this.m_LabelBodyEnc.text = body;
				// In encoding mode the plain label gets one blank line per body line, so it has as
				// many lines as the encoded label: a body of "a\nb" splits into 2 parts and gives
				// " \n \n".
				int lineCount = this.m_LabelBodyEnc.text.Split(new char[]
				{
					'\n'
				}).Length;
				for (int i = 0; i < lineCount; i++)
				{
					this.m_LabelBody.text += " \n";
				}
			}
			this.m_LabelBody.enabled = !isEncoding;
			this.m_LabelBodyEnc.enabled = isEncoding;
			this.m_SpriteTitleBG.gameObject.SetActive(false);
			base.gameObject.SetActive(true);
			// Buttons are switched back on here because Close leaves them disabled.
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
			// The refresh delegate is added only once, so repeated opens do not call it several
			// times.
			if (!this.m_TweenOpen.onFinished.Contains(this.onCompleteOpen))
			{
				this.m_TweenOpen.onFinished.Add(this.onCompleteOpen);
			}
		};
		// An open dialog is first closed with No, unless a close is already running; the new
		// content is chained after the old callback and runs when the close tween ends.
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

	/// <summary>
	/// Font changes apply only to the plain body label and last across later opens until
	/// resetFontParam is called.
	/// </summary>
	public void setFontColor(Color c)
	{
		this.m_LabelBody.color = c;
	}

	public void setFontSize(int size)
	{
		this.m_LabelBody.fontSize = size;
	}

	public void setFontSpaces(int x, int y)
	{
		this.m_LabelBody.spacingX = x;
		this.m_LabelBody.spacingY = y;
	}

	public void resetFontParam()
	{
		this.m_LabelBody.color = this.defaultColor;
		this.m_LabelBody.fontSize = this.defaultSize;
		this.m_LabelBody.spacingX = (int)this.defaultSpacing.x;
		this.m_LabelBody.spacingY = (int)this.defaultSpacing.y;
	}

	private void RefleshDrawCalls()
	{
		// Collects each distinct panel that draws one of this box's widgets, then forces it to
		// rebuild; widgets without a draw call are skipped.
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
		// Buttons are locked at once so further presses cannot change the recorded result while
		// the close tween plays.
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
			// The handle is cleared before it is invoked, so a callback that opens a new dialog
			// keeps the handle it stores.
			this.m_CompleteHandle = null;
			completeHandle(this.m_Result);
		}
	}

	public void OnButton(GameObject buttonObj)
	{
		string name = buttonObj.name;
		switch (name)
		{
		// OK and Yes both report Yes; a button with any other name does nothing.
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
