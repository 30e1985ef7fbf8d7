using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// 通信管理.
/// Requests to the game server are JSON over HTTP: the send parameter goes as the JSON body of a
/// POST (a request without one is a GET), and the answer's JSON fills the public fields of a new
/// model. The base URL is the setting GAME_SERVER_URL; APP_HOST, IMG_HOST and PUBLIC_HOST (set
/// from the chosen game zone) are read against it. Every answer reaches the caller's callback,
/// also a failed one: then the model's Error holds why (the server's code, DetectHttpError when
/// the HTTP request failed, DecodeFailed when the answer was no JSON of the model), and the
/// caller's own error path (retry dialog, Fatal scene) takes over.
/// Assets are read from the game's resources (UseAssetBundle is off: no bundles are built for this
/// client), through the same in-flight bookkeeping as the requests.
/// </summary>
public partial class NetworkManager : Singleton<NetworkManager>
{
	/// <summary>Name of the setting (environment variable) holding the game server's base URL.</summary>
	public const string SERVER_URL_SETTING = "GAME_SERVER_URL";

	public static string APP_HOST = string.Empty;
	public static string IMG_HOST = string.Empty;
	public static string PUBLIC_HOST = string.Empty;

	public static readonly bool UseAssetBundle = false;

	/// <summary>This client never kept a download cache, so there is no old one to clear.</summary>
	public static bool HasOldCacheDirectory
	{
		get { return false; }
	}

	/// <summary>The session token the last answer gave (its cookie), for the login to keep.</summary>
	public string m_TokenTemp;

	/// <summary>Cleared for a battle that runs without the other players (solo).</summary>
	public bool m_IsOnlineMode = true;

	/// <summary>Called with the text of every answer that arrived.</summary>
	public List<Action<string>> hooks = new List<Action<string>>();

	/// <summary>Assets requested and finished in the current asset request.</summary>
	public int DL_requestMaxNum;
	public int DL_requestCompleteNum;

	private int m_ConnectingCount;
	// Requests in flight that show no loading view (isLoadingView off, or a preload).
	private int m_QuietCount;
	private bool m_IsPreload;

	#region URL
	/// <summary>
	/// The full URL of an API path (isApi) or of an asset path. The host of the zone may be a full
	/// URL or a path; either is read against the setting's base URL.
	/// </summary>
	public static string GetRequestURL(string path, bool isApi)
	{
		string host = isApi ? APP_HOST : IMG_HOST;
		string baseUrl = Environment.GetEnvironmentVariable(SERVER_URL_SETTING) ?? string.Empty;
		Uri root;
		Uri url;
		if (Uri.TryCreate(baseUrl, UriKind.Absolute, out root) && Uri.TryCreate(root, (host ?? string.Empty) + path, out url))
		{
			return url.AbsoluteUri;
		}
		return (host ?? string.Empty) + path;
	}

	/// <summary>No bundle is ever downloaded, so no version of one is cached.</summary>
	public static bool IsVersionCached(string url, int version, bool isLocal)
	{
		return false;
	}

	/// <summary>The name of an asset inside its bundle: the path with '/' and '.' made '_'.</summary>
	public static string PathToName(string path)
	{
		return path.Replace("/", "_").Replace(".", "_");
	}
	#endregion

	#region 状態
	public bool IsConnecting()
	{
		return 0 < m_ConnectingCount;
	}

	public bool IsNotPreload()
	{
		return m_QuietCount == 0;
	}

	/// <summary>Turning preload off stops the preload that is running after its current asset.</summary>
	public void SetPreload(bool isPreload)
	{
		m_IsPreload = isPreload;
	}

	/// <summary>The share of the running download, or -1 when none runs: assets come from the
	/// resources here, nothing is downloaded.</summary>
	public float GetDownloadProgress()
	{
		return -1f;
	}

	/// <summary>Leaves the server session: the next request goes without the session cookie.</summary>
	public void LeaveSession()
	{
		Cookie.setCookieToken(null);
		m_TokenTemp = null;
	}
	#endregion

	#region リクエスト
	public void Request<T>(string url, Action<T> onResponse, string message = "", int retryCount = 0, bool isLoadingView = true) where T : BaseModel, new()
	{
		StartCoroutine(Send(url, null, onResponse, retryCount, isLoadingView));
	}

	public void Request<S, T>(string url, S sendParams, Action<T> onResponse, string message = "", int retryCount = 0, bool isLoadingView = true) where T : BaseModel, new()
	{
		StartCoroutine(Send(url, JSONSerializer.Serialize<S>(sendParams), onResponse, retryCount, isLoadingView));
	}

	/// <summary>With a retry type the failure goes to the caller at once.</summary>
	public void Request<S, T>(string url, S sendParams, Action<T> onResponse, string message, ArenaRetryWindow.Type retryType) where T : BaseModel, new()
	{
		Request(url, sendParams, onResponse, message, 0);
	}

	/// <summary>The same request, to wait for with yield return StartCoroutine(...).</summary>
	public IEnumerator RequestCoroutine<T>(string url, Action<T> onResponse, string message = "", int retryCount = 0, bool isLoadingView = true) where T : BaseModel, new()
	{
		return Send(url, null, onResponse, retryCount, isLoadingView);
	}

	public IEnumerator RequestCoroutine<S, T>(string url, S sendParams, Action<T> onResponse, string message = "", int retryCount = 0, bool isLoadingView = true) where T : BaseModel, new()
	{
		return Send(url, JSONSerializer.Serialize<S>(sendParams), onResponse, retryCount, isLoadingView);
	}

