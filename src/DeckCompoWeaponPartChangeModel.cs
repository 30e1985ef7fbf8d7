/*
 * Requests the parameters of a composed weapon, either for one weapon at a given level or as a
 * list for a weapon id. Both response models share NextLevelParam, which holds the weapon id,
 * level, cMoney and the four stats.
 */
using System;

public class DeckGetCompoWeaponDataSendParam
{
	public int wId = -1;
	/// <summary>
	/// Starts at 1, so a request that sets only wId asks for level 1.
	/// </summary>
	public int level = 1;
}

public class DeckGetCompoWeaponDataListSendParam
{
	public int wId = -1;  // N 武具のID
}

public class DeckGetCompoWeaponDataModel : BaseModel
{
	[Serializable]
	public class NextLevelParam
	{
		public int wId;
		public int level;
		public int cMoney;
		public int atk;
		public int def;
		public int hit;
		public int agi;
	}

	public class Param
	{
		/// <summary>
		/// Has no initializer, so it stays null until the response fills it.
		/// </summary>
		public NextLevelParam compoWeapon; // 武器のパラメータ（変更後）
	}
	
	public Param result = new Param();
	public static new string URL = "ajax/deck/getcompoweapondata";
}

public class DeckGetCompoWeaponDataListModel : BaseModel
{
	public class Param
	{
		/// <summary>
		/// Also null until filled, unlike most list fields in these models.
		/// </summary>
		public System.Collections.Generic.List<DeckGetCompoWeaponDataModel.NextLevelParam> compoWeapons;
	}
	
	public Param result = new Param();
	public static new string URL = "ajax/deck/getcompoweapondatalist";
}
