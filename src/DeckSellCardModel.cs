/*
 * Sends up to ten unit ucIds to sell a set of cards, and reads back sell and money along with
 * every deck list inherited from DeckAllListModel.Param. Slots not used keep the string "-1".
 */
using System;

public class DeckSellCardSendParam
{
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
	
	/// <summary>
	/// Fills ucid0 to ucid9 from units in order and ignores entries after the tenth. With 4 units,
	/// ucid0 to ucid3 take their ucIds and ucid4 to ucid9 keep what they held before, "-1" on a new
	/// object. A null list throws on Count.
	/// </summary>
	public void SetUcIds(System.Collections.Generic.List<UnitModel.Param> units)
	{
		int len = units.Count;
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
	}
}

public class DeckSellCardModel : BaseModel
{
	[Serializable]
	public class Param : DeckAllListModel.Param
	{
		public int sell;
		public int money;
	}
	
	public Param result = new Param();
	public static new string URL = "ajax/deck/sellcard";
}
