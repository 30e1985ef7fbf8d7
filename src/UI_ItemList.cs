/*
 * Hosts the item list screen. It swaps one tab prefab at a time (rune, consumption or other items)
 * under a shared anchor and routes item presses to the sale or use windows. It can also hand the
 * screen over to a black market window. Open wires the sale and use windows' refresh callbacks to
 * RefreshView, and closing is reported only through m_OnClose.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Item list.
/// </summary>
public class UI_ItemList : MonoBehaviour {
	/// <summary> Item list from server </summary>
	private List<ItemModel.Param> m_Items = new List<ItemModel.Param>();
	private UI_RuneTab m_RuneTab;
	private UI_ConsumptionItemTab m_ConsumptionItemTab;
	private UI_OtherItemTab m_OtherItemTab;
    private UI_BlackMarket m_BlackMarketTab;

    /// <summary>
    /// Whether the outer top and bottom menus were active when the black market opened, restored
    /// when it closes.
    /// </summary>
    bool m_OriginTopMenuState;
    bool m_OriginBottomMenuState;

	[SerializeField] private UI_ItemSale m_ItemSale;
	[SerializeField] private UI_ItemUse m_ItemUse;
	[SerializeField] private GameObject m_PlaceRuneList;
	[SerializeField] private UISprite m_SpriteButtonRune;
	[SerializeField] private UISprite m_SpriteButtonRuneTxt;
	[SerializeField] private UISprite m_SpriteButtonConsumption;
	[SerializeField] private UISprite m_SpriteButtonConsumptionTxt;
	[SerializeField] private Color m_TabButtonDeactiveColor;
    public Action m_OnClose;

    public void Open(List<ItemModel.Param> items)
    {
        m_Items = items;

        // Starting with both windows closed and the rune tab open gives the screen a fixed first
        // state.
        CloseSellWindow();
        CloseUseWindow();
        OpenRuneTab();
        
        // After a sale or use, the window passes the new list back here so the open tab is rebuilt
        // from it.
        m_ItemSale.OnCompleteSale = RefreshView;
        m_ItemUse.OnRefresh = RefreshView;
    }

    public void RefreshView(List<ItemModel.Param> items)
    {
        m_Items = items;
        // Only the rune and consumption tabs are refreshed; the other-items tab keeps the list it
        // opened with.
        if (m_RuneTab != null)
        {
            m_RuneTab.RefreshItems(m_Items);
        }

        if (m_ConsumptionItemTab != null)
        {
            m_ConsumptionItemTab.RefreshItems(m_Items);
        }
    }
	
	/// <summary>
	/// Close item list.
	/// </summary>
	public void Close() {
		// 閉じる完了通知送信
		if(m_OnClose!=null)
			m_OnClose();

	}

    void ClearTabs()
    {
        if (m_RuneTab != null)
        {
            Destroy(m_RuneTab.gameObject);
            m_RuneTab = null;
        }

        if (m_ConsumptionItemTab != null)
        {
            Destroy(m_ConsumptionItemTab.gameObject);
            m_ConsumptionItemTab = null;
        }

        if (m_OtherItemTab != null)
        {
            Destroy(m_OtherItemTab.gameObject);
            m_OtherItemTab = null;
        }

        // Every tab switch reloads m_Items from the player's stock, so the list given to Open is
        // replaced before the first tab is built.
        m_Items = Singleton<GlobalDataManager>.I.m_Player.stockItems;
    }
 
	private void OpenRuneTab()
	{
		ClearTabs();

        GameObject tab = Instantiate(Resources.Load("UI/Prefabs/UI_RuneTab")) as GameObject;
        // Resetting scale and position after reparenting keeps the prefab's layout under the
        // anchor.
        tab.transform.parent = m_PlaceRuneList.transform;
        tab.transform.localScale = Vector3.one;
        tab.transform.localPosition = Vector3.zero;

        m_RuneTab = tab.GetComponent<UI_RuneTab>();
        m_RuneTab.Open(m_Items);

        m_RuneTab.OnPushItem = OpenSellWindow;
		
		// The open tab's button takes m_TabButtonDeactiveColor and the other turns white; opening
		// the other-items tab leaves both colours as they were.
		m_SpriteButtonRune.color = m_SpriteButtonRuneTxt.color = m_TabButtonDeactiveColor;
		m_SpriteButtonConsumption.color = m_SpriteButtonConsumptionTxt.color = Color.white;
	}
	
	private void OpenConsumptionItemTab()
	{
		ClearTabs();
        GameObject tab = Instantiate(Resources.Load("UI/Prefabs/UI_ConsumptionItemTab")) as GameObject;
        tab.transform.parent = m_PlaceRuneList.transform;
        tab.transform.localScale = Vector3.one;
        tab.transform.localPosition = Vector3.zero;

        m_ConsumptionItemTab = tab.GetComponent<UI_ConsumptionItemTab>();
        m_ConsumptionItemTab.Open(m_Items);
        m_ConsumptionItemTab.OnPushItem = OpenUseWindow;
		
		m_SpriteButtonRune.color = m_SpriteButtonRuneTxt.color = Color.white;
		m_SpriteButtonConsumption.color = m_SpriteButtonConsumptionTxt.color = m_TabButtonDeactiveColor;

        m_ConsumptionItemTab.m_OnOpenBlackMarket = OpenBlackMarketTab;
	}
	
	private void OpenOtherItemTab()
	{
		ClearTabs();
        GameObject tab = Instantiate(Resources.Load("UI/Prefabs/UI_OtherItemTab")) as GameObject;
        tab.transform.parent = m_PlaceRuneList.transform;
        tab.transform.localScale = Vector3.one;
        tab.transform.localPosition = Vector3.zero;

        m_OtherItemTab = tab.GetComponent<UI_OtherItemTab>();
        m_OtherItemTab.Open(m_Items);
        // Items in this tab have no press action.
        m_OtherItemTab.OnPushItem = null;
	}
	
	
	/// <summary>
	/// Opens the sell window.
	/// </summary>
	/// <param name="item">Item.</param>
	private void OpenSellWindow(ItemModel.Param item)
    {
        m_ItemSale.Open(item);
	}
	
	/// <summary>
	/// Closes the sell window.
	/// </summary>
	private void CloseSellWindow()
    {
        m_ItemSale.Close();
	}
	
	/// <summary>
	/// Opens the use window.
	/// </summary>
	/// <param name="item">Item.</param>
	private void OpenUseWindow(ItemModel.Param item)
    {
        m_ItemUse.Open(item);
	}
	
	/// <summary>
	/// Closes the use window.
	/// </summary>
	private void CloseUseWindow()
    {
        m_ItemUse.Close();
	}

    private void RefreshSellWindow()
    {
        
    }

    private void OpenBlackMarketTab(bool isOpen)
    {
        GameObject tab = Instantiate(Resources.Load("Resources_CN/UI/Prefabs/UI_BlackMarket")) as GameObject;
        tab.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
        tab.transform.localScale = Vector3.one;
        tab.transform.localPosition = Vector3.zero;

		// メニューの状態を記憶
		m_OriginTopMenuState    = Singleton<OutGameManager>.I.Menu.IsActiveTopMenu();
        m_OriginBottomMenuState = Singleton<OutGameManager>.I.Menu.IsActiveBottomMenu();

		m_BlackMarketTab = tab.GetComponent<UI_BlackMarket>();
        gameObject.SetActive(false);
        m_BlackMarketTab.Open();
        m_BlackMarketTab.setIsHideMenu(true,true);
        // The black market reports its close through this callback, which destroys it and restores
        // this screen.
        m_BlackMarketTab.OnClose = destroyBlackMarket;
    }

    public void destroyBlackMarket(bool ret)
    {
        this.gameObject.SetActive(true);
        if (m_BlackMarketTab != null)
        {
            // Setting hide flags to the opposite of the saved active states puts the menus back as
            // they were.
            m_BlackMarketTab.setIsHideMenu(!m_OriginTopMenuState, !m_OriginBottomMenuState);
            UnityEngine.Object.Destroy(m_BlackMarketTab.gameObject);
            m_BlackMarketTab = null;
        }
		
		Singleton<UIManager>.I.UIParent.gameObject.SetActive(true);
		
		// Returning from the black market closes the item list as well, through m_OnClose.
		Close();

        m_Items = Singleton<GlobalDataManager>.I.m_Player.stockItems;
    }
	
	/// <summary>
	/// Raises the button event.
	/// </summary>
	/// <param name="buttonObj">Button object.</param>
	private void OnButton( GameObject buttonObj ) {
		switch( buttonObj.name ) {

			// Cases match button GameObject names.
			case "Button Back":
				this.Close();
				break;

			case "Button Rune":
				OpenRuneTab();
			 	break;
				
			case "Button Consumption":
			 	OpenConsumptionItemTab();
			 	break;
				
			case "Button Others":
			 	OpenOtherItemTab();
			 	break;

            case "Button BlackMarket":
                this.OpenBlackMarketTab(true);
                break;

	 	}
	}
}
