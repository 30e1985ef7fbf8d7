using UnityEngine;

/// <summary>
/// One row flown in after a VIP level-up: a reward of the new level or one of its new powers.
/// GetPowerNameByType gives the text of a power for the level pages too.
/// </summary>
public class UI_VipLvUpItem : FeatureBase
{
	public enum VIP_POWER_TYPE
	{
		PVP,
		QUEST,
		AUTOBATTLE,
		ADVANCEDBM,
		SECRETBM,
		COST,
		CARPENTER,
		GODGACHA
	}

	[SerializeField]
	UILabel m_LabelMessage;

	[SerializeField]
	UITexture m_TexturePower;

	[SerializeField]
	GameObject m_IconRoot;

	UI_VipIcon m_Icon;

	public static string GetPowerNameByType(VIP_POWER_TYPE type, int value)
	{
		Message.Common_msg msg;
		switch (type)
		{
		case VIP_POWER_TYPE.PVP:		msg = Message.Common_msg.VIP_PVP; break;
		case VIP_POWER_TYPE.QUEST:		msg = Message.Common_msg.VIP_DUNGEON; break;
		case VIP_POWER_TYPE.AUTOBATTLE:	msg = Message.Common_msg.VIP_SWEEP; break;
		case VIP_POWER_TYPE.ADVANCEDBM:	msg = Message.Common_msg.VIP_START_BLACKMARKET02; break;
		case VIP_POWER_TYPE.SECRETBM:	msg = Message.Common_msg.VIP_START_BLACKMARKET03; break;
		case VIP_POWER_TYPE.COST:		msg = Message.Common_msg.VIP_COST; break;
		case VIP_POWER_TYPE.CARPENTER:	msg = Message.Common_msg.VIP_CARPENTER; break;
		default:						msg = Message.Common_msg.VIP_MARKET; break;
		}
		return string.Format(Singleton<MessageManager>.I.GetMessage(msg), value);
	}

	/// <summary>A reward of the new level, drawn as its icon and name.</summary>
	public void Open(VipRewardTemplate reward)
	{
		m_TexturePower.gameObject.SetActive(false);
		m_Icon = CNFeatureManager.I.AppendUI<UI_VipIcon>("UI_VipIcon", m_IconRoot.transform, null);
		m_Icon.Open(reward, false, null);
		m_LabelMessage.text = string.Format("{0} x{1}", reward.name, reward.Num);
	}

	/// <summary>A new power of the level, drawn as its picture and text.</summary>
	public void Open(CheckVipModel.Param.VipLvUpPowerDesc power)
	{
		m_TexturePower.gameObject.SetActive(true);
		m_TexturePower.mainTexture = Resources.Load(power.img) as Texture;
		m_LabelMessage.text = power.message;
	}
}
