// 仮アカウント本登録：送信パラメータ
public class RegistCreateGoogleAccountSendParam {
    /// <summary>
    /// Credentials that turn the temporary account into a Google-linked one; fields start empty.
    /// </summary>
    public string account = string.Empty;
    public string accountKey = string.Empty;
    public string password = string.Empty;
}
