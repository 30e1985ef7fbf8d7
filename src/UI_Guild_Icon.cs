using System;
using UnityEngine;

/// <summary>
/// A guild's emblem. Icon ids start at 1; an id below 1 shows the empty frame ("no icon chosen").
/// </summary>
public class UI_Guild_Icon : FeatureBase
{
	public const string UI_PATH = "Guild/UI_Guild_Icon";

	[SerializeField] private UISprite m_Icon;
	[SerializeField] private GameObject m_NoIcon;
	[SerializeField] private GameObject m_Selected;

	private Action<UI_Guild_Icon> m_OnClick;

	public int IconId { get; private set; }

	public static string GetSpriteName(int iconId)
	{
		return string.Format("gu_icon_{0:00}", iconId);
	}

	/// <summary>
	/// depth, when not 0, is the icon sprite's depth; a touchable icon reports taps to onClick.
	/// </summary>
	public void Open(int iconId, int depth = 0, bool isSelected = false, bool touchEnable = false, bool isGray = false, Action<UI_Guild_Icon> onClick = null)
	{
		IconId = iconId;
		m_OnClick = onClick;

		m_Icon.gameObject.SetActive(iconId > 0);
		m_NoIcon.SetActive(iconId <= 0);
		if (iconId > 0)
		{
			m_Icon.spriteName = GetSpriteName(iconId);
			m_Icon.color = isGray ? Color.gray : Color.white;
		}
		if (depth != 0)
		{
			m_Icon.depth = depth;
		}
		SetSelected(isSelected);

		BoxCollider box = GetComponent<BoxCollider>();
		if (box != null)
		{
			box.enabled = touchEnable;
		}
	}

	public void SetSelected(bool isSelected)
	{
		m_Selected.SetActive(isSelected);
	}

	private void OnClick()
	{
		if (m_OnClick != null)
		{
			m_OnClick(this);
		}
	}
}
