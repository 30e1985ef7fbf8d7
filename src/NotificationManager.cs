using System.Collections;
using UnityEngine;

/// <summary>
/// Shows the game's web pages (news, help, terms) over the game and tells the caller when the
/// player has closed them. This build runs on a desktop host with no web view: the page opens in
/// the host's browser (Application.OpenURL) and counts as closed on the next frame.
/// </summary>
public class NotificationManager : Singleton<NotificationManager>
{
	private bool m_IsOpen;

	/// <summary>onClose gets the text the page handed back (none here). isTemporaryCache: the view may
	/// keep the page in its temporary cache (the host's browser keeps its own).</summary>
	public void Open(string url, System.Action<string> onClose = null, bool isTemporaryCache = false)
	{
		m_IsOpen = true;
		Application.OpenURL(ReplaceUrl(url));
		StartCoroutine(CloseNextFrame(onClose));
	}

	private IEnumerator CloseNextFrame(System.Action<string> onClose)
	{
		yield return null;
		if (!m_IsOpen) yield break;
		m_IsOpen = false;
		if (onClose != null) onClose(string.Empty);
	}

	/// <summary>The URL with the doubled slashes that joining a host and a path gives made single.</summary>
	public string ReplaceUrl(string url)
	{
		int start = url.IndexOf("://");
		start = start < 0 ? 0 : start + 3;
		string rest = url.Substring(start);
		while (rest.Contains("//"))
		{
			rest = rest.Replace("//", "/");
		}
		return url.Substring(0, start) + rest;
	}

	/// <summary>Closes the page shown, without calling back.</summary>
	public void Cleanup()
	{
		m_IsOpen = false;
	}
}
