using UnityEngine;

/// <summary>
/// The opinion page of the menu: the player types a message and sends it to the server.
/// </summary>
public class UI_Opinion : MonoBehaviour
{
	[SerializeField]
	UIInput m_InputMessage;

	public void Open()
	{
		m_InputMessage.value = string.Empty;
		gameObject.SetActive(true);
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button Close":
			Close();
			break;
		case "Button Send":
			// The input is sent as it stands.
			RequestPost();
			break;
		}
	}

	void RequestPost()
	{
		OpinionPostModel.Request request = new OpinionPostModel.Request();
		request.msg = m_InputMessage.value;

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<OpinionPostModel.Request, OpinionPostModel>(OpinionPostModel.Request.URL, request, delegate(OpinionPostModel ret)
		{
			// The block is cleared before either dialog opens.
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
				return;
			}
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_OPINION_COMPLETE), delegate(Dialog.Result sel)
			{
				// The page closes only after the success dialog. On error it stays open with the
				// message kept.
				Close();
			});
		});
	}
}
