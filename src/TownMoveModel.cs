/*
 * Describes the move-building call. RequestMoveBuilding names a building by ubId along with target
 * X and Z coordinates. Param receives costs, wish counts, free building slots, updated user
 * status, cards, fountain events and a BuiltBuildingInfo.
 */
using System.Collections.Generic;

public class TownMoveModel : BaseModel
{
	public class Param
	{
		public int		crystal;		//  建物配置で消費したクリスタル量
		public int		goldBase;		//  建物配置で消費したゴールド量
        public int      wishLeft;
        public int      wishTotal;
        public int      buildingRestNum;//  建物のあき枠数
        public string   nextCollectableAt = "1970-01-01 00:00:00";   // 次の素材取得可能状態になる時間
        public UserStatusModel.Param userStatus = new UserStatusModel.Param();
        public UserStatusModel.AddParameter addParameter = new UserStatusModel.AddParameter();
        public List<CardModel.Param> cards = new List<CardModel.Param>();
        public List<TownModel.BuiltBuildingInfo.CoinFountainData> eventList = new List<TownModel.BuiltBuildingInfo.CoinFountainData>();
        public TownModel.BuiltBuildingInfo buildingInfo = new TownModel.BuiltBuildingInfo();
    }


    // リクエスト
    public class RequestMoveBuilding
    {
        public static string path = "ajax/city/move";
		public int		ubId;			//  UBID
		public int		posX;			//  X座標
		public int		posZ;			//  Z座標
        /// <summary>
        /// bId and bLevel default to -1, so a request that never sets them sends -1 rather than 0.
        /// </summary>
        public int      bId = -1;       //  建物インデックス
        public int      bLevel = -1;    //  建物レベル
        public int      num;            //  素材購入時の素材の数
    }

	public Param	result = new Param();
}
