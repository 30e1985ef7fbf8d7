using System;
using System.Collections.Generic;

/// <summary>
/// One character draw on offer (an entry of GachaInfoModel's gachaMasterList): its price, number of
/// cards, banner and button images, where its banner links to, and the cards it advertises.
/// </summary>
[Serializable]
public class GachaMaster
{
	public enum GACHA_INDEX
	{
		JUWEL_SINGLE = 1,
		CRYSTAL10 = 3,
		JUWEL_GOD = 13,
		TUTORIAL = 100,

		// イベント指定単発
		JUWEL_SINGLE_EVENT_MIN = 1000,
		JUWEL_SINGLE_EVENT_MAX = 1999,

		// イベント指定高確
		JUWEL_GOD_EVENT_MIN = 3000,
		JUWEL_GOD_EVENT_MAX = 3999
	}

	public enum LINK_TYPE
	{
		NONE = 0,
		NEWS = 1,
		EXE_GACHA = 2,
		STORY = 3
	}

	public enum AD_PLACEMENT_TYPE
	{
		LimitedGacha = 0,	// ガチャ上部に表示
		ImmediatelyAbove,
	}

	/// <summary>
	/// A card the draw advertises: its id, rarity, names, top parameters and skills.
	/// </summary>
	[Serializable]
	public class CardAd
	{
		public int cId;
		public int rar;
		public string preName = string.Empty;
		public string name = string.Empty;
		public int motionType;
		public int maxHp;
		public int maxSp;
		public int maxAtk;
		public int maxDef;
		public int maxHit;
		public int maxAgi;
		public string lsName = string.Empty;
		public string asName1 = string.Empty;

		/// <summary>The weapon type is the sixth digit from the right of the card id.</summary>
		public Refer.WeaponType WeaponType()
		{
			return (Refer.WeaponType)((cId / 100000) % 10);
		}
	}

	public int id;
	public string name = string.Empty;
	public string description = string.Empty;
	public string bannerImg = string.Empty;
	public string buttonImg = string.Empty;
	public int crystalNum;
	public int num;
	public int extraNum;
	public int timesTo4Stars;
	public int adPlacementType;
	public int linkType = (int)LINK_TYPE.STORY;
	public string linkUrl = string.Empty;

	public List<CardAd> cardAds = new List<CardAd>();

	public string PathBannerImg
	{
		get { return "TexturesDL/Gacha/Banner/" + bannerImg; }
	}

	public string PathButtonImg
	{
		get { return "TexturesDL/Gacha/Button/" + buttonImg; }
	}

	public LINK_TYPE LinkType
	{
		get { return (LINK_TYPE)linkType; }
	}

	public string NewsLinkUrl
	{
		get
		{
			if(string.IsNullOrEmpty(linkUrl))
			{
				return GlobalDataManager.NotificationUrl_News;
			}
			return NetworkManager.APP_HOST + linkUrl;
		}
	}

	/// <summary>
	/// The event ranges collapse to their base kinds: 3000..3999 is JUWEL_GOD, 1000..1999 is
	/// JUWEL_SINGLE; any other id is itself.
	/// </summary>
	public GACHA_INDEX Id
	{
		get
		{
			if(id <= (int)GACHA_INDEX.JUWEL_GOD_EVENT_MAX && id >= (int)GACHA_INDEX.JUWEL_GOD_EVENT_MIN)
			{
				return GACHA_INDEX.JUWEL_GOD;
			}
			if(id <= (int)GACHA_INDEX.JUWEL_SINGLE_EVENT_MAX && id >= (int)GACHA_INDEX.JUWEL_SINGLE_EVENT_MIN)
			{
				return GACHA_INDEX.JUWEL_SINGLE;
			}
			return (GACHA_INDEX)id;
		}
	}

	public AD_PLACEMENT_TYPE AdPlacementType
	{
		get { return adPlacementType == 0 ? AD_PLACEMENT_TYPE.LimitedGacha : AD_PLACEMENT_TYPE.ImmediatelyAbove; }
	}
}
