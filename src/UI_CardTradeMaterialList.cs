using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// カード交換の素材一覧: the characters and items that may be given, one row each. Taps pick up to
/// MaterialCount of them; decide hands the picks on, back hands on none.
/// </summary>
public class UI_CardTradeMaterialList : MonoBehaviour
{
	public int MaterialCount = 1;

	[SerializeField] private UIGrid m_Grid;
	[SerializeField] private UILabel m_LabelSelectCount;
	[SerializeField] private GameObject m_ButtonDecide;
	[SerializeField] private GameObject m_ButtonBack;

	private List<CardTradeMaterial> m_Candidates = new List<CardTradeMaterial>();
	private List<CardTradeMaterial> m_Selected = new List<CardTradeMaterial>();
	private List<GameObject> m_Rows = new List<GameObject>();

	public void Open(List<UnitModel.Param> units, List<ItemModel.Param> items, Action<List<CardTradeMaterial>> onClick)
	{
		Clear();
		m_Candidates = units.Select(u => new CardTradeMaterial(u)).Concat(items.Select(i => new CardTradeMaterial(i))).ToList();
		for (int i = 0; i < m_Candidates.Count; i++)
		{
			var material = m_Candidates[i];
			var row = new GameObject("Material " + i);
			row.transform.parent = m_Grid.transform;
			row.transform.localScale = Vector3.one;
			row.AddComponent<UILabel>();
			row.AddComponent<BoxCollider>();
			UIEventListener.Get(row).onClick = (go) => OnSelect(material);
			m_Rows.Add(row);
		}
		m_Grid.Reposition();
		UIEventListener.Get(m_ButtonDecide).onClick = (go) => onClick(new List<CardTradeMaterial>(m_Selected));
		UIEventListener.Get(m_ButtonBack).onClick = (go) => onClick(null);
		RefreshRows();
	}

	public void Clear()
	{
		foreach (var row in m_Rows)
		{
			Destroy(row);
		}
		m_Rows.Clear();
		m_Selected.Clear();
	}

	/// <summary>
	/// A character that stands in a deck's hand is not given away.
	/// </summary>
	private void OnSelect(CardTradeMaterial material)
	{
		if (m_Selected.Contains(material))
		{
			m_Selected.Remove(material);
		}
		else if (m_Selected.Count < MaterialCount
			&& !(material.type == CardTradeMaterial.TypeIndex.Card && material.Unit.Card.IsInDeckMember))
		{
			m_Selected.Add(material);
		}
		RefreshRows();
	}

	private void RefreshRows()
	{
		for (int i = 0; i < m_Rows.Count; i++)
		{
			var material = m_Candidates[i];
			m_Rows[i].GetComponent<UILabel>().text = (m_Selected.Contains(material) ? "* " : string.Empty) + material.Name;
		}
		m_LabelSelectCount.text = string.Format("{0}/{1}", m_Selected.Count, MaterialCount);
	}
}
