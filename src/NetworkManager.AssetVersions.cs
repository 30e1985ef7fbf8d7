using System;

public partial class NetworkManager
{
	/// <summary>The version of an asset from the version lists; 0 when none names it.</summary>
	public static int GetAssetVersion(string path)
	{
		int version;
		return Singleton<GlobalDataManager>.I.m_AssetVersions.TryGetValue(path, out version) ? version : 0;
	}

	/// <summary>The assets in the resources are all at hand.</summary>
	public bool IsCached(string path)
	{
		return !UseAssetBundle || IsVersionCached(GetRequestURL(path, false), GetAssetVersion(path), false);
	}

	/// <summary>
	/// The request with a handler for the closing of a dialog about it. This manager opens no
	/// dialog of its own (the callers show the errors they get), so the handler is not called.
	/// </summary>
	public void Request<T>(string url, Action<T> onResponse, string message, int retryCount, bool isLoadingView, Action<Dialog.Result> onClose) where T : BaseModel, new()
	{
		Request(url, onResponse, message, retryCount, isLoadingView);
	}
}
