/*
 * Reply to a market refresh: market lists, which start null, and the user's status.
 */
using System.Collections.Generic;

public class MarketRefreshReceiveModel : BaseModel
{
    public Param result = new Param();
    public class Param
    {
        public List<CNMarketModel.Param.MarketInfo> market;
        public UserStatusModel.Param userStatus = new UserStatusModel.Param();
    };
}
