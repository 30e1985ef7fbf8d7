using System;
using System.Collections.Generic;

/// <summary>
/// キャラクター交換パラメータ: the card to receive, up to ten cards and ten items given for it
/// ("-1" unset).
/// </summary>
public class DeckTradeCardSendParam
{
	/// <summary>
	/// All ids travel as strings, with "-1" for an empty slot.
	/// </summary>
	public String cId = (-1).ToString();
	public String ucid0 = (-1).ToString();
	public String ucid1 = (-1).ToString();
	public String ucid2 = (-1).ToString();
	public String ucid3 = (-1).ToString();
	public String ucid4 = (-1).ToString();
	public String ucid5 = (-1).ToString();
	public String ucid6 = (-1).ToString();
	public String ucid7 = (-1).ToString();
	public String ucid8 = (-1).ToString();
	public String ucid9 = (-1).ToString();
	public String iid0 = (-1).ToString();
	public String iid1 = (-1).ToString();
	public String iid2 = (-1).ToString();
	public String iid3 = (-1).ToString();
	public String iid4 = (-1).ToString();
	public String iid5 = (-1).ToString();
	public String iid6 = (-1).ToString();
	public String iid7 = (-1).ToString();
	public String iid8 = (-1).ToString();
	public String iid9 = (-1).ToString();

	public void SetupMaterialIds(List<UnitModel.Param> units, List<ItemModel.Param> items)
	{
		// Only the first ten units and items are used. Slots beyond the list keep whatever they
		// held before, so a second call with a shorter list leaves earlier ids in place. Neither
		// list may be null.
		int len = units.Count;
		// ucId is already a string, while item ids are converted.
		if (len >0 ) ucid0 = units[0].ucId;
		if (len >1 ) ucid1 = units[1].ucId;
		if (len >2 ) ucid2 = units[2].ucId;
		if (len >3 ) ucid3 = units[3].ucId;
		if (len >4 ) ucid4 = units[4].ucId;
		if (len >5 ) ucid5 = units[5].ucId;
		if (len >6 ) ucid6 = units[6].ucId;
		if (len >7 ) ucid7 = units[7].ucId;
		if (len >8 ) ucid8 = units[8].ucId;
		if (len >9 ) ucid9 = units[9].ucId;

		len = items.Count;
		if (len >0 ) iid0 = items[0].iId.ToString();
		if (len >1 ) iid1 = items[1].iId.ToString();
		if (len >2 ) iid2 = items[2].iId.ToString();
		if (len >3 ) iid3 = items[3].iId.ToString();
		if (len >4 ) iid4 = items[4].iId.ToString();
		if (len >5 ) iid5 = items[5].iId.ToString();
		if (len >6 ) iid6 = items[6].iId.ToString();
		if (len >7 ) iid7 = items[7].iId.ToString();
		if (len >8 ) iid8 = items[8].iId.ToString();
		if (len >9 ) iid9 = items[9].iId.ToString();
	}
}

public class DeckTradeCardModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public CardModel.Param tradeCard;
		public List<CardModel.Param> cards = new List<CardModel.Param>();
		public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();
		public List<DeckModel.Param> decks = new List<DeckModel.Param>();
		public List<ItemModel.Param> items = new List<ItemModel.Param>();
	}

	public Param result = new Param();
	/// <summary>
	/// Hides BaseModel's URL, so the base type sees its own value.
	/// </summary>
	public static new string URL = "ajax/deck/tradecard";
}
