/*
 * The request names one keep building by ubId. The response carries user status, added parameters
 * and a card list, all created before any response fills them.
 */
using System.Collections.Generic;

public class TownStorageModel : BaseModel
{
    public class Param
    {
		public UserStatusModel.Param			userStatus  = new UserStatusModel.Param();
		public UserStatusModel.AddParameter		addParameter= new UserStatusModel.AddParameter();
		public List<CardModel.Param>			cards		= new List<CardModel.Param>();
    }

    // リクエスト
    public class RequestStorageBuilding
    {
        public static string path = "ajax/city/keep";

		public int					ubId;				//  お預かり所のubId
    }

	public Param	result = new Param();
}
