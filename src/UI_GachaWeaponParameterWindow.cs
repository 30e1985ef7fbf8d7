using UnityEngine;

/// <summary>
/// ガチャ: the top parameters and the skill names of the advertised weapon.
/// </summary>
public class UI_GachaWeaponParameterWindow : MonoBehaviour
{
	[SerializeField] private UILabel atk;
	[SerializeField] private UILabel def;
	[SerializeField] private UILabel hit;
	[SerializeField] private UILabel agi;
	[SerializeField] private UILabel[] skills;

	public void Setup(GachaWeaponInfoModel.Param.Info.WeaponAd weapon)
	{
		gameObject.SetActive(true);
		if (atk != null) { atk.text = weapon.maxAtk.ToString(); }
		if (def != null) { def.text = weapon.maxDef.ToString(); }
		if (hit != null) { hit.text = weapon.maxHit.ToString(); }
		if (agi != null) { agi.text = weapon.maxAgi.ToString(); }

		// Only the filled skill slots are shown.
		string[] names = { weapon.wsName1, weapon.wsName2, weapon.wsName3, weapon.wsName4 };
		for (int i = 0; i < skills.Length; i++)
		{
			if (skills[i] == null) { continue; }
			skills[i].gameObject.SetActive(i < weapon.SkillCount);
			skills[i].text = names[i];
		}
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}
}
