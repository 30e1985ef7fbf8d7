using UnityEngine;

/// <summary>
/// ユーザーパスワードリセットモデル。
/// </summary>
public class UserResetStopperModel : BaseModel
{
	// 結果格納オブジェクト。
	public Param result = new Param();

	/// <summary>
	/// URL取得。
	/// </summary>
	public static string URL = "ajax/user/resetstopper";

	public class Param
	{
		/// <summary>
		/// Same success codes as the parent password reset, 1 for OK and 0 for error.
		/// </summary>
		public int success; //e1	Base.Error	1:OK,0:Error
	}
}
