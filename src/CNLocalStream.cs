using System.IO;
using UnityEngine;

/// <summary>
/// The asset bundles that ship inside the app (under StreamingAssets): a bundle found there need
/// not be downloaded. Their paths are kept in GAME_GLOBAL.localStreamAsset.
/// </summary>
public static class CNLocalStream
{
	/// <summary>Lists the bundles that ship with the app.</summary>
	public static void initLocalStream()
	{
		GAME_GLOBAL.I.localStreamAsset.Clear();
		string root = Application.streamingAssetsPath;
		if (!Directory.Exists(root)) return;
		foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
		{
			GAME_GLOBAL.I.localStreamAsset.Add(file.Substring(root.Length + 1).Replace('\\', '/'));
		}
	}

	/// <summary>Whether the bundle at the URL (of any version) ships with the app.</summary>
	public static bool IsLocalCached(string url, int version)
	{
		foreach (string path in GAME_GLOBAL.I.localStreamAsset)
		{
			if (url.EndsWith("/" + path)) return true;
		}
		return false;
	}
}
