/*
 * Coordinates a group of tab items so that selecting one deselects the previous one. Start hands
 * each item OnTabChanged as its click callback, which also starts it deselected, then selects the
 * default tab if one is set. Each selection is forwarded to m_OnTabChanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_Tab : MonoBehaviour
{
	//	================================
	//	アクセサ
	//	================================
	public delegate void OnSelectTab(UI_TabItem tabItem);
	
	//	================================
	//	むき出しパラメータ
	//	================================
	[SerializeField] UI_TabItem m_DefaultTab;
	/// <summary>
	/// Every item here is opened in Start; the default tab is selected even if it is not in this
	/// list.
	/// </summary>
	[SerializeField] List<UI_TabItem> m_TabItems = new List<UI_TabItem>();
	
	//	================================
	//	パブリックパラメータ
	//	================================
	public OnSelectTab m_OnTabChanged;
	
	//	================================
	//	プライベートパラメータ
	//	================================
	UI_TabItem m_CurrTabItem;
	
	//	================================
	//	メソッド
	//	================================
	void Start()
	{
		if( m_TabItems.Count > 0 )
		{
			for( int i = 0; i < m_TabItems.Count; i ++ )
			{
				m_TabItems[i].Open(OnTabChanged);
			}
		}
		
		if( m_DefaultTab != null )
		{
			OnTabChanged(m_DefaultTab);
		}
	}
	
	void OnTabChanged(UI_TabItem item)
	{
		if( item == null )
		{
			return;
		}
		
		// Clicking the current tab again deselects and reselects it and still fires
		// m_OnTabChanged.
		if( m_CurrTabItem != null )
		{
			m_CurrTabItem.IsSelect = false;
		}
		
		item.IsSelect = true;
		m_CurrTabItem = item;
		
		if( m_OnTabChanged != null )
		{
			m_OnTabChanged(item);
		}
	}
	
	/// <summary>
	/// タブ変更を無効にする
	/// </summary>
	public void DisableTabChange()
	{
		// Works through each item's EnableSelect, which toggles only the collider on its off-state
		// object.
		for( int i = 0; i < m_TabItems.Count; i ++ )
		{
			m_TabItems[i].EnableSelect(false);
		}
	}
	
	/// <summary>
	/// タブ変更を有効にする
	/// </summary>
	public void EnableTabChange()
	{
		for( int i = 0; i < m_TabItems.Count; i ++ )
		{
			m_TabItems[i].EnableSelect(true);
		}
	}
}
