using System;
using System.Collections.Generic;

/// <summary>
/// 頭装備変更パラメータ
/// </summary>
public class DeckUpdateAttachmentSendParam
{
	/// <summary>
	/// Both ids go to the server as strings and read "-1" until the caller sets them.
	/// </summary>
	public string ueid = (-1).ToString();
	public string uaid = (-1).ToString();
}

public class DeckUpdateAttachmentModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public List<DeckModel.Param> decks = new List<DeckModel.Param>();
	}

	public Param result = new Param();
	public static new string URL = "ajax/deck/updateattachment";
}
