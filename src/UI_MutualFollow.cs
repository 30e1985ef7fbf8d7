using System;
using UnityEngine;

/// <summary>
/// Mutual follow by a player's code: the code is first sent as a dry run to learn the player's
/// name, and after the player confirms it is sent again to follow each other.
/// </summary>
public class UI_MutualFollow : MonoBehaviour
{
	[SerializeField]
	UIInput m_InputCode;

	Action m_OnClose;

	public void Open(Action onClose)
	{
		m_OnClose = onClose;
		m_InputCode.value = string.Empty;
		gameObject.SetActive(true);
	}

	void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button Close":
			Close();
			break;
		case "Button OK":
			// An empty code sends nothing.
			if (!string.IsNullOrEmpty(m_InputCode.value))
			{
				RequestMutualFollow(m_InputCode.value, true);
			}
			break;
		}
	}

	void RequestMutualFollow(string code, bool dryRun)
	{
		MutualFollowModel.Request request = new MutualFollowModel.Request();
		request.targetCode = code;
		// The server gets the flag as an int: 1 for the dry run, 0 for the real follow.
		request.dryRun = dryRun ? 1 : 0;

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<MutualFollowModel.Request, MutualFollowModel>(MutualFollowModel.Request.path, request, delegate(MutualFollowModel ret)
		{
			// The block is cleared before any dialog opens, on every outcome.
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
				return;
			}
			if (dryRun)
			{
				string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MUTUALFOLLOW_CONFIRM), ret.result.targetUserName);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, delegate(Dialog.Result sel)
				{
					if (sel == Dialog.Result.Yes)
					{
						// The code captured for the dry run is sent, not the input's current
						// value.
						RequestMutualFollow(code, false);
					}
				});
				return;
			}
			string complete = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MUTUALFOLLOW_COMPLETE), ret.result.targetUserName);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, complete, delegate(Dialog.Result sel)
			{
				// The page closes only after the completion dialog. Errors leave it open with the
				// code kept.
				Close();
			});
		});
	}

	void Close()
	{
		// This page never deactivates itself; hiding is left to m_OnClose.
		if (m_OnClose != null)
		{
			m_OnClose();
		}
	}
}
