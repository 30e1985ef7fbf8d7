/*
 * Shows one stock item as a button. SetItem fills the texture, shine animation and count label,
 * and a press raises OnPushItem with the item. The texture dictionary from SetItem is kept so
 * RefreshItem can redraw a changed item without being given it again.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Item list item button.
/// </summary>
public class UI_ItemListItemButton : MonoBehaviour {
	/// <summary> Item object</summary> 
	private ItemModel.Param m_Item;
	/// <summary> Info text </summary>
	[SerializeField] private UILabel m_LabelNum;
	/// <summary> Item Texture </summary>
	[SerializeField] private UITexture m_ItemTexture;
	[SerializeField] private UISpriteAnimation m_ItemShineAnim;

    private Dictionary<string, Texture2D> m_Textures;
    public Action<ItemModel.Param> OnPushItem;

    /// <summary>
    /// Sets the item.
    /// </summary>
    /// <param name="item">Item.</param>
    public void SetItem(ItemModel.Param item, Dictionary<string, Texture2D> textures)
    {
        m_Textures = textures;

        m_Item = item;
        // The texture shows only when the dictionary holds the item's image path; otherwise the
        // texture object keeps whatever state it had.
        if (textures.ContainsKey(m_Item.GetImagePath()))
        {
            m_ItemTexture.gameObject.SetActive(true);
			m_ItemTexture.mainTexture = textures[m_Item.GetImagePath()];
		}
		// Each display effect picks its own sweep animation prefix; any other effect hides the
		// shine.
		switch( m_Item.ItemDisplayEffect_ )
		{
			case ItemModel.Param.ItemDisplayEffect.Normal:
				m_ItemShineAnim.gameObject.SetActive(true);
				m_ItemShineAnim.namePrefix = "item_sweep01_";
				break;
			case ItemModel.Param.ItemDisplayEffect.High:
				m_ItemShineAnim.gameObject.SetActive(true);
				m_ItemShineAnim.namePrefix = "item_sweep02_";
				break;
			case ItemModel.Param.ItemDisplayEffect.Star:
				m_ItemShineAnim.gameObject.SetActive(true);
				m_ItemShineAnim.namePrefix = "item_sweep03_";
				break;
			default:
				m_ItemShineAnim.gameObject.SetActive(false);
				break;
		}
		
		// Counts above 9999 read as 9999+, e.g. 12000 shows 9999+ after the OTHERITEM_CROSS
		// message text.
		m_LabelNum.text	= Singleton<MessageManager>.I.GetMessage(Message.Common_msg.OTHERITEM_CROSS) + (m_Item.num <= 9999 ? m_Item.num.ToString() : "9999+");
    }

	public ItemModel.Param GetItem()
	{
		return m_Item;
	}

    public void RefreshItem(ItemModel.Param item)
    {
        SetItem(item, m_Textures);
    }

	/// <summary>
	/// Raises the button event.
	/// </summary>
	/// <param name="buttonObj">Button object.</param>
	private void OnButton( GameObject buttonObj ) {
		switch( buttonObj.name ) {
            case "Button Item":
                // Presses are ignored until an item is set and a listener is attached.
                if (m_Item != null && OnPushItem != null)
                {
                    OnPushItem(m_Item); 
                }
                break;
	 	}
	}
}
