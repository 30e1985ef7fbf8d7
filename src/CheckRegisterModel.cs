/*
 * Describes the response of the register check request. Its Param extends the deck list shape, so
 * along with user, guild, achievement, retinue and setting data it carries the same decks, cards,
 * weapons, accessories, items and pvp decks. Most fields start filled, so a response that omits
 * them leaves empty objects or lists rather than null. The boolean properties turn the server's
 * integer flags into bools.
 */
using System.Collections.Generic;

public class CheckRegisterModel : BaseModel
{
	/// <summary>
	/// Inherits every list of DeckAllListModel.Param, so a change there changes this response too.
	/// </summary>
	public class Param : DeckAllListModel.Param
	{
		public int userId;
		public int chatInterval;
		public int loginGiftFinished;
		public PvpTimeInfo pvpRestTimeInfo = new PvpTimeInfo();
		public PvpDeckUpdateModel.LeaderCard pvp_extra_info;
		
		public int isResetUser;
		public bool isExploreOpen;
		public bool exploreTutorial;
		public int enableFollowMatch;
		public bool recommendUpdate;
		public int newsId;
		public int guildCost;
		public int guildQuestEnable;
		/// <summary>
		/// Starts at 1, so it stays 1 unless the response sets it.
		/// </summary>
		public int hasDoubleCharge = 1;

		public string uh = string.Empty;
		public UserInfoModel.Param userInfo= new UserInfoModel.Param();
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		public UserStatusModel.AddParameter addParameter = new UserStatusModel.AddParameter();

		public List<AchievementModel.Param> achievements = new List<AchievementModel.Param>(); // 実績（達成状況）
		public List<RetinueModel.Param> retinues = new List<RetinueModel.Param>(); //契約情報
		
		public string wholeSeq = string.Empty;
		public GameCommunication.GotyeStatus gotyeOn = new GameCommunication.GotyeStatus();
		public GameCommunication.GotyeRoomsInfo gotyeRoom = new GameCommunication.GotyeRoomsInfo();
		
		public List<CNGameSetting> gameSettings = new List<CNGameSetting>();
		
		public PresentReceiveModel.Param.FragmentInfo fragment_info = new PresentReceiveModel.Param.FragmentInfo();
		public int loginGift = 1;	// ログインギフトの期間中フラグ

		/// <summary>
		/// Has no initializer, so it stays null until a response fills it.
		/// </summary>
		public List< string > lKeys;
		public List< string > svs = new List< string >();
		
		public GuildModel.Info userGuildStatus = new GuildModel.Info();
		
		public bool IsResetUser
		{
			// Only exactly 1 counts as reset. Both 0 and 2 give false.
			get{ return this.isResetUser == 1;}
		}
             
		public bool IsEnableFollowMatch {
			// Same rule as IsResetUser: only 1 gives true.
			get { return 1 == this.enableFollowMatch; }
		}
		
		public List< string > SE_VOICES
		{
		    // Returns the svs list object itself, so a change made through either name shows in
		    // both.
		    get{ return this.svs; }
		}
		
		public class PvpTimeInfo
		{
			public int restTime;
			public int cooldown;
			public int rest_recover_challenge_time;
		}
	}

	public static string URL = "ajax/regist/checkregister";
	
	public Param result = new Param();
}