	/// <summary>
	/// Sends the request, and again up to retryCount times while the HTTP request fails, then fills
	/// the model from the answer and hands it on.
	/// </summary>
	private IEnumerator Send<T>(string url, string body, Action<T> onResponse, int retryCount, bool isLoadingView) where T : BaseModel, new()
	{
		m_ConnectingCount++;
		if (!isLoadingView) m_QuietCount++;

		string text = null;
		for (int i = 0; i <= retryCount && text == null; i++)
		{
			var headers = new Dictionary<string, string>();
			headers["Content-Type"] = "application/json";
			if (!string.IsNullOrEmpty(Cookie.token))
			{
				headers["Cookie"] = Cookie.TokenName + "=" + Cookie.token;
			}
			WWW www = new WWW(GetRequestURL(url, true), body == null ? null : Encoding.UTF8.GetBytes(body), headers);
			yield return www;
			if (string.IsNullOrEmpty(www.error))
			{
				text = www.text;
				ReadSessionCookie(www.responseHeaders);
			}
			www.Dispose();
		}

		T model = new T();
		if (text == null)
		{
			model.Error = App.Network.Error.DetectHttpError;
		}
		else
		{
			try
			{
				JSONSerializer.Populate(text, model);
			}
			catch (Newtonsoft.Json.JsonException)
			{
				model = new T();
				model.Error = App.Network.Error.DecodeFailed;
			}
			foreach (Action<string> hook in hooks)
			{
				hook(text);
			}
		}

		m_ConnectingCount--;
		if (!isLoadingView) m_QuietCount--;

		if (onResponse != null) onResponse(model);
	}

	private void ReadSessionCookie(Dictionary<string, string> responseHeaders)
	{
		string setCookie;
		if (responseHeaders == null || !responseHeaders.TryGetValue("SET-COOKIE", out setCookie)) return;
		foreach (string part in setCookie.Split(';', ','))
		{
			string pair = part.Trim();
			if (pair.StartsWith(Cookie.TokenName + "="))
			{
				m_TokenTemp = pair.Substring(Cookie.TokenName.Length + 1);
				Cookie.setCookieToken(m_TokenTemp);
			}
		}
	}
	#endregion

	#region アセット
	public void RequestAsset(string path, Action<AssetModel> onComplete, bool isLoadingView = true)
	{
		StartCoroutine(RequestAssetCoroutine(path, onComplete, isLoadingView));
	}

	public IEnumerator RequestAssetCoroutine(string path, Action<AssetModel> onComplete, bool isLoadingView = true)
	{
		var paths = new List<string> { path };
		return LoadAssets(paths, (assets) => { if (onComplete != null) onComplete(assets.results[path]); }, false, isLoadingView);
	}

	public void RequestAssets(List<string> paths, Action<AssetsModel> onComplete, bool isPreload = false, bool isDownloadOnly = false, bool isLoadingView = true)
	{
		StartCoroutine(LoadAssets(paths, onComplete, isPreload, isLoadingView));
	}

	/// <summary>
	/// directoryNames name each asset inside its bundle (null: download only); read from the
	/// resources, every asset is loaded by its path.
	/// </summary>
	public void RequestAssets(List<string> paths, List<string> directoryNames, Action<AssetsModel> onComplete, bool isPreload, bool isDownloadOnly, bool isLoadingView)
	{
		StartCoroutine(LoadAssets(paths, onComplete, isPreload, isLoadingView));
	}

	/// <summary>No bundle is ever in the cache: the asset comes back empty and false.</summary>
	public bool LoadBundleFromCache(string path, out AssetModel asset)
	{
		asset = new AssetModel();
		asset.Error = App.Network.Error.AssetNotFound;
		return false;
	}

	public void LoadBundleFromCacheAsync(string path, Action<AssetModel> onComplete)
	{
		AssetModel asset;
		LoadBundleFromCache(path, out asset);
		onComplete(asset);
	}

	/// <summary>
	/// Loads each asset from the resources by its path without the extension (a preload one a
	/// frame); a preload stops when SetPreload(false) is called. An asset that is not there sets
	/// AssetNotFound on it and on the whole request.
	/// </summary>
	private IEnumerator LoadAssets(List<string> paths, Action<AssetsModel> onComplete, bool isPreload, bool isLoadingView)
	{
		bool isQuiet = isPreload || !isLoadingView;
		m_ConnectingCount++;
		if (isQuiet) m_QuietCount++;
		if (isPreload) m_IsPreload = true;
		DL_requestMaxNum = paths.Count;
		DL_requestCompleteNum = 0;

		var assets = new AssetsModel();
		foreach (string path in paths)
		{
			// A preload takes a frame an asset; other loads read the resources at once, as a cached
			// bundle is read (ResourceManager drops a load asked while another is running).
			if (isPreload) yield return null;
			if (isPreload && !m_IsPreload) break;

			var asset = new AssetModel();
			string ext = Path.GetExtension(path);
			// A picture loads as a texture (its callers cast it so); any other file as its prefab or data.
			bool picture = ext == ".png" || ext == ".jpg";
			asset.asset = Resources.Load(ext.Length == 0 ? path : path.Substring(0, path.Length - ext.Length), picture ? typeof(Texture2D) : typeof(UnityEngine.Object));
			if (asset.asset == null)
			{
				asset.Error = App.Network.Error.AssetNotFound;
				assets.Error = asset.Error;
			}
			assets.results[path] = asset;
			DL_requestCompleteNum++;
		}

		m_ConnectingCount--;
		if (isQuiet) m_QuietCount--;

		if (onComplete != null) onComplete(assets);
	}
	#endregion
}
