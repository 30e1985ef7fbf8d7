/// <summary>
/// 誕生日設定モデル。
/// </summary>
public class UserBirthdayModel : BaseModel
{
    public Param result = new Param();

    /// <summary>
    /// URL取得。
    /// </summary>
    public static string URL = "ajax/user/birthday";

    /// <summary>
    /// Reuses the full user info shape, so the reply carries the same fields as a user info
    /// request.
    /// </summary>
    public class Param : UserInfoModel.Param
    {
    }
}
