using UnityEngine;
using System;

/// <summary>
/// 建物設置 (レベルアップ) の確認: 建物の名前と費用を出し, OKかキャンセルを返す.
/// </summary>
public class UI_BuildingConfirm : MonoBehaviour
{
	[SerializeField] private UILabel titleLabel = null;
	[SerializeField] private UILabel costLabel = null;
	[SerializeField] private UIButton okButton = null;
	[SerializeField] private UIButton cancelButton = null;

	public UIPanel panel;							// 描画に使う街のパネル
	public int BuildingId { get; private set; }		// 確認中の建物ID
	public int Level { get; private set; }			// 確認中のレベル
	private Action<bool> onComplete;
	private bool isTutorialEnable = false;

	/// <summary>
	/// ショップの NEW 表示で「見た」ことを覚える名前.
	/// </summary>
	public static string GetBuildingItemSaveName(int bId)
	{
		// One key per building id, e.g. id 12 gives "town_building_12".
		return "town_building_" + bId;
	}

	public void Open(int bId, int level, bool isLevelup, Action<bool> onComplete)
	{
		this.BuildingId = bId;
		this.Level = level;
		this.onComplete = onComplete;
		BuildingModel.Param param = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find(o => o.bId == bId);
		BuildingModel.BuildingInfo info = param.cityBuildlingLevelMasterArr.Find(o => o.bLevel == level);
		// The level is added to the title only for a level-up.
		titleLabel.text = param.name + (isLevelup ? " " + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + level : string.Empty);
		// Crystals when above zero, else money.
		costLabel.text = (0 < info.crystal) ? info.crystal.ToString() : info.money.ToString();
		UIEventListener.Get(okButton.gameObject).onClick = (go) => Close(true);
		UIEventListener.Get(cancelButton.gameObject).onClick = (go) => Close(false);
		gameObject.SetActive(true);
	}

	public void SetTutorial(bool isTutorialEnable)
	{
		this.isTutorialEnable = isTutorialEnable;
	}

	private void Close(bool result)
	{
		gameObject.SetActive(false);
		// Cleared before it runs, so each Open gets one answer and an Open made from inside the
		// callback keeps its new callback.
		Action<bool> callback = onComplete;
		onComplete = null;
		if (callback != null)
		{
			callback(result);
		}
	}
}
