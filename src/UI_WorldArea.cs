using System;
using UnityEngine;

/// <summary>
/// One area on the world map: its picture and name, the New and Clear marks, a lock over an area
/// not yet open, and the button of its rewards.
/// </summary>
public class UI_WorldArea : MonoBehaviour
{
	[SerializeField]
	private UITexture	m_TextureArea		= null;
	[SerializeField]
	private UITexture	m_TextureAreaName	= null;
	[SerializeField]
	private UISprite	m_SpriteNew			= null;
	[SerializeField]
	private UISprite	m_SpriteClear		= null;
	[SerializeField]
	private UISprite	m_SpriteLock		= null;
	[SerializeField]
	private UIButton	m_ButtonReward		= null;

	public AreaModel.Param m_Area;

	private Action<UI_WorldArea> m_OnClick;
	private Action<UI_WorldArea> m_OnClickReward;

	public void OpenImmediate(AreaModel.Param area, Texture texArea, Texture texAreaName, Action<UI_WorldArea> onClick, Action<UI_WorldArea> onClickReward)
	{
		m_Area			= area;
		m_OnClick		= onClick;
		m_OnClickReward	= onClickReward;

		m_TextureArea.mainTexture		= texArea;
		m_TextureAreaName.mainTexture	= texAreaName;
		m_SpriteNew.gameObject.SetActive(area.AreaStatus == AreaModel.Param.Status.New);
		m_SpriteClear.gameObject.SetActive(area.AreaStatus == AreaModel.Param.Status.Cleared);
		m_SpriteLock.gameObject.SetActive(area.AreaStatus == AreaModel.Param.Status.Lock);
		gameObject.SetActive(true);
	}

	public void CleanUpAssets()
	{
		m_TextureArea.mainTexture		= null;
		m_TextureAreaName.mainTexture	= null;
	}

	// A locked area answers no tap.
	private void OnClick()
	{
		if (m_Area == null || m_Area.AreaStatus == AreaModel.Param.Status.Lock)
			return;
		if (m_OnClick != null)
			m_OnClick(this);
	}

	public void OnClickReward()
	{
		if (m_OnClickReward != null)
			m_OnClickReward(this);
	}
}
