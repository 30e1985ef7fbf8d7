using UnityEngine;
using System;
using System.Collections.Generic;
using App.Network;

/// <summary>
/// お出かけ先 (友達の街) の一覧: 友達を選ぶと (true, 友達), 閉じると (false, null) を返す.
/// </summary>
public class TravelListMenu : MonoBehaviour
{
	[SerializeField] private UIGrid grid = null;
	[SerializeField] private UILabel pageLabel = null;
	[SerializeField] private UIButton closeButton = null;
	private Action<bool, FriendInfo> onComplete;
	private List<GameObject> items = new List<GameObject>();

	public void Open(Action<bool, FriendInfo> onComplete)
	{
		this.onComplete = onComplete;
		// The listener is replaced, not added, so opening again never stacks handlers.
		UIEventListener.Get(closeButton.gameObject).onClick = (go) => Finish(false, null);
		gameObject.SetActive(true);
		// Pages here start at 1; the label shows page/max.
		RequestPage(1);
	}

	private void RequestPage(int page)
	{
		TownFriendModel.RequestFriendList request = new TownFriendModel.RequestFriendList();
		request.page = page;
		Singleton<NetworkManager>.I.Request<TownFriendModel.RequestFriendList, TownFriendModel>(TownFriendModel.RequestFriendList.path, request, (TownFriendModel ret) => {
			if (ret.Error != Error.None)
			{
				// On any error the dialog's OK closes the menu as a cancel.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (Dialog.Result sel) => Finish(false, null));
				return;
			}
			pageLabel.text = page + "/" + ret.result.pageNumMax;
			// Old entries stay until the new page has arrived.
			foreach (GameObject item in items)
			{
				Destroy(item);
			}
			items.Clear();
			foreach (FriendInfo info in ret.result.friendInfoList)
			{
				// Each click handler captures its own copy, so it returns its own friend.
				FriendInfo friend = info;
				GameObject obj = (GameObject)Instantiate(Resources.Load("UI/Prefabs/Town/UI_TravelListItem"));
				obj.transform.parent = grid.transform;
				obj.transform.localScale = Vector3.one;
				obj.name = "Friend " + items.Count;
				obj.transform.Find("Label Name").GetComponent<UILabel>().text = friend.userInfo.name;
				UIEventListener.Get(obj).onClick = (go) => Finish(true, friend);
				items.Add(obj);
			}
			grid.Reposition();
		}, "", 0);
	}

	private void Finish(bool result, FriendInfo info)
	{
		if (onComplete != null)
		{
			onComplete(result, info);
		}
	}
}
