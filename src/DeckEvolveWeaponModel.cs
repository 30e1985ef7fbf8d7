/*
 * Sends a weapon's uwId ("-1" until set) to evolve it. The response gives money, the evolved
 * weapon, the updated items and any achievements.
 */
using System;
using System.Collections.Generic;

public class DeckEvolveWeaponSendParam
{
	public String uwId = (-1).ToString();
}

/// <summary>
/// 武器進化結果
/// </summary>
public class DeckEvolveWeaponModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public int money;
		public WeaponModel.Param weapon = new WeaponModel.Param();
		public List<ItemModel.Param> items = new List<ItemModel.Param>();
		/// <summary>
		/// Starts empty, so a response without achievements still leaves a usable list.
		/// </summary>
		public List<AchievementModel.Param> achievements = new List<AchievementModel.Param>();
	}
	
	public Param result = new Param();
	public static new string URL = "ajax/deck/evolveweapon";
}
