using UnityEngine;

/// <summary>
/// ユーザーパスワードリセットモデル。
/// </summary>
public class UserResetParentPassModel : BaseModel
{
	// 結果格納オブジェクト。
	public Param result = new Param();

	/// <summary>
	/// URL取得。
	/// </summary>
	public static string URL = "ajax/user/resetparentpass";

	public class Param
	{
		/// <summary>
		/// 1 means OK and 0 means error; compare with 1, not nonzero.
		/// </summary>
		public int success; //e1	Base.Error	1:OK,0:Error
	}
}
