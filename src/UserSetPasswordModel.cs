/// <summary>
/// ユーザーパスワード設定モデル。
/// </summary>
public class UserSetPasswordModel : BaseModel
{
	// 結果格納オブジェクト。
	public Param result = new Param();

	/// <summary>
	/// URL取得。
	/// </summary>
	public static string URL = "ajax/user/setpassword";

	public class Param
	{
		/// <summary>
		/// The codes run from 0 to 4; only 1 is success.
		/// </summary>
		public int success;	// 設定成功の場合、１。
		// 設定失敗の場合、０。
		// すでに設定している場合、２。
		// すでに同じパスワードが設定されている場合、３。
		// パスワードが間違っている場合、４。
	}
}
