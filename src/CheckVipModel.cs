/*
 * Reply shape for the VIP check: whether the VIP level rose, the rewards for each level reached,
 * the new bonus texts, and a refreshed user status, PvP rest time and fragment info. The lists
 * start empty rather than null on a new Param.
 */
using System.Collections.Generic;

public class CheckVipModel : BaseModel
{
    public static string URL = "ajax/user/checkvip";
    public Param result = new Param();

    public class Param
    {
        public bool isVipLevelup;
        public List<VipLvUpRewardInfo> vipRewards = new List<VipLvUpRewardInfo>();    //!< ランクアップ報酬リスト
        public List<VipLvUpPowerDesc> newVipBonus = new List<VipLvUpPowerDesc>();
        public UserStatusModel.Param userStatus = new UserStatusModel.Param();        //!< vip情報が含まれているユーザーステータス
		public CheckRegisterModel.Param.PvpTimeInfo pvpRestTimeInfo = new CheckRegisterModel.Param.PvpTimeInfo();
		public PresentReceiveModel.Param.FragmentInfo fragment_info = new PresentReceiveModel.Param.FragmentInfo(); //!< 武器、カードのかけら情報

        /// <summary>
        /// One level reached, paired with the reward templates granted for it.
        /// </summary>
        public class VipLvUpRewardInfo
        {
            public int level;
            public List<VipRewardTemplate> rewards = new List<VipRewardTemplate>();
        }

        /// <summary>
        /// An image name and a message for one newly gained VIP bonus.
        /// </summary>
        public class VipLvUpPowerDesc
        {
            public string img;
            public string message;
        }
    }
}
