/*
 * Holds a list of tradeable weapon records plus the current material count. result is created up
 * front with an empty list, so it starts non-null before any assignment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Message;

/// <summary>
/// 武器交換判別
/// </summary>
public class WeaponTradeListModel : BaseModel
{
	//-----------------------
	// Const変数
	//-----------------------
	public static string URL = "ajax/deck/weapontradelist";

	[Serializable]
	public class Param
	{
        public List<WeaponModel.Param> tradeList = new List<WeaponModel.Param>();	//読込める武器を配列に代入しておく
        public int    materialCnt;	//現在の素材数
	}

	public WeaponTradeListModel.Param result = new WeaponTradeListModel.Param();
}
