using System;
using System.Collections.Generic;

/// <summary>
/// 隊列更新パラメータ: the deck number and the ueIds of its hand, "-1" for an empty slot.
/// </summary>
public class DeckUpdateDeckSendParam
{
	public int dn;
	public string ueid0 = (-1).ToString();
	public string ueid1 = (-1).ToString();
	public string ueid2 = (-1).ToString();
	public string ueid3 = (-1).ToString();

	/// <summary>
	/// Only the first four units are sent; slots beyond the array, or null entries, keep "-1".
	/// </summary>
	public void SetUeids(UnitModel.Param[] handUnits)
	{
		int handUnitsNum = handUnits.Length;

		if (handUnitsNum > 0 && handUnits[0] != null) ueid0 = handUnits[0].ueId;
		if (handUnitsNum > 1 && handUnits[1] != null) ueid1 = handUnits[1].ueId;
		if (handUnitsNum > 2 && handUnits[2] != null) ueid2 = handUnits[2].ueId;
		if (handUnitsNum > 3 && handUnits[3] != null) ueid3 = handUnits[3].ueId;
	}
}

public class DeckUpdateDeck : BaseModel
{
	[Serializable]
	public class Param
	{
		public List<CardModel.Param> cards = new List<CardModel.Param>();
		public List<DeckModel.Param> decks = new List<DeckModel.Param>();
	}

	public Param result = new Param();
	public static new string URL = "ajax/deck/updatedeck";
}
