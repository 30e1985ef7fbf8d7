using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 武器強化の詳細: the weapon, its values now and after the levels to be added (one more, or as
/// many as the plus and minus buttons set, up to its highest level), and the gold they cost.
/// Decide or back.
/// </summary>
public class UI_WeaponEnhanceDetail : MonoBehaviour
{
	public WeaponModel.Param m_Weapon;
	/// <summary>
	/// The values of the weapon's kind at each level (the server's table for its weapon id).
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
	/// Between one and the levels left to the weapon's highest; the cost is that of each level
	/// passed.
	/// </summary>
	private void SetLevelUpCount(int count)
	{
		var nextLevels = (mNextLevelDataList == null) ? new List<DeckGetCompoWeaponDataModel.NextLevelParam>()
			: mNextLevelDataList.Where(d => d.level > m_Weapon.level && d.level <= m_Weapon.levelMax).OrderBy(d => d.level).ToList();
		m_LevelUpCount = Mathf.Clamp(count, 1, Mathf.Max(1, nextLevels.Count));

		var passed = nextLevels.Take(m_LevelUpCount).ToList();
		int cost = passed.Sum(d => d.cMoney);
		DeckGetCompoWeaponDataModel.NextLevelParam next = passed.LastOrDefault();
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
