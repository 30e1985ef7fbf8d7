using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The out-game's start (OutGameManager.Scene.StartupDownload: the title's start leads here, and so
/// does the version up dialog of the startup check): the assets the startup list names
/// (AssetModel.List.BulkDownload, one a line) are fetched, then the game goes on to the area. A
/// list or asset that can't be had sends it to the Fatal scene.
/// </summary>
public class UI_StartupDownload : UIController
{
	public override void Open(Action<bool> onComplete)
	{
		StartCoroutine(Download());

		if (onComplete != null)
		{
			onComplete(true);
		}
	}

	private IEnumerator Download()
	{
		AssetModel list = null;
		yield return StartCoroutine(ResourceManager.I.LoadAsync(AssetModel.List.BulkDownload.GetStartupAssetPath(), this, (AssetModel asset) => { list = asset; }));

		TextAsset text = list != null && list.error == 0 ? list.asset as TextAsset : null;
		if (text == null)
		{
			Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Fatal);
			yield break;
		}

		List<string> paths = new List<string>();
		foreach (string path in text.text.Split('\n'))
		{
			if (!string.IsNullOrEmpty(path.Trim())) paths.Add(path.Trim());
		}

		if (0 < paths.Count)
		{
			AssetsModel assets = null;
			// ダウンロードのみ
			yield return StartCoroutine(ResourceManager.I.LoadAsync(paths, this, (AssetsModel ret) => { assets = ret; }, false));
			if (assets == null || assets.error != 0)
			{
				Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Fatal);
				yield break;
			}
		}

		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area);
	}
}
