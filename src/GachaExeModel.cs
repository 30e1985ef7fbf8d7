using System;
using System.Collections.Generic;

public class GachaExeSendParam
{
	public int id;
	public int nowCrystal;
}

/// <summary>
/// The answer to a character draw: the player's new balances, the cards, weapons, retinues and
/// units it gave, the order in which the draw reveals them, and the runes (present items) among them.
/// </summary>
public class GachaExeModel : BaseModel
{
	public static string URL = "ajax/gacha/exe";

	public Param result = new Param();

	/// <summary>One revealed draw: a character card, or a rune when iId names a present item.</summary>
	[Serializable]
	public class OrderItem
	{
		public int iId;
		public int cId;
		public CardModel.Param card = new CardModel.Param();
	}

	/// <summary>A rune given by the draw (sent to the present box).</summary>
	[Serializable]
	public class PresentItem
	{
		public int iId;
		public string name = string.Empty;
		public int rar;
		public string text = string.Empty;
	}

	[Serializable]
	public class Param
	{
		public int crystal;
		public int presentNum;
		public int extraType;
		public int currentNum;

		public List<CardModel.Param> userCards = new List<CardModel.Param>();
		public List<WeaponModel.Param> userWeapons = new List<WeaponModel.Param>();
		public List<RetinueModel.Param> userRetinues = new List<RetinueModel.Param>();
		public List<UnitModel.Param> units = new List<UnitModel.Param>();
		public List<OrderItem> order = new List<OrderItem>();
		public List<PresentItem> presentItems = new List<PresentItem>();

		public PresentReceiveModel.Param.FragmentInfo fragment_info = new PresentReceiveModel.Param.FragmentInfo();
	}
}
