/// <summary>
/// パスワード設定のサーバー送信情報。
/// </summary>
public class UserSetPasswordSendParam
{
	/// <summary>
	/// パスワード。
	/// </summary>
	public string password = string.Empty;
	
	/// <summary>
	/// 新パスワード。
	/// </summary>
	public string newPassword = string.Empty;
	
	/// <summary>
	/// 新パスワード（確認）
	/// </summary>
	public string confirmPassword = string.Empty;
}
