using UnityEngine;

/// <summary>
/// Head of the purchase list: the next VIP level and how much more the player must buy to reach
/// it.
/// </summary>
public class UI_VipNextLevelHead : MonoBehaviour
{
	[SerializeField]
	UILabel m_LabelUntilLvUp;

	[SerializeField]
	UIWidget m_Bg;

	public void Open(int nextLevel)
	{
		UserStatusModel.Param status = Singleton<GlobalDataManager>.I.m_Player.status;
		int rest = Mathf.Max(0, status.vipNextLevelRequiredGold - status.totalBoughtGold);
		m_LabelUntilLvUp.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIP_UNTIL_LVUP), rest, nextLevel);
	}

	/// <summary>The size the head takes in the list (width, height).</summary>
	public Vector3 DrawingDimention()
	{
		return new Vector3(m_Bg.width, m_Bg.height, 0f);
	}
}
