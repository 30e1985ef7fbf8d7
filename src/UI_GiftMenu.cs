using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 住人の進化 (覚醒) に使うアイテムの贈り物確認: 必要なアイテムと所持数を並べ, 贈るかどうかを返す.
/// </summary>
public class UI_GiftMenu : MonoBehaviour
{
	public enum GiftType
	{
		Evolu,			// 進化
		SecondEvolu,	// 2次進化
	}

	[SerializeField] private UILabel titleLabel = null;
	[SerializeField] private UILabel costLabel = null;
	[SerializeField] private UIButton okButton = null;
	[SerializeField] private UIButton cancelButton = null;
	private Action<bool> onComplete;

	public GiftType Type { get; private set; }

	/// <summary>
	/// Each cost gives one line, "name held/needed", e.g. "Stone 2/5". onComplete gets true for OK
	/// and false for cancel.
	/// </summary>
	public void Open(string name, List<TownModel.EvoluCosts> costs, Action<bool> onComplete, GiftType type)
	{
		this.onComplete = onComplete;
		this.Type = type;
		titleLabel.text = name;
		string text = string.Empty;
		foreach (TownModel.EvoluCosts cost in costs)
		{
			ItemModel.Param item = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(o => o.iId == cost.iId);
			// An item the player doesn't hold counts as 0. The counts are only shown, and nothing
			// here compares them.
			text += cost.name + " " + (item == null ? 0 : item.num) + "/" + cost.num + "\n";
		}
		costLabel.text = text;
		UIEventListener.Get(okButton.gameObject).onClick = (go) => Close(true);
		UIEventListener.Get(cancelButton.gameObject).onClick = (go) => Close(false);
		gameObject.SetActive(true);
	}

	private void Close(bool result)
	{
		// The menu hides before calling back, so the callback may call Open again and stay shown.
		gameObject.SetActive(false);
		if (onComplete != null)
		{
			onComplete(result);
		}
	}
}
