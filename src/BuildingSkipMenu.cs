using UnityEngine;
using System;

/// <summary>
/// 建設のスキップ: 残り時間に応じたクリスタルを示し, 使うかどうかと個数を返す.
/// </summary>
public class BuildingSkipMenu : MonoBehaviour
{
	[SerializeField] private UILabel crystalLabel = null;
	[SerializeField] private UIButton okButton = null;
	[SerializeField] private UIButton cancelButton = null;
	private Action<bool, int> onComplete;
	private int count;

	public void Open(Building target, Action<bool, int> onComplete)
	{
		this.onComplete = onComplete;
		// The price is the remaining seconds times the master's crystal per second, at least one.
		TimeSpan rest = string.IsNullOrEmpty(target.Info.buildRestTime) ? TimeSpan.Zero : TimeSpan.Parse(target.Info.buildRestTime);
		double remain = (rest - (TownManager.GetNowDateTime() - target.ConstructStartTime)).TotalSeconds;
		// With 90 s left at 0.05 per second, 4.5 rounds up to 5. An overdue building still costs
		// 1.
		count = Math.Max(1, (int)Math.Ceiling(Math.Max(0, remain) * Singleton<GlobalDataManager>.I.townMaster.skipCrystalPerSecond));
		crystalLabel.text = count.ToString();
		// The handlers are assigned, not added, so opening the menu again replaces the earlier
		// ones.
		UIEventListener.Get(okButton.gameObject).onClick = (go) => Finish(true);
		UIEventListener.Get(cancelButton.gameObject).onClick = (go) => Finish(false);
		gameObject.SetActive(true);
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	private void Finish(bool result)
	{
		// Closes before the callback, so a callback that opens the menu again is not undone.
		Close();
		if (onComplete != null)
		{
			onComplete(result, count);
		}
	}
}
