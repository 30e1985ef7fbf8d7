/*
 * Shows a required and an owned resource amount and flags a shortfall. Debris shows both as plain
 * numbers, while Gold and Soul show "x" plus the requirement and a formatted message for the owned
 * amount. When owned covers required, the lack tween stops and the owned label gets a fixed color;
 * otherwise the tween is enabled.
 */
using UnityEngine;

public class UI_SynthesisCost : MonoBehaviour
{
	public enum Type
	{
		Debris = 0x0,
		Gold = 0x00000001,
		Soul = 0x00000002,
	}
	[SerializeField]
	private UILabel m_LabelRequire;
	[SerializeField]
	private UILabel m_LabelOwned;
	[SerializeField]
	private TweenColor m_LackColorTween;
	
	private int m_Require;
	private int m_Owned;

	private Type	m_Type;

	private Color	stockStringColor = new Color(107.0f/255.0f, 85.0f/255.0f, 52.0f/255.0f, 1.0f);
	

	public void UpdateEffect(int require, int owned, Type type = Type.Gold)
	{
		m_Require = require;
		m_Owned = owned;
		m_Type = type;

		switch(m_Type)
		{
			case Type.Debris:
				m_LabelRequire.text =  m_Require.ToString();
				m_LabelOwned.text =  m_Owned.ToString();
				break;
			case Type.Gold:
			case Type.Soul:				
				m_LabelRequire.text = "x" + m_Require;
				m_LabelOwned.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_HOLDER_NUM_SOUL), m_Owned);
				break;
		}

		if (IsEnough())
		{
			if (m_LackColorTween != null)
			{
				m_LackColorTween.enabled = false;
			}
			m_LabelOwned.color = stockStringColor;
		}
		else if (m_LackColorTween != null)
		{
			m_LackColorTween.enabled = true;
		}
	}

	/// <summary>
	/// Uses the values stored by the last UpdateEffect call; before any call both are 0, so it
	/// returns true.
	/// </summary>
	public bool IsEnough()
	{
		return m_Require <= m_Owned;
	}
}
