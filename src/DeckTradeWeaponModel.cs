using System;
using System.Collections.Generic;

/// <summary>
/// 武器交換パラメータ: the weapon to receive and up to ten weapons given for it ("-1" unset).
/// </summary>
public class DeckTradeWeaponSendParam
{
	public String wId = (-1).ToString();
	public String uwid0 = (-1).ToString();
	public String uwid1 = (-1).ToString();
	public String uwid2 = (-1).ToString();
	public String uwid3 = (-1).ToString();
	public String uwid4 = (-1).ToString();
	public String uwid5 = (-1).ToString();
	public String uwid6 = (-1).ToString();
	public String uwid7 = (-1).ToString();
	public String uwid8 = (-1).ToString();
	public String uwid9 = (-1).ToString();

	public void SetMaterialUwIds(List<WeaponModel.Param> weapons)
	{
		// Only the first ten weapons are used. Slots beyond the list keep their earlier value, and
		// the list may not be null.
		int len = weapons.Count;
		if (len >0 ) uwid0 = weapons[0].uwId;
		if (len >1 ) uwid1 = weapons[1].uwId;
		if (len >2 ) uwid2 = weapons[2].uwId;
		if (len >3 ) uwid3 = weapons[3].uwId;
		if (len >4 ) uwid4 = weapons[4].uwId;
		if (len >5 ) uwid5 = weapons[5].uwId;
		if (len >6 ) uwid6 = weapons[6].uwId;
		if (len >7 ) uwid7 = weapons[7].uwId;
		if (len >8 ) uwid8 = weapons[8].uwId;
		if (len >9 ) uwid9 = weapons[9].uwId;
	}
}

public class DeckTradeWeaponModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public WeaponModel.Param tradeWeapon;
		public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();
	}

	public Param result = new Param();
	/// <summary>
	/// Hides BaseModel's URL, so the base type sees its own value.
	/// </summary>
	public static new string URL = "ajax/deck/tradeweapon";
}
