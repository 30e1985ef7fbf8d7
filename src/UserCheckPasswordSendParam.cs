/// <summary>
/// パスワードチェックのサーバー送信情報。
/// </summary>
public class UserCheckPasswordSendParam
{
	
	/// <summary>
	/// パスワード。
	/// </summary>
	public string password = string.Empty;
}
