using Message;
using UnityEngine;

/// <summary>
/// Offers a co-op player to continue the quest for jewels: shows who is to continue, the jewels
/// held and the continues left; its buttons report Continue or Retire, closing calls onComplete.
/// </summary>
public class UI_CoopContinueDialog : MonoBehaviour
{
	public enum ButtonType
	{
		Continue,
		Retire,
	}

	[SerializeField]
	private UILabel m_LabelTarget;
	[SerializeField]
	private UILabel m_LabelJewel;
	[SerializeField]
	private UILabel m_LabelRemainCount;

	private System.Action<ButtonType> m_OnButton;
	private System.Action m_OnComplete;

	public void Init()
	{
		gameObject.SetActive(false);
	}

	public bool IsEnable()
	{
		return gameObject.activeInHierarchy;
	}

	public void Open(string userName, int jewelNum, int remainContinueCount, System.Action<ButtonType> onButton, System.Action onComplete)
	{
		m_OnButton = onButton;
		m_OnComplete = onComplete;
		m_LabelTarget.text = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.COOP_CONTINUE_TARGET), userName);
		m_LabelJewel.text = jewelNum.ToString();
		m_LabelRemainCount.text = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.CONTINUE_REMAIN_COUNT), remainContinueCount);
		gameObject.SetActive(true);
	}

	public void OnButton(GameObject buttonObj)
	{
		ButtonType type = buttonObj.name == "Button Continue" ? ButtonType.Continue : ButtonType.Retire;
		if (m_OnButton != null) m_OnButton(type);
		Close();
	}

	public void Close()
	{
		gameObject.SetActive(false);
		System.Action onComplete = m_OnComplete;
		m_OnComplete = null;
		m_OnButton = null;
		if (onComplete != null) onComplete();
	}
}
