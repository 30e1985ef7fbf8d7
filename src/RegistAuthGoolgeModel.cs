/*
 * Response for the Google sign-in endpoint. Param extends DeckAllListModel.Param, so deck data
 * arrives alongside the user id, user info, status, explore flags and follow-match flag.
 */
using System.Collections.Generic;
public class RegistAuthGoolgeModel : BaseModel {
    // ログイン認証（Google）
    public static string URL = "ajax/regist/authgoogle";
    public RegistAuthGoolgeModel.Param result = new RegistAuthGoolgeModel.Param();

	public class Param : DeckAllListModel.Param{
		public int userId;
		public int isResetUser;
		public bool isExploreOpen;
		public bool exploreTutorial;


		public string uh = string.Empty;
		/// <summary>
		/// Has no initializer, so it stays null unless the response sets it.
		/// </summary>
		public List<string> lKeys;
		
		//ユーザー情報
		public UserInfoModel.Param userInfo = new UserInfoModel.Param();
		
		//ユーザー進捗情報
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		public UserStatusModel.AddParameter addParameter = new UserStatusModel.AddParameter();


		/// <summary>
		/// True only when isResetUser is exactly 1.
		/// </summary>
		public bool IsResetUser {
			get {
				return (isResetUser == 1);
			}
		}

	    //フォローマッチが有効化？
		public int enableFollowMatch;
		public bool IsEnableFollowMatch {
			get {
				return (1 == this.enableFollowMatch);
			}
		}

    }
}
