using System.Text;

/// <summary>
/// Prepares text typed by the player (names, comments) for the server.
/// </summary>
public static class JsonEscape
{
	/// <summary>
	/// Drops what the server cannot store: control characters and characters outside the basic
	/// plane (emoji and the like, written as surrogate pairs).
	/// </summary>
	public static string removeSpecialChars(string text)
	{
		if (text == null) return null;
		var sb = new StringBuilder(text.Length);
		foreach (char c in text)
		{
			if (char.IsControl(c) || char.IsSurrogate(c)) continue;
			sb.Append(c);
		}
		return sb.ToString();
	}

	/// <summary>
	/// Escapes the characters that have a meaning inside a JSON string: the quote and the backslash.
	/// </summary>
	public static string escape(string text)
	{
		if (text == null) return null;
		return text.Replace("\\", "\\\\").Replace("\"", "\\\"");
	}
}
