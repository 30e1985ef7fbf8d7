/// <summary>
/// パスワードチェックモデル。
/// </summary>
public class UserCheckPasswordModel : BaseModel
{
	// 結果格納オブジェクト。
	public Param result = new Param();

	/// <summary>
	/// URL取得。
	/// </summary>
	public static string URL = "ajax/user/checkpassword";

	public class Param
	{
		/// <summary>
		/// True when the sent password matched.
		/// </summary>
		public bool bCorrect;	
	}
}
