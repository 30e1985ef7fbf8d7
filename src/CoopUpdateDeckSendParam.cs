/*
 * Sends one unit's ueId. It stays "-1" until SetUeid copies it.
 */
using System;
using UnityEngine;

/// <summary>
/// 共闘 デッキ変更パラメータ送信クラス
/// </summary>
public class CoopUpdateDeckSendParam 
{
	public String ueid = (-1).ToString();

	public void SetUeid(UnitModel.Param handUnit)
	{
		ueid = handUnit.ueId;
		return;
	}
}
