using System;
using System.Collections.Generic;

/// <summary>
/// キャラクター詳細取得パラメータ
/// </summary>
public class DeckUserCardDetailSendParam
{
	public string ucId = string.Empty;
	/// <summary>
	/// 1 for a card of an NPC unit, 0 for the player's own.
	/// </summary>
	public int npc;
}

/// <summary>
/// キャラクター詳細: the texts and skills a card list leaves out, added to the card with its +
/// operator.
/// </summary>
public class DeckUserCardDetailModel : BaseModel
{
	public static string URL = "ajax/deck/usercarddetail";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public CardDetail cardDetail = new CardDetail();
	}

	[Serializable]
	public class CardDetail
	{
		public string text = string.Empty;
		public string cvName = string.Empty;

		public XorInt lsId = -1;
		public string lsName = string.Empty;
		public string lsDesc = string.Empty;
		public XorInt lsNum1;
		public XorInt lsNum2;
		public XorInt lsNum3;
		public XorInt lsNum4;

		public XorInt asId1 = -1;
		public string asDesc1 = string.Empty;
		public XorInt asSp1;
		public float asRange1;
		public XorInt asCancel1;
		public XorInt asRecast1;
		public XorInt asHitFlg1;

		public XorInt asId2 = -1;
		public string asDesc2 = string.Empty;
		public XorInt asSp2;
		public float asRange2;
		public XorInt asCancel2;
		public XorInt asRecast2;
		public XorInt asHitFlg2;

		public List<RetinueSkillInfo> retinueSkills = new List<RetinueSkillInfo>();
	}
}
