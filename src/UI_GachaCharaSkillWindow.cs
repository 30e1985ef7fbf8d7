using UnityEngine;

/// <summary>
/// ガチャ: the skills of the advertised character (leader skill and attack skill).
/// </summary>
public class UI_GachaCharaSkillWindow : MonoBehaviour
{
	[SerializeField] private UILabel leaderSkill;
	[SerializeField] private UILabel attackSkill;

	// キャラクター情報のセット
	public void Setup(GachaMaster.CardAd card)
	{
		gameObject.SetActive(true);
		if (leaderSkill != null) { leaderSkill.text = card.lsName; }
		if (attackSkill != null) { attackSkill.text = card.asName1; }
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}
}
