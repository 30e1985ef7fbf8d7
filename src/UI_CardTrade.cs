using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// カード交換の入手演出: shows each character received in turn; a tap goes to the next, and after
/// the last the caller's completion runs.
/// </summary>
public class UI_CardTrade : MonoBehaviour
{
	[SerializeField] private UILabel m_LabelName;
	[SerializeField] private UILabel m_LabelPreName;
	[SerializeField] private UILabel m_LabelRarity;

	private List<UnitModel.Param> m_Units;
	private Action m_OnComplete;
	private int m_Index;

	public void Open(List<UnitModel.Param> units, Action onComplete)
	{
		m_Units = units;
		m_OnComplete = onComplete;
		m_Index = 0;
		Show();
	}

	private void OnClick()
	{
		if (m_Units == null)
		{
			return;
		}
		m_Index++;
		Show();
	}

	private void Show()
	{
		if (m_Index >= m_Units.Count)
		{
			m_Units = null;
			if (m_OnComplete != null)
			{
				m_OnComplete();
			}
			return;
		}
		var card = m_Units[m_Index].Card;
		m_LabelName.text = card.name;
		m_LabelPreName.text = card.preName;
		m_LabelRarity.text = card.rar.ToString();
		Singleton<SoundManager>.I.PlayVoice(card.cardId, SoundManager.VoiceType.Join);
	}
}
