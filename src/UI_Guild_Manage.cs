/*
 * Runs a guild management dialog that slides in and out with two tweens on an anchor object and
 * passes its apply and setting button clicks to the home page that opened it. The buttons are
 * switched on in Open and off in Close. If Open is called while the dialog is visible, it starts
 * closing instead and chains the setup onto m_CompleteHandle. That setup then runs when
 * OnCloseComplete hides the dialog.
 */
using UnityEngine;

public class UI_Guild_Manage : FeatureBase
{
	public const string UI_PATH = "Guild/UI_Guild_Manage";

	[SerializeField]
	private GameObject m_AnchorObject;

	[SerializeField]
	private UIButton m_ApplyButton;

	[SerializeField]
	private UIButton m_SettingButton;

	[SerializeField]
	private UILabel m_BadgeLabel;

	public GameObject m_ColliderBg;

	private UITweener m_TweenOpen;

	private UITweener m_TweenClose;

	private EventDelegate m_OnCompleteOpen;

	public System.Action m_CompleteHandle;

	private UI_Guild_HomePage m_HomePageParent;

	private void Awake()
	{
		UITweener[] tweens = m_AnchorObject.gameObject.GetComponents<UITweener>();
		// Expects at least two UITweener components on the anchor: the first in component order
		// opens, the second closes.
		m_TweenOpen = tweens[0];
		m_TweenClose = tweens[1];
		m_OnCompleteOpen = new EventDelegate(this, "RefleshDrawCalls");
		base.name = "Anchor (ManageDialog)";
	}

	public void Open(UI_Guild_HomePage parent, int badge, bool showCollider = false, System.Action onComplete = null)
	{
		System.Action action = delegate
		{
			m_CompleteHandle = onComplete;
			m_BadgeLabel.transform.parent.gameObject.SetActive(badge > 0);
			m_BadgeLabel.text = badge.ToString();
			m_ColliderBg.SetActive(showCollider);
			m_HomePageParent = parent;
			base.gameObject.SetActive(true);
			m_ApplyButton.isEnabled = m_ApplyButton.collider.enabled = true;
			m_SettingButton.isEnabled = m_SettingButton.collider.enabled = true;
			m_TweenOpen.enabled = true;
			m_TweenOpen.ResetToBeginning();
			m_TweenOpen.PlayForward();
			// The check stops repeated opens from attaching the draw-call refresh to the open
			// tween more than once.
			if (!m_TweenOpen.onFinished.Contains(m_OnCompleteOpen))
			{
				m_TweenOpen.onFinished.Add(m_OnCompleteOpen);
			}
		};
		if (IsEnable())
		{
			Close();
			iTween.StopAndCompleteByName(m_AnchorObject.gameObject, "dialog");
			// Combine appends to any handle that is already pending, so an earlier onComplete
			// still runs before the reopen.
			m_CompleteHandle = (System.Action)System.Delegate.Combine(m_CompleteHandle, action);
			return;
		}
		action();
	}

	public void OnButton(GameObject obj)
	{
		switch (obj.name)
		{
		case "Button (Close)":
			Close();
			break;
		case "Button (apply)":
			m_HomePageParent.OpenApplicationDialog();
			break;
		case "Button (setting)":
			m_HomePageParent.OpenSettingDialog();
			break;
		}
	}

	public void Init()
	{
		base.gameObject.SetActive(false);
	}

	public bool IsEnable()
	{
		return base.gameObject.activeInHierarchy;
	}

	private void RefleshDrawCalls()
	{
		// Gathers distinct panels so that a panel shared by many widgets is refreshed only once.
		System.Collections.Generic.List<UIPanel> panels = new System.Collections.Generic.List<UIPanel>();
		UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
		foreach (UIWidget widget in widgets)
		{
			if (!(widget.drawCall == null) && !panels.Contains(widget.drawCall.panel))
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

	public void OnCloseComplete()
	{
		base.gameObject.SetActive(false);
		System.Action handle = m_CompleteHandle;
		// The handle is cleared before it is invoked, so a chained reopen can store its own
		// onComplete without it being wiped.
		m_CompleteHandle = null;
		if (handle != null)
		{
			handle();
		}
	}

	public void Close()
	{
		// Turning off both the buttons and their colliders blocks clicks while the close tween
		// plays.
		m_ApplyButton.isEnabled = m_ApplyButton.collider.enabled = false;
		m_SettingButton.isEnabled = m_SettingButton.collider.enabled = false;
		m_TweenClose.enabled = true;
		m_TweenClose.ResetToBeginning();
		m_TweenClose.PlayForward();
	}

	public void SetBadge(int badgeNum)
	{
		// The badge is hidden for zero or negative counts, but the label text is still updated.
		m_BadgeLabel.transform.parent.gameObject.SetActive(badgeNum > 0);
		m_BadgeLabel.text = badgeNum.ToString();
	}
}
