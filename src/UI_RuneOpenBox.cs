using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// ルーン崩壊演出: 石を集めて出てきたアイテムの数を見せ, 閉じると知らせる.
/// </summary>
public class UI_RuneOpenBox : FeatureBase
{
	[SerializeField] private GameObject boxRoot = null;
	[SerializeField] private UILabel itemNumLabel = null;
	[SerializeField] private UIButton closeButton = null;
	private Action<bool> onClose;
	private List<UnityEngine.Object> assets = new List<UnityEngine.Object>();

	/// <summary>
	/// 閉じた状態に戻す.
	/// </summary>
	public void Init()
	{
		onClose = null;
		boxRoot.SetActive(false);
	}

	/// <summary>
	/// 集めた建物それぞれで出てきたアイテムの数を出す.
	/// </summary>
	public void Open(List<int> ubIds, TownGetRunesModel.Param result, Action<bool> onClose)
	{
		this.onClose = onClose;
		int num = 0;
		foreach (int ubId in ubIds)
		{
			TownGetRunesModel.Param.RuneGetInfo reward = result.addstones.Find(o => o.ubId == ubId);
			if (reward != null)
			{
				num += reward.addItem.Count;
			}
		}
		itemNumLabel.text = num.ToString();
		UIEventListener.Get(closeButton.gameObject).onClick = (go) => Close();
		boxRoot.SetActive(true);
	}

	/// <summary>
	/// 演出で読んだ素材を手放す.
	/// </summary>
	public void CleanAssets()
	{
		assets.Clear();
	}

	private void Close()
	{
		boxRoot.SetActive(false);
		if (onClose != null)
		{
			onClose(true);
		}
	}
}
