/// <summary>
/// ユーザースタミナ回復モデル。
/// </summary>
public class UserStaminaRecoveryModel : BaseModel
{
	// 結果格納オブジェクト。
	public Param result = new Param();

	/// <summary>
	/// URL取得。
	/// </summary>
	public static string URL = "ajax/user/staminarecovery";

	/// <summary>
	/// 結果クラス。
	/// </summary>
	public class Param
	{
		/// <summary>
		/// Replaces the local status after recovery; it starts non-null, so reads before the reply
		/// arrives do not fail.
		/// </summary>
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();								// ユーザーステータス
	}
}
