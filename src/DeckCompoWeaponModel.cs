/*
 * Sends a weapon's uwId ("-1" until set) with up = 1, and reads back money and the resulting
 * weapon.
 */
using System;

public class DeckCompoWeaponSendParam
{
	public String uwId = (-1).ToString();
	public int up = 1;
}

public class DeckCompoWeaponModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public int money;
		public WeaponModel.Param weapon = new WeaponModel.Param();
	}
	
	public Param result = new Param();
	public static new string URL = "ajax/deck/compoweapon";
}
