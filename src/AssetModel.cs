using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One asset handed back by NetworkManager's asset requests: the loaded object, or the bundle it
/// is read from, and the result code.
/// </summary>
public class AssetModel : BaseModel
{
	public UnityEngine.Object asset;
	public AssetBundle assetBundle;

	public void UnloadAssetBundle(bool unloadAllLoadedObjects)
	{
		if (assetBundle == null) return;
		assetBundle.Unload(unloadAllLoadedObjects);
		assetBundle = null;
	}
}

/// <summary>
/// The assets of one request, by requested path. Error is set when any of them failed.
/// </summary>
public class AssetsModel : BaseModel
{
	public Dictionary<string, AssetModel> results = new Dictionary<string, AssetModel>();
}
