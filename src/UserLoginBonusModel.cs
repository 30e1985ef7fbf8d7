/*
 * Holds the login bonus response: regular login progress with its reward list and the reward
 * granted now, plus a separate campaign reward, all starting as empty objects rather than null.
 */
using System.Collections.Generic;

/// <summary>
/// ログインボーナスモデル。
/// </summary>
public class UserLoginBonusModel : BaseModel
{
    public Param result = new Param();

    public class Param
    {
        public LoginBonusInfo loginBonus = new LoginBonusInfo();
        public CampaignBonusInfo campaignbonus = new CampaignBonusInfo();

        /// <summary>
        /// ログインボーナス情報。
        /// </summary>
        public class LoginBonusInfo
        {
            public int totalLoginCount;     // 合計ログイン日数
            public int lapCount;             // 周回数
            public int dayNumber;            // ログイン日数
            public List<PresentModel.Param> loginBonusList = new List<PresentModel.Param>(); // 7日間のログインボーナス
            /// <summary>
            /// The reward granted on this login, kept apart from the loginBonusList schedule.
            /// </summary>
            public PresentModel.Param getLoginBonus = new PresentModel.Param();

        }

        /// <summary>
        /// キャンペーンのログインボーナス情報。
        /// </summary>
        public class CampaignBonusInfo
        {
            public PresentModel.Param getCampaignBonus = new PresentModel.Param();
        }
    }
}
