/// <summary>
/// Posts to the createwcataccount endpoint to register the temporary account; the reply is parsed
/// as user info.
/// </summary>
public class RegistCreateWcatAccountModel : BaseModel {
	// 仮アカウント本登録
	public static string URL = "ajax/regist/createwcataccount";
	
	public UserInfoModel.Param result = new UserInfoModel.Param();
	
}
