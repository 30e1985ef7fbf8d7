using System;
using UnityEngine;

namespace SNS
{
	/// <summary>
	/// 投稿: hands a text to a sharing app (mail, LINE, Twitter) by its URL, or to the clipboard.
	/// </summary>
	public abstract class SNSPost
	{
		public virtual bool IsEnabled()
		{
			return true;
		}

		public abstract void Post(string message, Action onSuccess, Action<string> onFailure);

		protected void Open(string url, Action onSuccess, Action<string> onFailure)
		{
			// onSuccess runs whenever OpenURL returns without throwing; only an exception it
			// throws reaches onFailure.
			try
			{
				Application.OpenURL(url);
			}
			catch (Exception e)
			{
				if (onFailure != null) onFailure(e.Message);
				return;
			}
			if (onSuccess != null) onSuccess();
		}
	}

	public class SNSPostMail : SNSPost
	{
		public override void Post(string message, Action onSuccess, Action<string> onFailure)
		{
			// The message is percent-encoded so spaces, '&' and '#' stay inside the body or text
			// parameter.
			Open("mailto:?body=" + Uri.EscapeDataString(message), onSuccess, onFailure);
		}
	}

	public class SNSPostLine : SNSPost
	{
		public override void Post(string message, Action onSuccess, Action<string> onFailure)
		{
			Open("line://msg/text/" + Uri.EscapeDataString(message), onSuccess, onFailure);
		}
	}

	public class SNSPostTwitter : SNSPost
	{
		public override void Post(string message, Action onSuccess, Action<string> onFailure)
		{
			Open("https://twitter.com/intent/tweet?text=" + Uri.EscapeDataString(message), onSuccess, onFailure);
		}
	}

	public class SNSPostClipboard : SNSPost
	{
		public override void Post(string message, Action onSuccess, Action<string> onFailure)
		{
			// Copying always reports success; onFailure is never called from here.
			Clipboard.Set(message);
			if (onSuccess != null) onSuccess();
		}
	}
}
