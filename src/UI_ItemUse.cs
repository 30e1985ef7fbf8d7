using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アイテム使用: a consumable, its description and number held; using one asks the server, then
/// hands the player's new item list to OnRefresh.
/// </summary>
public class UI_ItemUse : MonoBehaviour
{
	public Action<List<ItemModel.Param>> OnRefresh;

	[SerializeField] private GameObject m_Window;
	[SerializeField] private UILabel m_LabelName;
	[SerializeField] private UILabel m_LabelDesc;
	[SerializeField] private UILabel m_LabelNum;

	private ItemModel.Param m_Item;

	public void Open(ItemModel.Param item)
	{
		m_Item = item;
		m_Window.SetActive(true);
		m_LabelName.text = item.name;
		m_LabelDesc.text = item.desc;
		m_LabelNum.text = item.num.ToString();
	}

	public void Close()
	{
		m_Item = null;
		m_Window.SetActive(false);
	}

	private void OnButton(GameObject buttonObj)
	{
		// Close clears m_Item, so button presses after closing are ignored.
		if (m_Item == null)
		{
			return;
		}
		switch (buttonObj.name)
		{
			case "Button Use":
				string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ITEM_USE_CONFIRM), m_Item.name);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, (sel) =>
				{
					if (sel == Dialog.Result.Yes)
					{
						RequestUse();
					}
				}, false);
				break;
			case "Button Close":
				Close();
				break;
		}
	}

	private void RequestUse()
	{
		var sendParam = new ItemUseModel.RequestUse();
		sendParam.iId = m_Item.iId;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<ItemUseModel.RequestUse, ItemUseModel>(ItemUseModel.RequestUse.URL, sendParam, (ret) =>
		{
			if (ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (sel) =>
				{
					// After an error, input is unblocked only once the dialog closes. There is no
					// retry, and the window stays open.
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				});
				return;
			}
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			var player = Singleton<GlobalDataManager>.I.m_Player;
			// The whole status is replaced by the server's, not just the fields the item changes.
			player.status = ret.result.userStatus;
			player.stockItems = ret.result.items;
			Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
			// The report is built before Close, because Close clears m_Item.
			string report = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ITEM_USE_START), m_Item.name);
			Close();
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, report, null, false);
			if (OnRefresh != null)
			{
				// This gets the list just replaced from the server.
				OnRefresh(player.stockItems);
			}
		});
	}
}
