/*
 * Shows a guild message dialog with either an OK button or Yes/No buttons, animates it in and out
 * with two tweens on the anchor, and hands the chosen result to a callback. Open fills the labels,
 * picks the visible buttons and plays the open tween. A button press calls Close, which stores the
 * result, locks the buttons and plays the close tween. OnCloseComplete then hides the dialog and
 * invokes the stored handler once. m_CompleteHandle and m_Closing carry state between these steps
 * and let a new Open wait for a running close.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using App;
using App.Network;
public class UI_Guild_Dialog : FeatureBase
{
	public const string UI_PATH = "Guild/UI_Guild_Dialog";

	#region UI
	[SerializeField] private GameObject m_AnchorObject;
	[SerializeField] private UISprite m_SpriteBG;
	[SerializeField] private UILabel m_LabelBody;
	[SerializeField] private UILabel m_LabelTitle;
	[SerializeField] private UIButton m_ButtonOK;
	[SerializeField] private UIButton m_ButtonYes;
	[SerializeField] private UIButton m_ButtonNo;
	#endregion
	private UITweener m_TweenOpen;
	private UITweener m_TweenClose;
	public Action<Dialog.Result> m_CompleteHandle;
	private Dialog.Result m_Result;
	private bool m_Closing;
	public UILabel LabelTitle
	{
		get { return m_LabelTitle; }
	}

	public UILabel LabelBody
	{
		get { return m_LabelBody; }
	}

	EventDelegate onCompleteOpen;
	#region Unity標準メソッド

	private void Awake()
	{
		// The anchor needs at least two UITweener components: the first is used as the open tween
		// and the second as the close tween.
		var tweens = m_AnchorObject.gameObject.GetComponents<UITweener>();
		this.m_TweenOpen = tweens[ 0 ];
		this.m_TweenClose = tweens[ 1 ];

		// Key bindings stay off until OnOpenComplete turns on those of the visible buttons.
		m_ButtonYes.GetComponent<UIKeyBinding>().enabled = false;
		m_ButtonNo.GetComponent<UIKeyBinding>().enabled = false;
		m_ButtonOK.GetComponent<UIKeyBinding>().enabled = false;
		// The delegate is bound by method name, so renaming RefleshDrawCalls breaks it.
		onCompleteOpen = new EventDelegate(this, "RefleshDrawCalls");
	}
	#endregion

	public void Init()
	{
		this.gameObject.SetActive(false);
	}




	public bool IsEnable()
	{
		return gameObject.activeInHierarchy;
	}


	/// <summary>
	/// Four error codes map to three messages, and any other code shows the unknown-error text
	/// inside a colour tag; the title is empty and there is no callback.
	/// </summary>
	public void OpenWithError(App.Network.Error err)
	{
		switch (err)
		{
			case App.Network.Error.ERR_GUILD_ANNOUNCEMENT_TOO_LONG:
				{
					Open(Dialog.Type.OK, string.Empty, string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_ERROR_4)));
				}
				break;
			case App.Network.Error.ERR_GUILD_USER_NO_AUTHORITY:
				{
					Open(Dialog.Type.OK, string.Empty, string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_ERROR_5)));
				}
				break;
			case App.Network.Error.ERR_GUILD_INVALID_CHARA:
			case App.Network.Error.ERR_NAME_NGWORD:
				{
					Open(Dialog.Type.OK, string.Empty, string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_ERROR_6)));
				}
				break;
			default:
				{
					Open(Dialog.Type.OK, string.Empty, string.Format("[5e3a26]{0}[-]", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_UNKNOWN)));
				}
				break;
		}
	}

	public void Open(Dialog.Type type, string title, string body, Action<Dialog.Result> onComplete = null)
	{
		// The steps are wrapped in a closure so they can run now or later as part of the handler
		// chain; the result argument is ignored.
		Action<Dialog.Result> openProcess = delegate (Dialog.Result ret)
		{
			this.m_CompleteHandle = onComplete;
			m_Closing = false;
			this.m_LabelBody.text = body;
			this.m_LabelTitle.text = title;

			this.gameObject.SetActive(true);
			// Close disables the buttons and their colliders, so each open turns them back on.
			m_ButtonOK.collider.enabled =
				m_ButtonOK.isEnabled = true;
			m_ButtonYes.collider.enabled =
				m_ButtonYes.isEnabled = true;
			m_ButtonNo.collider.enabled =
				m_ButtonNo.isEnabled = true;

			switch (type)
			{
				case Dialog.Type.OK:
					{
						m_ButtonOK.gameObject.SetActive(true);
						m_ButtonYes.gameObject.SetActive(false);
						m_ButtonNo.gameObject.SetActive(false);
					}
					break;

				case Dialog.Type.YesNo:
					{
						m_ButtonOK.gameObject.SetActive(false);
						m_ButtonYes.gameObject.SetActive(true);
						m_ButtonNo.gameObject.SetActive(true);
					}
					break;

				// Any other type uses the OK layout.
				default:
					{
						m_ButtonOK.gameObject.SetActive(true);
						m_ButtonYes.gameObject.SetActive(false);
						m_ButtonNo.gameObject.SetActive(false);
					}
					break;
			}
			m_TweenOpen.enabled = true;
			m_TweenOpen.ResetToBeginning();
			m_TweenOpen.PlayForward();
			// The tween is reused, so this check keeps repeated opens from adding the refresh
			// delegate more than once.
			if (!m_TweenOpen.onFinished.Contains(this.onCompleteOpen))
			{
				m_TweenOpen.onFinished.Add(this.onCompleteOpen);
			}
		};

		if (IsEnable())
		{
			if (!m_Closing)
			{
				Close(Dialog.Result.No);
			}
			iTween.StopAndCompleteByName(m_AnchorObject.gameObject, "dialog");
			// Reopening while visible chains the new open onto the current handler, so the
			// previous caller gets No first, unless a close is already running, and the new
			// dialog only appears after the close finishes.
			m_CompleteHandle += openProcess;
		}
		else
		{
			openProcess(Dialog.Result.None);
		}
	}

	/// <summary>
	/// Gathers each distinct panel that draws a child widget, skipping widgets with no draw call,
	/// and forces every one of those panels to rebuild.
	/// </summary>
	private void RefleshDrawCalls()
	{
		var panels = new List<UIPanel>();
		foreach (var widget in this.GetComponentsInChildren<UIWidget>())
		{
			if (widget.drawCall == null)
			{
				continue;
			}
			if (!panels.Contains(widget.drawCall.panel))
			{
				panels.Add(widget.drawCall.panel);
			}
		}
		foreach (var panel in panels)
		{
			panel.Update();
			panel.SetDirty();
			panel.Refresh();
		}
	}

	public void OnOpenComplete()
	{
		m_ButtonYes.GetComponent<UIKeyBinding>().enabled = false;
		// The Yes binding stays off even in the Yes/No layout; only the No and OK bindings follow
		// whether the button is shown.
		m_ButtonNo.GetComponent<UIKeyBinding>().enabled = m_ButtonNo.gameObject.activeSelf;
		m_ButtonOK.GetComponent<UIKeyBinding>().enabled = m_ButtonOK.gameObject.activeSelf;
	}

	/// <summary>
	/// 終了
	/// </summary>
	public void Close(Dialog.Result result)
	{
		this.m_Result = result;
		// A later Open checks this flag so it does not start a second close over this one.
		m_Closing = true;
		m_ButtonOK.collider.enabled =
			m_ButtonOK.isEnabled = false;
		m_ButtonYes.collider.enabled =
			m_ButtonYes.isEnabled = false;
		m_ButtonNo.collider.enabled =
			m_ButtonNo.isEnabled = false;

		this.m_TweenClose.enabled = true;
		m_TweenClose.ResetToBeginning();
		m_TweenClose.PlayForward();
	}


	public void OnCloseComplete()
	{
		this.gameObject.SetActive(false);
		m_ButtonYes.GetComponent<UIKeyBinding>().enabled = false;
		m_ButtonNo.GetComponent<UIKeyBinding>().enabled = false;
		m_ButtonOK.GetComponent<UIKeyBinding>().enabled = false;
		if (this.m_CompleteHandle != null)
		{
			// The handler is cleared before it is called because a chained openProcess runs inside
			// the call and stores the next caller's handler, which clearing afterwards would
			// erase.
			Action<Dialog.Result> action = this.m_CompleteHandle;
			this.m_CompleteHandle = null;
			action(this.m_Result);
		}
	}

	public void OnButton(GameObject buttonObj)
	{
		// Buttons are matched by GameObject name: OK and Yes both give Yes, and unknown names are
		// ignored.
		switch (buttonObj.name)
		{
			case "Button(OK)":
			case "Button(Yes)":
				{
					this.Close(Dialog.Result.Yes);
				}
				break;
			case "Button(No)":
				{
					this.Close(Dialog.Result.No);
				}
				break;
		}
	}
}
