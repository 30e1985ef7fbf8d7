/*
 * Holds the result of evolving a citizen card: the card, the user's items and the walking card
 * info, for a request that sends only ucId.
 */
using UnityEngine;
using System.Collections.Generic;
using Network;
using Quest;

/// <summary>
/// 市民進化.
/// </summary>
public class TownCitizenAwakeModel : BaseModel
{
	public Param result = new Param();

	public class Param
	{
		public CardModel.Param			card;
		public List<ItemModel.Param>	items = new List<ItemModel.Param>();	///< ユーザー保有アイテム配列.
		public TownModel.WalkCardInfo	walkCard;
	}

	public class RequestAwake
	{
		public static string path = "ajax/city/evolution";			//< リクエストパス.
		public string ucId;
	}
}
