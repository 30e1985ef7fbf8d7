/// <summary>
/// ユーザー現在購入可能金額かどうかチェックのサーバー送信情報。
/// </summary>
public class UserCanPurchaseSendParam
{	
	/// <summary>
	/// 商品ＩＤ。
	/// </summary>
	public string productId;
	
	/// <summary>
	/// セーフティロック設定パスワード。
	/// </summary>
	public string safetyLockPassword;
}
