using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// ルーン崩壊演出: 石を集めて出てきたアイテムを見せ, 閉じると知らせる.
/// </summary>
public class UI_RuneOpenBox : FeatureBase
{
	[SerializeField] private UILabel itemNumLabel = null;
	[SerializeField] private UIButton closeButton = null;
	private Action<bool> onClose;
	private List<UnityEngine.Object> assets = new List<UnityEngine.Object>();

	/// <summary>
	/// 閉じた状態に戻す.
	/// </summary>
	public void Init()
	{
		// Dropping the callback keeps a later close from reporting to an earlier caller.
		onClose = null;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// 集めた建物それぞれで出てきたアイテム ("名前 x数") を出す.
	/// </summary>
	public void Open(List<int> ubIds, TownGetRunesModel.Param result, Action<bool> onClose)
	{
		this.onClose = onClose;
		List<string> lines = new List<string>();
		foreach (int ubId in ubIds)
		{
			// Lines follow the order of ubIds. A building with no entry in result adds no line.
			TownGetRunesModel.Param.RuneGetInfo reward = result.addstones.Find(o => o.ubId == ubId);
			if (reward != null)
			{
				foreach (VipRewardTemplate item in reward.addItem)
				{
					// For example "Stone x3".
					lines.Add(item.name + " x" + item.entityNum);
				}
			}
		}
		// With no rewards the label is empty.
		itemNumLabel.text = string.Join("\n", lines.ToArray());
		UIEventListener.Get(closeButton.gameObject).onClick = (go) => Close();
		gameObject.SetActive(true);
	}

	/// <summary>
	/// 演出で読んだ素材を手放す.
	/// </summary>
	public void CleanAssets()
	{
		// This only drops the list's references.
		assets.Clear();
	}

	private void Close()
	{
		gameObject.SetActive(false);
		if (onClose != null)
		{
			onClose(true);
		}
	}
}
