/*
 * Holds the list of weapon records tied to a favorite update. result is created up front with an
 * empty list, so reading weapons needs no null check until it is replaced.
 */
using System.Collections.Generic;
using UnityEngine;
using Message;

/// <summary>
/// 武器お気に入り登録/解除
/// </summary>
public class WeaponUpdateFavoriteModel : BaseModel
{
	//-----------------------
	// Const変数
	//-----------------------
	public static string URL = "ajax/deck/updateweaponfavorite";

	//-----------------------
	// レスポンスパラメータ
	//-----------------------
	public class Param
	{
		public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();
	}

	public WeaponUpdateFavoriteModel.Param result = new WeaponUpdateFavoriteModel.Param();
}
