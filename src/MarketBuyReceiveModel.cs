/*
 * Reply to a market purchase sent through the present receive URL: updated market lists, user
 * status, weapon, item and ornament lists, and fragment info.
 */
using System.Collections.Generic;

public class MarketBuyReceiveModel : BaseModel
{
    public static string URL = "ajax/present/receive";
    public Param result = new Param();

    public class Param
    {
        /// <summary>
        /// Unlike the other lists, market has no initializer and stays null unless the reply sets
        /// it.
        /// </summary>
        public List<CNMarketModel.Param.MarketInfo> market;
        public bool sentByPresent = false;
        public UserStatusModel.Param userStatus = new UserStatusModel.Param();
        public List<WeaponModel.Param> userWeapons = new List<WeaponModel.Param>();
        public List<ItemModel.Param> userItems = new List<ItemModel.Param>();
        public List<TownModel.BuiltBuildingInfo> userOrnaments = new List<TownModel.BuiltBuildingInfo>();
        public PresentReceiveModel.Param.FragmentInfo fragment_info = new PresentReceiveModel.Param.FragmentInfo();
    };
}
