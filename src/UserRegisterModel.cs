/*
 * Describes the registration response: Param extends the deck list result with the new user's id,
 * profile, status, attack values, retinues, clan state, chat interval, follow-match flag, user
 * hash, sequence data, chat-room state and game settings. Most members start as empty objects or
 * lists; lKeys stays null until assigned.
 */
using System.Collections.Generic;

/// <summary>
/// ユーザー登録モデル。
/// </summary>
public class UserRegisterModel : BaseModel  // ajax/regist/create
{
    /// <summary>
    /// 結果格納オブジェクト。
    /// </summary>
    public Param result = new Param();

    /// <summary>
    /// URL取得。
    /// </summary>
    public static string URL = "ajax/regist/create";

    /// <summary>
    /// 結果クラス。
    /// </summary>
    public class Param : DeckAllListModel.Param
    {
        public int userId;
        /// <summary>
        /// Built with UserInfoModel.Param's constructor, so its per-index default lists exist even
        /// before the response fills it.
        /// </summary>
        public UserInfoModel.Param userInfo = new UserInfoModel.Param();                                   // ユーザー情報
        public UserStatusModel.Param userStatus = new UserStatusModel.Param();                             // ユーザーステータス
        public UserStatusModel.AddParameter addParameter = new UserStatusModel.AddParameter();             // 戦技値情報
        public List<RetinueModel.Param> retinues = new List<RetinueModel.Param>();                        // 従者情報リスト

        public GuildModel.Info userGuildStatus = new GuildModel.Info();                                    // クランステータス

        public int guildCost;                                                                              // クラン設立費用
        public int guildQuestEnable;                                                                       // クランクエストを受けられるかどうか？

        public string uh = string.Empty;                                                                          // ユーザーハッシュ
        public int chatInterval;                                                                           //チャットの間隔

        public string wholeSeq = string.Empty;                                                                    // Whole側のシーケンス番号
        public List<string> lKeys;
        public int enableFollowMatch;

        /// <summary>
        /// Only exactly 1 enables follow match; 0 and any other value read as false.
        /// </summary>
        public bool IsEnableFollowMatch
        {
            get { return 1 == enableFollowMatch; }
        }

        public GameCommunication.GotyeStatus gotyeOn = new GameCommunication.GotyeStatus();
        public GameCommunication.GotyeRoomsInfo gotyeRoom = new GameCommunication.GotyeRoomsInfo();
        public List<CNGameSetting> gameSettings = new List<CNGameSetting>();
    }
}
