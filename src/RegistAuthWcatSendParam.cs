// ログイン認証（WCAT）送信パラメータ
public class RegistAuthWcatSendParam {
	/// <summary>
	/// Email, password and unique id sent for sign-in; all default to empty.
	/// </summary>
	public string email = string.Empty;
	public string password = string.Empty;
	public string uniqueId = string.Empty;
}
