using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The skills of a weapon (up to four) and, when asked, of the unit's accessory (up to three), one
/// row each; slots without a skill are hidden. Without detail the rows show no skill.
/// </summary>
public class UI_WeaponSkillDetail : MonoBehaviour
{
	/// <summary>One skill as the detail rows show it.</summary>
	public class Skill
	{
		public int Type;
		public int Id;
		public string Name;
		public string Desc;
		public int ColorType;
	}

	[SerializeField]
	UILabel m_LabelName;

	[SerializeField]
	List<UI_WeaponSkillDetailItem> m_ListWeaponSkills = new List<UI_WeaponSkillDetailItem>();

	[SerializeField]
	List<UI_WeaponSkillDetailItem> m_ListAccessorySkills = new List<UI_WeaponSkillDetailItem>();

	Action m_OnClose;

	/// <summary>
	/// Rows are filled in slot order: weapon slots 1 to 4, then accessory slots 1 to 3. With
	/// isShowAccessory false, a null unit or no cached accessory, the accessory list stays empty
	/// and every accessory row gets no skill.
	/// </summary>
	public void Open(WeaponModel.Param weapon, UnitModel.Param unit, bool forceNoDetail, Action onClose, bool isShowAccessory)
	{
		m_OnClose = onClose;
		m_LabelName.text = weapon.name;

		List<Skill> weaponSkills = new List<Skill>();
		weaponSkills.Add(NewSkill(weapon.wsType1, weapon.wsId1, weapon.wsName1, weapon.wsDesc1, weapon.wsDType1));
		weaponSkills.Add(NewSkill(weapon.wsType2, weapon.wsId2, weapon.wsName2, weapon.wsDesc2, weapon.wsDType2));
		weaponSkills.Add(NewSkill(weapon.wsType3, (int)weapon.wsId3, weapon.wsName3, weapon.wsDesc3, weapon.wsDType3));
		weaponSkills.Add(NewSkill(weapon.wsType4, (int)weapon.wsId4, weapon.wsName4, weapon.wsDesc4, weapon.wsDType4));
		SetupItems(m_ListWeaponSkills, weaponSkills, forceNoDetail);

		List<Skill> accessorySkills = new List<Skill>();
		AccessoryModel.Param accessory = unit != null ? unit.m_CachedAccessory : null;
		if (isShowAccessory && accessory != null)
		{
			accessorySkills.Add(NewSkill(accessory.sType1, accessory.sId1, accessory.sName1, accessory.sDesc1, accessory.sDType1));
			accessorySkills.Add(NewSkill(accessory.sType2, accessory.sId2, accessory.sName2, accessory.sDesc2, accessory.sDType2));
			accessorySkills.Add(NewSkill(accessory.sType3, (int)accessory.sId3, accessory.sName3, accessory.sDesc3, accessory.sDType3));
		}
		SetupItems(m_ListAccessorySkills, accessorySkills, forceNoDetail);
	}

	static Skill NewSkill(int type, int id, string name, string desc, int colorType)
	{
		Skill skill = new Skill();
		skill.Type = type;
		skill.Id = id;
		skill.Name = name;
		skill.Desc = desc;
		skill.ColorType = colorType;
		return skill;
	}

	static void SetupItems(List<UI_WeaponSkillDetailItem> items, List<Skill> skills, bool noDetail)
	{
		for (int i = 0; i < items.Count; i++)
		{
			// A Type of 0 marks an empty slot, and so does a row beyond the list, for example a
			// fifth weapon row.
			Skill skill = i < skills.Count && skills[i].Type != 0 ? skills[i] : null;
			// Every row is activated here. An empty slot is only reported to Setup, through its
			// second argument.
			items[i].gameObject.SetActive(true);
			// With noDetail the row gets null, but it keeps the flag saying whether its slot holds
			// a skill.
			items[i].Setup(noDetail ? null : skill, skill == null);
		}
	}

	void OnButton(GameObject buttonObj)
	{
		if (m_OnClose != null)
		{
			m_OnClose();
		}
	}
}
