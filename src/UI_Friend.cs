using System;
using UnityEngine;

/// <summary>
/// The friend screen of the out-game (OutGameManager.Scene.Friend): the players the player follows
/// and those who follow the player, each a list loaded a page at a time, and the detail of one
/// player, from which the player follows, unfollows or removes a follower.
/// </summary>
public class UI_Friend : UIController
{
	[SerializeField]
	UI_FriendList m_FollowList;

	[SerializeField]
	UI_FriendList m_FollowerList;

	[SerializeField]
	UI_FriendDetail m_FriendDetail;

	bool m_IsFollowerListCreated;
	FriendInfo m_DetailInfo;

	public override void Open(Action<bool> onComplete)
	{
		// The detail is hidden and its buttons wired before any list loads.
		m_FriendDetail.gameObject.SetActive(false);
		m_FriendDetail.m_OnButtonClose = CloseDetail;
		// All three actions share RequestFollow; the URL decides which flag changes on success.
		m_FriendDetail.m_OnButtonFollow = detail => RequestFollow(FriendFollowModel.URL, detail);
		m_FriendDetail.m_OnButtonUnFollow = detail => RequestFollow(FriendUnfollowModel.URL, detail);
		m_FriendDetail.m_OnButtonDeleteFollow = detail => RequestFollow(FriendDeleteFollowModel.URL, detail);

		// The follow list loads first; the follower list loads only the first time its tab is
		// opened.
		m_FollowerList.gameObject.SetActive(false);
		m_FollowList.gameObject.SetActive(true);
		// onComplete runs only once the first page of the follow list has arrived.
		CreateList(m_FollowList, UI_FriendList.DispType.FOLLOW, () =>
		{
			if (onComplete != null)
			{
				onComplete(true);
			}
		});
	}

	void CreateList(UI_FriendList list, UI_FriendList.DispType dispType, Action onCreated)
	{
		list.m_OpenFriendDetailDialog = OpenDetail;
		// Later pages are requested by the list and appended with AddListItems.
		list.m_RequestNextPageItems = (UI_FriendList owner, int page) =>
		{
			RequestList(dispType, page, ret => owner.AddListItems(ret, page));
		};
		// The first page is page 0.
		RequestList(dispType, 0, ret =>
		{
			list.CreateFriendList(ret, dispType);
			onCreated();
		});
	}

	void RequestList(UI_FriendList.DispType dispType, int page, Action<FriendModel> onComplete)
	{
		FriendModel.RequestFriendList request = new FriendModel.RequestFriendList();
		request.page = page;
		string url = dispType == UI_FriendList.DispType.FOLLOWER ? FriendModel.RequestFriendList.FollowerURL : FriendModel.RequestFriendList.FollowURL;

		// Input is blocked while the request is out. On error it stays blocked through the dialog:
		// Yes retries the same page, No goes to the Fatal scene.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<FriendModel.RequestFriendList, FriendModel>(url, request, (FriendModel ret) =>
		{
			if (ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
				{
					if (sel == Dialog.Result.Yes)
					{
						RequestList(dispType, page, onComplete);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			onComplete(ret);
		});
	}

	void OpenDetail(FriendInfo friendInfo)
	{
		m_DetailInfo = friendInfo;
		m_FriendDetail.gameObject.SetActive(true);
		m_FriendDetail.Open(friendInfo);
	}

	void CloseDetail(UI_FriendDetail detail)
	{
		detail.Close(() => detail.gameObject.SetActive(false));
	}

	/// <summary>
	/// Follows, unfollows or removes the follower shown in the detail (by the answer's URL); on
	/// success the player's flags change and both lists and the detail show them.
	/// </summary>
	void RequestFollow(string url, UI_FriendDetail detail)
	{
		// Taken at request time, so the answer updates this friend even if another detail opens
		// meanwhile.
		FriendInfo friendInfo = m_DetailInfo;
		FriendFollowSendParam request = new FriendFollowSendParam();
		request.friendUserId = friendInfo.userInfo.id;

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<FriendFollowSendParam, BaseModel>(url, request, (BaseModel ret) =>
		{
			// Input is unblocked before the error check; an error only shows a dialog and changes
			// no flag.
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
				return;
			}
			// Any URL other than follow and unfollow counts as removing a follower.
			if (url == FriendFollowModel.URL)
			{
				friendInfo.following = true;
			}
			else if (url == FriendUnfollowModel.URL)
			{
				friendInfo.following = false;
			}
			else
			{
				friendInfo.follower = false;
			}
			// Both lists refresh because the same player may appear in each.
			detail.UpdateView();
			m_FollowList.UpdateAllItems();
			m_FollowerList.UpdateAllItems();
		});
	}

	void OnButton(GameObject buttonObj)
	{
		// Tabs are told apart by button object name, so renaming them in the scene stops the
		// switching.
		switch (buttonObj.name)
		{
		case "Button Follow":
			m_FollowerList.gameObject.SetActive(false);
			m_FollowList.gameObject.SetActive(true);
			break;
		case "Button Follower":
			m_FollowList.gameObject.SetActive(false);
			m_FollowerList.gameObject.SetActive(true);
			// The flag is set before the request, so repeated taps don't start a second load.
			if (!m_IsFollowerListCreated)
			{
				m_IsFollowerListCreated = true;
				CreateList(m_FollowerList, UI_FriendList.DispType.FOLLOWER, () => {});
			}
			break;
		}
	}
}
