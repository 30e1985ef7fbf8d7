/// <summary>
/// Registers the temporary account permanently with Google credentials; the reply is parsed as user
/// info.
/// </summary>
public class RegistCreateGoogleAccountModel : BaseModel {
    // 仮アカウント本登録
    public static string URL = "ajax/regist/creategoogleaccount";

    public UserInfoModel.Param result = new UserInfoModel.Param();

}
