using UnityEngine;

/// <summary>
/// A thing dropped on the stage. Picked up (by touch, or all at once at the clear), an HP sphere heals
/// and an SP sphere fills the user's character by its number; the rest counts for the result.
/// </summary>
public class DropItem : MonoBehaviour
{
	public Item m_Item;
	[System.NonSerialized]
	public GameObject model;
	[System.NonSerialized]
	public GameObject model2;
	public bool isGot;

	public void Init()
	{
		isGot = false;
	}

	public void ItemGet()
	{
		if (isGot)
		{
			return;
		}
		isGot = true;
		Character chara = Singleton<CharacterManager>.IsValid() ? Singleton<CharacterManager>.I.myChara : null;
		if (chara != null && m_Item != null)
		{
			switch (m_Item.type)
			{
			case Refer.ItemType.Hp:
				chara.Heal(new HealData(m_Item.num, true, Refer.AttackTarget.Myself));
				break;
			case Refer.ItemType.Sp:
				chara.SpHeal(new SpHealData(m_Item.num, true, Refer.AttackTarget.Myself, chara));
				break;
			}
		}
		gameObject.SetActive(false);
	}
}
