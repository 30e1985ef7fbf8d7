using System;

public partial class NetworkManager
{
	/// <summary>
	/// The request with a handler for the closing of a dialog about it. This manager opens no
	/// dialog of its own (the callers show the errors they get), so the handler is not called.
	/// </summary>
	public void Request<T>(string url, Action<T> onResponse, string message, int retryCount, bool isLoadingView, Action<Dialog.Result> onClose) where T : BaseModel, new()
	{
		Request(url, onResponse, message, retryCount, isLoadingView);
	}
}
