using UnityEngine;

/// <summary>
/// The waiting notice of co-op: while a party is made, and while the room waits for every member
/// to confirm the start. One notice at a time, above the screens.
/// </summary>
public class UI_WaitStatusDialog : MonoBehaviour
{
	public enum WaitStatus
	{
		CREATE_PARTY,
		CONFIRM_WAITING,
	}

	[SerializeField]
	private UILabel m_LabelMessage = null;

	private static UI_WaitStatusDialog s_Dialog;

	public static void OpenWaitStatusDialog(WaitStatus status)
	{
		CloseWaitStatusDialog();
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_WaitStatusDialog")) as GameObject;
		obj.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		s_Dialog = obj.GetComponent<UI_WaitStatusDialog>();
		s_Dialog.m_LabelMessage.text = Singleton<MessageManager>.I.GetMessage(status == WaitStatus.CREATE_PARTY ? Message.Common_msg.PORTAL_CREATE : Message.Common_msg.PORTAL_WAIT_OTHER);
	}

	public static void CloseWaitStatusDialog()
	{
		if (s_Dialog != null)
			Destroy(s_Dialog.gameObject);
		s_Dialog = null;
	}

	public static void ShowConfirmWaitingMessage()
	{
		OpenWaitStatusDialog(WaitStatus.CONFIRM_WAITING);
	}

	public static void CloseConfirmWaitngMessage()
	{
		CloseWaitStatusDialog();
	}
}
