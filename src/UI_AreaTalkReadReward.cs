using System;
using UnityEngine;

/// <summary>
/// The reward of reading an area talk, shown over the map: the reward's picture and count. The
/// reward goes to the present box, whose count the answer brings. Closing it (a tap) hands control
/// back to the map.
/// </summary>
public class UI_AreaTalkReadReward : MonoBehaviour
{
	[SerializeField]
	UITexture m_TextureReward;

	[SerializeField]
	UILabel m_LabelNum;

	Action m_OnClose;

	public void SetupReward(TalkReadModel.Param result, Action onClose)
	{
		m_OnClose = onClose;
		Singleton<GlobalDataManager>.I.m_Player.status.presentNum = result.presentNum;
		m_TextureReward.mainTexture = Resources.Load(result.reward.pImagePath) as Texture;
		m_LabelNum.text = result.reward.rewardNum.ToString();
		gameObject.SetActive(true);
	}

	public void ResetDelegateFunc()
	{
		m_OnClose = null;
	}

	/// <summary>Hides the reward; the map gets control back only when asked.</summary>
	public void Close(bool callDelegate)
	{
		gameObject.SetActive(false);
		Action onClose = m_OnClose;
		m_OnClose = null;
		if (callDelegate && onClose != null)
		{
			onClose();
		}
	}

	void OnButton(GameObject buttonObj)
	{
		Close(true);
	}
}
