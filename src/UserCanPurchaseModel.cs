/// <summary>
/// ユーザー現在購入可能金額かどうかチェックするモデル。
/// </summary>
public class UserCanPurchaseModel : BaseModel
{
	// 結果格納オブジェクト。
	public Param result = new Param();

	/// <summary>
	/// URL取得。
	/// </summary>
	public static string URL = "ajax/gold/canpurchase";

	/// <summary>
	/// Has no fields; the reply is only used for whether the call succeeded.
	/// </summary>
	public class Param
	{}
}
