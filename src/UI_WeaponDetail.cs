using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 武器の詳細(進化): the weapon, what its evolution takes (its highest level, gold and materials)
/// and whether the player has it. Decide or back.
/// </summary>
public class UI_WeaponDetail : MonoBehaviour
{
	public enum Type
	{
		Evolve,
	}

	public Type m_Type = Type.Evolve;
	public WeaponModel.Param m_Weapon;
	public Action<UI_WeaponDetail, bool> m_OnButton;

	public bool mHasEvolution;
	public bool mEnoughLevel;
	public bool mEnoughGold;
	public bool mEnoughMaterial;
	public bool mEnoughCost { get { return mEnoughLevel && mEnoughGold && mEnoughMaterial; } }

	[SerializeField] private UILabel m_LabelName;
	[SerializeField] private UILabel m_LabelEvolveName;
	[SerializeField] private UILabel m_LabelLevel;
	[SerializeField] private UILabel m_LabelCost;
	[SerializeField] private UILabel m_LabelMaterials;
	[SerializeField] private GameObject m_ButtonDecide;
	[SerializeField] private GameObject m_ButtonBack;

	public void Open()
	{
		// m_Weapon must be set before Open.
		var player = Singleton<GlobalDataManager>.I.m_Player;
		// False once evolve reaches evolMax. It is not part of mEnoughCost.
		mHasEvolution = m_Weapon.evolve < m_Weapon.evolMax;
		// The level has to reach levelMax, not just come close.
		mEnoughLevel = m_Weapon.level >= m_Weapon.levelMax;
		mEnoughGold = player.status.gold >= m_Weapon.eMoney;
		// This starts true, so a weapon with no material costs counts as enough.
		mEnoughMaterial = true;
		var materials = new List<string>();
		foreach (var need in m_Weapon.itemCost)
		{
			int stock = player.GetStockItemNum(need.iId);
			// Every material gets a line even after a shortfall, e.g. "Ore 2/5".
			mEnoughMaterial &= stock >= need.num;
			materials.Add(string.Format("{0} {1}/{2}", need.name, stock, need.num));
		}

		m_LabelName.text = m_Weapon.name;
		m_LabelEvolveName.text = m_Weapon.evolveName;
		m_LabelLevel.text = string.Format("{0}/{1}", m_Weapon.level, m_Weapon.levelMax);
		m_LabelCost.text = m_Weapon.eMoney.ToString();
		m_LabelMaterials.text = string.Join("\n", materials.ToArray());
		// Decide is reported whatever the flags say. The receiver gets this object and can read
		// them.
		UIEventListener.Get(m_ButtonDecide).onClick = (go) => OnButton(true);
		UIEventListener.Get(m_ButtonBack).onClick = (go) => OnButton(false);
	}

	private void OnButton(bool isDecide)
	{
		if (m_OnButton != null)
		{
			m_OnButton(this, isDecide);
		}
	}
}
