using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// ランクアップの演出: メッセージと新しく建てられるようになった建物を出し, 閉じると m_OnComplete.
/// </summary>
public class UI_RankUp : MonoBehaviour
{
	[SerializeField] private UILabel messageLabel = null;
	[SerializeField] private UILabel buildingLabel = null;
	[SerializeField] private UIButton closeButton = null;

	public Action m_OnComplete;

	public void Open(string message, List<BuildingCompleteModel.OpenBuilding> buildingList)
	{
		messageLabel.text = message;
		// This shows how many buildings opened, or "0" when the list is null.
		buildingLabel.text = (buildingList == null) ? "0" : buildingList.Count.ToString();
		UIEventListener.Get(closeButton.gameObject).onClick = (go) => Close();
		gameObject.SetActive(true);
	}

	private void Close()
	{
		// The panel hides before m_OnComplete, so the callback can open it again.
		gameObject.SetActive(false);
		if (m_OnComplete != null)
		{
			m_OnComplete();
		}
	}
}
