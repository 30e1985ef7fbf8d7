using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アイテム売却: an item, how many to sell (one up to all held) and what they fetch; selling
/// asks the server, then hands the player's new item list to OnCompleteSale.
/// </summary>
public class UI_ItemSale : MonoBehaviour
{
	public Action<List<ItemModel.Param>> OnCompleteSale;

	[SerializeField] private GameObject m_Window;
	[SerializeField] private UILabel m_LabelName;
	[SerializeField] private UILabel m_LabelNum;
	[SerializeField] private UILabel m_LabelSellNum;
	[SerializeField] private UILabel m_LabelPrice;

	private ItemModel.Param m_Item;
	private int m_SellNum;

	public void Open(ItemModel.Param item)
	{
		m_Item = item;
		m_Window.SetActive(true);
		m_LabelName.text = item.name;
		m_LabelNum.text = item.num.ToString();
		SetSellNum(1);
	}

	public void Close()
	{
		m_Item = null;
		m_Window.SetActive(false);
	}

	private void SetSellNum(int num)
	{
		// The amount stays within 1 to the number held, and is 1 even when none are held. With 5
		// held, Plus at 5 stays 5 and Minus at 1 stays 1.
		m_SellNum = Mathf.Clamp(num, 1, Mathf.Max(1, m_Item.num));
		m_LabelSellNum.text = m_SellNum.ToString();
		// This is the price shown before selling. The report afterwards uses the server's
		// sellMoney.
		m_LabelPrice.text = (m_Item.price * m_SellNum).ToString();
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
			case "Button Plus":
				SetSellNum(m_SellNum + 1);
				break;
			case "Button Minus":
				SetSellNum(m_SellNum - 1);
				break;
			case "Button Max":
				SetSellNum(m_Item.num);
				break;
			case "Button Sell":
				string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ITEM_SALE), m_Item.name, m_SellNum, m_Item.price * m_SellNum);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, (sel) =>
				{
					if (sel == Dialog.Result.Yes)
					{
						RequestSell();
					}
				}, false);
				break;
			case "Button Close":
				Close();
				break;
		}
	}

	private void RequestSell()
	{
		var sendParam = new ItemSellItemSendParam();
		sendParam.iId = m_Item.iId;
		sendParam.sellNum = m_SellNum;
		// The held count as this client knows it is sent along with the amount.
		sendParam.nowNum = m_Item.num;
		// Input stays blocked while an error dialog is up. Yes retries with the same item and
		// amount, and No clears the block and goes to the Fatal scene.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<ItemSellItemSendParam, ItemSellItemModel>(ItemSellItemModel.URL, sendParam, (ret) =>
		{
			if (ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
				{
					if (sel == Dialog.Result.Yes)
					{
						RequestSell();
					}
					else
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			var player = Singleton<GlobalDataManager>.I.m_Player;
			player.status.gold = ret.result.money;
			player.stockItems = ret.result.items;
			Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
			Singleton<SoundManager>.I.Play(SoundManager.SE.sell, false);
			NetworkNative.unlockAchievements(ret.result.achievements);
			// The report is built before Close, because Close clears m_Item.
			string report = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ITEM_SALE_REPORT), m_Item.name, m_SellNum, ret.result.sellMoney);
			Close();
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, report, null, false);
			if (OnCompleteSale != null)
			{
				// This gets the list just replaced from the server, not the one the item came
				// from.
				OnCompleteSale(player.stockItems);
			}
		});
	}
}
