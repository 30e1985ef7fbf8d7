using System;
using System.Collections.Generic;

/// <summary>
/// The answer to a weapon draw: the player's new balances and the weapons drawn; the last
/// presentCnt weapons went to the present box instead of the stock.
/// </summary>
public class GachaWeaponExeModel : BaseModel
{
	public static string URL = "ajax/gacha/weaponexe";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public long crystal;
		public int presentNum;
		public int presentCnt;
		public int extraType;
		public long currentNum;

		public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();
	}
}
