/*
 * Holds the result of adding a carpenter, with the new count, crystal totals and a full flag; the
 * request sends the current carpenter count and crystal along with it.
 */
using UnityEngine;
using System.Collections.Generic;
using Network;
using Quest;

/// <summary>
/// 大工数追加.
/// </summary>
public class TownCarpenterModel : BaseModel
{
	public Param result = new Param();

	public class Param
	{
		public int carpenterNum;
		public int crystal;
		public int crystalForCarpenter;
		public bool carpenterFull;
		public List<int> extraCarpenterInfo;
	}

	public class RequestAddCarpenter
	{
		public static string path = "ajax/city/carpenter";			//< リクエストパス.
		public int nowCarpenterNum;
		public int nowCrystal;					//< クリスタル.
	}
}
