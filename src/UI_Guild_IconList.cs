using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Picker of the guild emblems: a tap on an icon selects it, "Button (OK)" hands the selected id
/// to the caller and closes, "Button (Close)" closes without a choice.
/// </summary>
public class UI_Guild_IconList : FeatureBase
{
	public const string UI_PATH = "Guild/UI_Guild_IconList";

	/// <summary>
	/// Number of emblems to choose from (ids 1 to ICON_NUM).
	/// </summary>
	public const int ICON_NUM = 12;

	[SerializeField] private UIGrid m_Grid;

	private List<UI_Guild_Icon> m_Icons = new List<UI_Guild_Icon>();
	private Action<int> m_OnSelected;

	public int SelectedIconId { get; private set; }

	public void Open(int iconId, Action<int> onSelected)
	{
		SelectedIconId = iconId;
		m_OnSelected = onSelected;

		if (m_Icons.Count <= 0)
		{
			for (int id = 1; id <= ICON_NUM; id++)
			{
				UI_Guild_Icon icon = CNFeatureManager.I.AppendUI<UI_Guild_Icon>(UI_Guild_Icon.UI_PATH, m_Grid.transform);
				icon.name = string.Format("Icon {0:00}", id);
				m_Icons.Add(icon);
			}
		}
		foreach (UI_Guild_Icon icon in m_Icons)
		{
			int id = m_Icons.IndexOf(icon) + 1;
			icon.Open(id, 0, id == SelectedIconId, true, false, OnClickIcon);
		}
		m_Grid.Reposition();
		gameObject.SetActive(true);
	}

	private void OnClickIcon(UI_Guild_Icon clicked)
	{
		SelectedIconId = clicked.IconId;
		foreach (UI_Guild_Icon icon in m_Icons)
		{
			icon.SetSelected(icon.IconId == SelectedIconId);
		}
	}

	public void OnButton(GameObject obj)
	{
		switch (obj.name)
		{
			case "Button (OK)":
				if (m_OnSelected != null)
				{
					m_OnSelected(SelectedIconId);
				}
				Destroy(gameObject);
				break;
			case "Button (Close)":
				Destroy(gameObject);
				break;
		}
	}
}
