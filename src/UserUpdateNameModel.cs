///<summary>
///ユーザー名変更
///</summary>
public class UserUpdateNameModel : BaseModel
{
	//-----------------------
	// Const変数
	//-----------------------	
	public static string URL = "ajax/user/updatename";

	//-----------------------
	// レスポンスパラメータ
	//-----------------------
	public class Param : DeckAllListModel.Param
	{
		/// <summary>
		/// Combines the deck-list fields inherited from DeckAllListModel.Param with a nested
		/// user-info record, which starts as an empty instance.
		/// </summary>
		public UserInfoModel.Param userInfo = new UserInfoModel.Param();
	}

	public UserUpdateNameModel.Param result = new UserUpdateNameModel.Param();
}
