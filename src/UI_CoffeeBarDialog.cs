/*
 * A modal dialog that fills in a title and body, shows either one OK button or Yes/No buttons,
 * plays an open tween, and reports the chosen result to a one-shot callback after a close tween.
 * Open sets up the content and stores the callback in m_CompleteHandle. A button press goes
 * through OnButton to Close, which records the result, locks the buttons and plays the close
 * tween. OnCloseComplete hides the object and calls the stored handler. If Open is called while
 * the dialog is showing, it closes first and queues the new content behind the old handler.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class UI_CoffeeBarDialog : FeatureBase
{
    public const string UI_PATH = "Town/UI_CoffeeBarDialog";

    [SerializeField]
    private GameObject m_AnchorObject;

    [SerializeField]
    private UISprite m_SpriteBG;
	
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

    UITweener m_TweenOpen;
    UITweener m_TweenClose;

    private EventDelegate onCompleteOpen;
	
    public UILabel LabelTitle
    {
        get
        {
            return m_LabelTitle;
        }
    }
	
	public UILabel LabelBody
    {
        get
        {
            return m_LabelBody;
        }
    }

    void Awake()
    {
        // Index 0 is used as the open tween and index 1 as the close tween, so the anchor needs at
        // least two UITweener components in that order.
        UITweener[] tweens = m_AnchorObject.gameObject.GetComponents<UITweener>();
        m_TweenOpen = tweens[0];
        m_TweenClose = tweens[1];

        // The EventDelegate names the method by string, so renaming RefleshDrawCalls breaks the
        // open-finished refresh without a compile error.
        onCompleteOpen = new EventDelegate(this, "RefleshDrawCalls");
    }
    /// <summary>
    /// 对话框界面只做一次初始化
    /// </summary>
    public void Init()
    {
        gameObject.SetActive(false);
    }
    public bool IsEnable()
    {
        return gameObject.activeInHierarchy;
    }

    public void Open(Dialog.Type type, string title, string body, Action<Dialog.Result> onComplete = null)
    {
        // onOpen ignores its result argument, so it can be called directly or added to
        // m_CompleteHandle and run after an earlier close.
        Action<Dialog.Result> onOpen = delegate(Dialog.Result ret)
        {
            m_CompleteHandle = onComplete;
            m_Closing = false;
            m_LabelBody.text = body;
            m_LabelTitle.text = title;
            gameObject.SetActive(true);

            // Close disabled every button, so each open has to enable them again.
            m_ButtonOK.collider.enabled = m_ButtonOK.isEnabled = true;
            m_ButtonYes.collider.enabled = m_ButtonYes.isEnabled = true;
            m_ButtonNo.collider.enabled = m_ButtonNo.isEnabled = true;

            switch (type)
            {
                case Dialog.Type.YesNo:
                    m_ButtonOK.gameObject.SetActive(false);
                    m_ButtonYes.gameObject.SetActive(true);
                    m_ButtonNo.gameObject.SetActive(true);
                    break;
                case Dialog.Type.OK:
                // Any type other than YesNo shows the single OK button.
                default:
                    m_ButtonOK.gameObject.SetActive(true);
                    m_ButtonYes.gameObject.SetActive(false);
                    m_ButtonNo.gameObject.SetActive(false);
                    break;
            }

            m_TweenOpen.enabled = true;
            m_TweenOpen.ResetToBeginning();//初开必须使初开动画归位置，
            m_TweenOpen.PlayForward();

            // The same delegate instance is reused on every open, so this check stops it being
            // added to onFinished more than once.
            if (!m_TweenOpen.onFinished.Contains(onCompleteOpen))
            {
                m_TweenOpen.onFinished.Add(onCompleteOpen);
            }
        };

        //打开时检测是否正在关闭，不允许中途打断关闭
        if (IsEnable())
        {
            // Reopening while open: the current caller gets No first unless a close is already
            // running, any iTween named "dialog" is jumped to its end, and onOpen is chained onto
            // the old handler so the new content opens only after the close finishes.
            if (!m_Closing)
            {
                Close(Dialog.Result.No);
            }
            iTween.StopAndCompleteByName(m_AnchorObject.gameObject, "dialog");
            m_CompleteHandle += onOpen;
        }
        else
        {
            // The None argument is discarded by onOpen.
            onOpen(Dialog.Result.None);
        }
    }

    void RefleshDrawCalls()
    {
        // This gathers each distinct panel that owns a draw call of a child widget and forces that
        // panel to rebuild.
        List<UIPanel> panels = new List<UIPanel>();
        foreach (UIWidget widget in GetComponentsInChildren<UIWidget>())
        {
            // Widgets that have not been drawn yet have no draw call and are skipped.
            if (widget.drawCall == null) continue;
            if (!panels.Contains(widget.drawCall.panel))
            {
                panels.Add(widget.drawCall.panel);
            }
        }

        foreach (UIPanel panel in panels)
        {
            panel.Update();
            panel.SetDirty();
            panel.Refresh();
        }
    }

    public void OnOpenComplete()
    {
    }

    private Dialog.Result m_Result;
    private bool m_Closing;
    public Action<Dialog.Result> m_CompleteHandle;
 
    public void Close(Dialog.Result result)
    {
        m_Result = result;
        // m_Closing stays true until onOpen clears it, so a reopen during a close does not call
        // Close a second time.
        m_Closing = true;

        m_ButtonOK.collider.enabled = m_ButtonOK.isEnabled = false;
        m_ButtonYes.collider.enabled = m_ButtonYes.isEnabled = false;
        m_ButtonNo.collider.enabled = m_ButtonNo.isEnabled = false;

        m_TweenClose.enabled = true;
        m_TweenClose.ResetToBeginning();//初关 必须使初关动画归位置
        m_TweenClose.PlayForward();
    }

    public void OnCloseComplete()
    {
        gameObject.SetActive(false);

        if (m_CompleteHandle != null)
        {
            // The handler is cleared before it is invoked. When a reopen has chained the old
            // callback and onOpen, onOpen stores the new caller's callback, and clearing
            // afterwards would have erased it.
            Action<Dialog.Result> t = m_CompleteHandle;
            m_CompleteHandle = null;
            t(m_Result);
        }
    }

        public void OnButton(GameObject buttonObj)
    {
        // Buttons are matched by GameObject name. OK and Yes both close with Yes, and any other
        // name is ignored.
        switch (buttonObj.name)
        {
            case "Button OK":
                Close(Dialog.Result.Yes);
                break;
            case "Button Yes":
                Close(Dialog.Result.Yes);
                break;
            case "Button No":
                Close(Dialog.Result.No);
                break;
        }
    }
}
