using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Café state for one building, keyed by ubId.
/// </summary>
public class CoffeeBarInfoModel : BaseModel
{
	public Param result = new Param();

	public class RequestCoffee
	{
		/// <summary>
		/// Unlike the market URLs, this path has no leading slash.
		/// </summary>
		public static string path = "ajax/city/cafeinfo";

		/// <summary> 建物ID </summary>
		public int ubId = 0;
	}

	public class Param
	{
		/// <summary> ステータス情報 </summary>
		public CoffeeStatus cafeStatus = new CoffeeStatus();
		/// <summary> 席情報 </summary>
		public List<SeatInfo> openSeatInfo = new List<SeatInfo>();
		/// <summary> 愛情情報 </summary>
		public List<LoveInfo> loveInfos = new List<LoveInfo>();
		/// <summary> The café's decks: the units seated for each love coffee bar (GAME_GLOBAL.m_OpenLoveCoffeeBarIndex). </summary>
		public CafeInfo cafeInfo = new CafeInfo();

		public class CafeInfo
		{
			public List<DeckModel.Param> decks = new List<DeckModel.Param>();
		}

		public class CoffeeStatus
		{
			/// <summary> 使用状態0:使用可能 1: シナリオ 2:休憩中 3:建設中(アップグレード時はオブジェクト入れ替え) 4:収穫待機中 </summary>
			public int occupied = 0;
			/// <summary> 収穫予約時間 </summary>
			public string cafeNextHavestTime;
			/// <summary> 建物ID </summary>
			public int ubId = 0;
			/// <summary> 座席数 </summary>
			public int seatNum = 0;
			/// <summary> 利用しているカードのID </summary>
			public List<string> ucIds = new List<string>();
		};

		/// <summary>
		/// The seat count available at the given VIP level.
		/// </summary>
		public class SeatInfo
		{
			public int vipLevel;
			public int seatNum;
		}

		public class LoveInfo
		{
			/// <summary> 愛情を変更するカードのユーザーID </summary>
			public string ucId;
			/// <summary> カードの現在の愛情値 </summary>
			public int love = 0;
			/// <summary> カードの収穫前の愛情値 </summary>
			public int lovePrev = 0;
			/// <summary> カードの収穫後の愛情値 </summary>
			public int loveNext = 0;
			/// <summary> 愛情レベル（1~3） </summary>
			public int loveLevel = 0;
		};
	};
}

public class CoffeeBarStartModel : BaseModel
{
	public Param result = new Param();

	/// <summary>
	/// ucIds has no initial value; set it before sending, or the list goes out as null.
	/// </summary>
	public class RequestStartCoffee
	{
		public static string path = "ajax/city/startcafe";

		/// <summary> 建物ID </summary>
		public int ubId = 0;
		/// <summary> 座席のカードID </summary>
		public List<string> ucIds;
	}

	/// <summary>
	/// Same occupied codes as CoffeeStatus.
	/// </summary>
	public class Param
	{
		/// <summary> 使用状態0:使用可能 1: シナリオ 2:休憩中 3:建設中(アップグレード時はオブジェクト入れ替え) 4:収穫待機中 </summary>
		public int occupied = 0;
		/// <summary> 開始時間（のちほどクライアントサイド終了時に再度コール可能になる） </summary>
		public string startTime;
		/// <summary> 収穫予約時間 </summary>
		public string cafeNextHavestTime;
		/// <summary> 座席数 </summary>
		public int seatNum = 0;
		/// <summary> 利用しているカードのID </summary>
		public List<string> ucIds = new List<string>();
	};
}

/// <summary>
/// Harvest result: affection gained, plus updated card data to merge on the client.
/// </summary>
public class CoffeeBarHavestModel : BaseModel
{
	public Param result = new Param();

	public class RequestHavestCoffee
	{
		public static string path = "ajax/city/havestcafe";

		/// <summary> 建物ID </summary>
		public int ubId = 0;
	}

	public class Param
	{
		/// <summary> 加算した愛情値 </summary>
		public int addLove = 0;
		public List<QuestCompleteModel.UserCard> loveInfos = new List<QuestCompleteModel.UserCard>();
		public List<CardModel.Param> cardInfoUpdate = new List<CardModel.Param>();
	};
}
