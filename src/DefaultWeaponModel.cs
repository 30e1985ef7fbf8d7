using System;
using System.Collections.Generic;

/// <summary>
/// 「初期武器」API: the weapon each weapon type starts with (a unit with no weapon of its own holds it).
/// </summary>
public class DefaultWeaponModel : BaseModel
{
	public static string URL = "ajax/deck/defaultweapon";

	public DefaultWeaponModel.Param result = new DefaultWeaponModel.Param();

	[Serializable]
	public class Param
	{
		/// <summary>By weapon type: type 1 first.</summary>
		public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();
	}
}
