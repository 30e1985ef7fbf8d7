using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 限界突破の詳細: the character's limit breaks done and possible, and one rune button for each
/// way to break the limit once more; a rune or cancel.
/// </summary>
public class UI_UnitEnhanceLimitBreakDetail : MonoBehaviour
{
	public Action m_OnClickCancel;
	public Action<UI_UnitEnhanceLimitBreakRuneButton> m_OnClickRune;

	[SerializeField] private UILabel m_LabelExceed;
	[SerializeField] private UIGrid m_Grid;
	[SerializeField] private GameObject m_ButtonCancel;

	private List<UI_UnitEnhanceLimitBreakRuneButton> m_Buttons = new List<UI_UnitEnhanceLimitBreakRuneButton>();

	public void Setup(UnitModel.Param unit, List<SkillTreeListModel.ExceedCost> costs)
	{
		m_LabelExceed.text = string.Format("{0}/{1}", (int)unit.Card.exceedCnt, (int)unit.Card.exceedMaxCnt);
		foreach (var button in m_Buttons)
		{
			Destroy(button.gameObject);
		}
		m_Buttons.Clear();
		// With every limit broken, no rune is offered.
		if (unit.Card.exceedCnt < unit.Card.exceedMaxCnt)
		{
			for (int i = 0; i < costs.Count; i++)
			{
				var go = Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceLimitBreakRuneButton")) as GameObject;
				go.name = "Rune " + i;
				go.transform.parent = m_Grid.transform;
				go.transform.localScale = Vector3.one;
				var button = go.GetComponent<UI_UnitEnhanceLimitBreakRuneButton>();
				button.Setup(costs[i]);
				button.m_OnClick = (b) =>
				{
					if (m_OnClickRune != null)
					{
						m_OnClickRune(b);
					}
				};
				m_Buttons.Add(button);
			}
		}
		m_Grid.Reposition();
		UIEventListener.Get(m_ButtonCancel).onClick = (go) => Close();
	}

	public void Close()
	{
		if (m_OnClickCancel != null)
		{
			m_OnClickCancel();
		}
	}
}
