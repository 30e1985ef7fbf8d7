using System;
using UnityEngine;

/// <summary>
/// The character that joins in the area's talk: its picture, name and message; a tap closes it.
/// </summary>
public class UI_AreaRewardChara : MonoBehaviour
{
	[SerializeField]
	private UITexture	m_TextureChara	= null;
	[SerializeField]
	private UILabel		m_LabelName		= null;
	[SerializeField]
	private UILabel		m_LabelMessage	= null;

	private Action m_OnClose;

	public void Open(UnitModel.Param unit, string message, Action onClose)
	{
		m_OnClose = onClose;
		m_LabelName.text	= unit.Card.name;
		m_LabelMessage.text	= message;
		m_TextureChara.mainTexture = Singleton<ResourceManager>.I.Load(unit.Card.GetImagePath(CardModel.Param.ImageKind.Icon)) as Texture2D;
	}

	private void OnClick()
	{
		Action onClose = m_OnClose;
		m_OnClose = null;
		if (onClose != null)
			onClose();
	}
}
