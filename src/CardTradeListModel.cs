/*
 * Holds the response of the card trade list request: a material count, a description, the
 * tradeable cards and the material item ids, all under result.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CardTradeListModel : BaseModel
{
	public static new String URL = "ajax/deck/cardtradelist";
	
	[Serializable]
	public class Param 
	{
		public int materialCnt;
		public String description;
		public List<CardModel.Param> tradeList = new List<CardModel.Param>();
		public List<Int32> materialItemIds = new List<Int32>();
	}
	
	public Param result = new Param();
}
