// ログイン認証（Google）送信パラメータ
public class RegistAuthGoolgeSendParam {
    /// <summary>
    /// Credentials sent to the Google sign-in endpoint; each field starts empty.
    /// </summary>
    public string account = string.Empty;
    public string accountKey = string.Empty;
    public string password = string.Empty;
    public string uniqueId = string.Empty;
}
