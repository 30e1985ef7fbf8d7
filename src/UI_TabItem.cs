/*
 * One tab's selectable view: IsSelect shows either the on or the off object, and Open stores the
 * group's callback, hooks the collider's click to it and starts deselected.
 */
using UnityEngine;

public class UI_TabItem : MonoBehaviour
{
	//	================================
	//	accessor
	//	================================
	public bool IsSelect
	{
		get{ return m_IsSelect; }
		set{
			m_IsSelect = value;
			
			m_OnUI.SetActive(m_IsSelect);
			m_OffUI.SetActive(!m_IsSelect);
		}
	}
	
	//	================================
	//	むき出しパラメータ
	//	================================
	[SerializeField] GameObject m_OnUI;
	[SerializeField] GameObject m_OffUI;
	[SerializeField] UIEventListener m_SelectCollider;
	
	//	================================
	//	プライベートパラメータ
	//	================================
	UI_Tab.OnSelectTab m_OnSelectTab;
	
	bool m_IsSelect;
	
	//	================================
	//	メソッド
	//	================================
	/// <summary>
	/// タブを開く
	/// </summary>
	public void Open(UI_Tab.OnSelectTab onSelectTab)
	{
		//	コールバック登録
		m_OnSelectTab = onSelectTab;
		// Uses +=, so each Open call adds another click handler.
		m_SelectCollider.onClick += OnSelect;
		
		IsSelect = false;
	}
	
	void OnSelect(GameObject gObj)
	{
		if( m_OnSelectTab != null )
		{
			m_OnSelectTab(this);
		}
	}
	
	/// <summary>
	/// Only affects a BoxCollider on m_OffUI; without one, this does nothing.
	/// </summary>
	public void EnableSelect(bool enable)
	{
		BoxCollider box = m_OffUI.GetComponent<BoxCollider>();
		if( box != null )
		{
			box.enabled = enable;
		}
	}
}
