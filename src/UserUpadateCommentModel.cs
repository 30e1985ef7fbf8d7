/*
 * Wraps a result whose Param adds nothing to UserInfoModel.Param, so it carries the user-info
 * fields unchanged; result starts as an empty instance.
 */
using Message;

public class UserUpadateCommentModel : BaseModel
{
	//-----------------------
	// Const変数
	//-----------------------	
	public static string URL = "ajax/user/updatecomment";


	//-----------------------
	// レスポンスパラメータ
	//-----------------------
	public class Param : UserInfoModel.Param
	{
	}

	public UserUpadateCommentModel.Param result = new UserUpadateCommentModel.Param();



}
