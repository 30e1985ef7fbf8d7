// 仮アカウント本登録：送信パラメータ
public class RegistCreateWcatAccountSendParam {

    /// <summary>
    /// Selects the secret question whose answer goes in secretQuestionAnswer; the strings default
    /// to empty.
    /// </summary>
    public int secretQuestionType;
	public string d = string.Empty;
	public string email = string.Empty;
	public string password = string.Empty;
	public string confirmPassword = string.Empty;
	public string secretQuestionAnswer = string.Empty;
}
