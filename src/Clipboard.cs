/// <summary>
/// The device's clipboard: the text last copied.
/// </summary>
public static class Clipboard
{
	static string s_Text = string.Empty;

	public static void Set(string text)
	{
		s_Text = text;
	}
}
