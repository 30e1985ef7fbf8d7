/// <summary>
/// The session cookie that NetworkManager sends with every request; the server gives it with the
/// answer to a login, and the save data keeps it between runs.
/// </summary>
public static class Cookie
{
	public const string TokenName = "token";

	public static string token;

	public static void setCookieToken(string value)
	{
		token = value;
	}
}
