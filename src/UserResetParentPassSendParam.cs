/// <summary>
/// パスワードリセットのサーバー送信情報。
/// </summary>
public class UserResetParentPassSendParam
{
	/// <summary>
	/// パスワード。
	/// </summary>
	public string password = string.Empty;
}
