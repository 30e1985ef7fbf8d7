using System;
using System.Collections.Generic;

/// <summary>
/// キャラクター詳細(武器スキル込み)取得パラメータ
/// </summary>
public class DeckUserCardDetailWeaponSkillSendParam
{
	/// <summary>
	/// ucId is a string and starts empty, while the numeric ids default to 0.
	/// </summary>
	public string ucId = string.Empty;
	public int npc;
	public int wId;
	public int aId;
}

/// <summary>
/// キャラクター詳細と装備武器のスキル詳細
/// </summary>
public class DeckUserCardDetailWeaponSkillModel : BaseModel
{
	public static string URL = "ajax/deck/usercarddetailweaponskill";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public DeckUserCardDetailModel.CardDetail cardDetail = new DeckUserCardDetailModel.CardDetail();
		public WeaponDetail weaponDetail = new WeaponDetail();
	}

	/// <summary>
	/// The weapon's four skills sit in fields numbered 1 to 4 rather than a list. Each number
	/// carries the same seven values, so a fifth skill means seven new fields.
	/// </summary>
	[Serializable]
	public class WeaponDetail
	{
		public int wsId1;
		public string wsDesc1;
		public int wsSp1;
		public float wsRange1;
		public int wsCancel1;
		public int wsRecast1;
		public int wsHitFlg1;

		public int wsId2;
		public string wsDesc2;
		public int wsSp2;
		public float wsRange2;
		public int wsCancel2;
		public int wsRecast2;
		public int wsHitFlg2;

		public int wsId3;
		public string wsDesc3;
		public int wsSp3;
		public float wsRange3;
		public int wsCancel3;
		public int wsRecast3;
		public int wsHitFlg3;

		public int wsId4;
		public string wsDesc4;
		public int wsSp4;
		public float wsRange4;
		public int wsCancel4;
		public int wsRecast4;
		public int wsHitFlg4;
	}
}
