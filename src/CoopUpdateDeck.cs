/*
 * Response model for the co-op deck update call. Its Param has no fields.
 */
using System;
using UnityEngine;

public class CoopUpdateDeck : BaseModel
{
	[Serializable]
	public class Param
	{
	}
	
	// リクエストURL
	public static new String URL = "ajax/coop/updatedeck";
	
	// データ構造のインスタンス
	public Param result = new Param();
}
