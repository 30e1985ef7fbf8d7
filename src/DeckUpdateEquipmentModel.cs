using System;
using System.Collections.Generic;

/// <summary>
/// 武器装備変更パラメータ
/// </summary>
public class DeckUpdateEquipmentSendParam
{
	/// <summary>
	/// Ids go as strings and read "-1" until set.
	/// </summary>
	public string ueid = (-1).ToString();
	public string uwid = (-1).ToString();
}

public class DeckUpdateEquipmentModel : BaseModel
{
	[Serializable]
	public class Param
	{
		/// <summary>
		/// Unlike the attachment reply, this one carries cards beside the decks.
		/// </summary>
		public List<CardModel.Param> cards = new List<CardModel.Param>();
		public List<DeckModel.Param> decks = new List<DeckModel.Param>();
	}

	public Param result = new Param();
	public static new string URL = "ajax/deck/updateequipment";
}
