using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 武器強化の詳細: the weapon, its values now and after the levels to be added (one more, or as
/// many as the plus and minus buttons set, up to its highest level), and the gold it costs.
/// Decide or back.
/// </summary>
public class UI_WeaponEnhanceDetail : MonoBehaviour
{
	public WeaponModel.Param m_Weapon;
	/// <summary>
	/// The weapon's values at each next level, one after another.
	/// </summary>
	public List<DeckGetCompoWeaponDataModel.NextLevelParam> mNextLevelDataList = new List<DeckGetCompoWeaponDataModel.NextLevelParam>();
	public Action<UI_WeaponEnhanceDetail, bool> m_OnButton;

	public int m_LevelUpCount = 1;
	public bool mEnoughLevel;
	public bool mEnoughGold;
	public bool mEnoughCost { get { return mEnoughLevel && mEnoughGold; } }

	[SerializeField] private UILabel m_LabelName;
	[SerializeField] private UILabel m_LabelLevel;
	[SerializeField] private UILabel m_LabelAtk;
	[SerializeField] private UILabel m_LabelDef;
	[SerializeField] private UILabel m_LabelHit;
	[SerializeField] private UILabel m_LabelAgi;
	[SerializeField] private UILabel m_LabelCost;
	[SerializeField] private UILabel m_LabelLevelUpCount;
	[SerializeField] private GameObject m_ButtonDecide;
	[SerializeField] private GameObject m_ButtonBack;
	[SerializeField] private GameObject m_ButtonPlus;
	[SerializeField] private GameObject m_ButtonMinus;

	public void Open()
	{
		m_LevelUpCount = 1;
		UIEventListener.Get(m_ButtonDecide).onClick = (go) => OnButton(true);
		UIEventListener.Get(m_ButtonBack).onClick = (go) => OnButton(false);
		UIEventListener.Get(m_ButtonPlus).onClick = (go) => SetLevelUpCount(m_LevelUpCount + 1);
		UIEventListener.Get(m_ButtonMinus).onClick = (go) => SetLevelUpCount(m_LevelUpCount - 1);
		SetLevelUpCount(1);
	}

	/// <summary>
	/// Between one and the levels left to the weapon's highest.
	/// </summary>
	private void SetLevelUpCount(int count)
	{
		int max = Mathf.Max(1, Mathf.Min(m_Weapon.levelMax - m_Weapon.level, mNextLevelDataList != null ? mNextLevelDataList.Count : 0));
		m_LevelUpCount = Mathf.Clamp(count, 1, max);

		int cost = 0;
		DeckGetCompoWeaponDataModel.NextLevelParam next = null;
		for (int i = 0; mNextLevelDataList != null && i < m_LevelUpCount && i < mNextLevelDataList.Count; i++)
		{
			next = mNextLevelDataList[i];
			cost += next.cMoney;
		}
		mEnoughLevel = m_Weapon.level < m_Weapon.levelMax;
		mEnoughGold = Singleton<GlobalDataManager>.I.m_Player.status.gold >= cost;

		m_LabelName.text = m_Weapon.name;
		m_LabelLevel.text = (next != null) ? string.Format("{0} > {1}", m_Weapon.level, next.level) : m_Weapon.level.ToString();
		m_LabelAtk.text = (next != null) ? string.Format("{0} > {1}", m_Weapon.atk, next.atk) : m_Weapon.atk.ToString();
		m_LabelDef.text = (next != null) ? string.Format("{0} > {1}", m_Weapon.def, next.def) : m_Weapon.def.ToString();
		m_LabelHit.text = (next != null) ? string.Format("{0} > {1}", m_Weapon.hit, next.hit) : m_Weapon.hit.ToString();
		m_LabelAgi.text = (next != null) ? string.Format("{0} > {1}", m_Weapon.agi, next.agi) : m_Weapon.agi.ToString();
		m_LabelCost.text = cost.ToString();
		m_LabelLevelUpCount.text = m_LevelUpCount.ToString();
	}

	private void OnButton(bool isDecide)
	{
		if (m_OnButton != null)
		{
			m_OnButton(this, isDecide);
		}
	}
}
