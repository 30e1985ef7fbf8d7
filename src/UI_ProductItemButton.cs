/*
 * Shows one market product in a shop cell and passes clicks on it to the OnPushItem or
 * OnPurchaseItem callbacks. SetItem calls SetProductInfo first, which sets the currency icon,
 * name, cost, sold-out state, rarity stars and fragment marks. SetItem then stores the product and
 * sets the icon, texture size, count label and background for the market type. The stored product
 * is the one the click handlers pass on, so SetProductInfo alone leaves it unchanged, and clicks
 * before SetItem do nothing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_ProductItemButton : MonoBehaviour
{
	[SerializeField]
	private UILabel m_LabelNum;

	[SerializeField]
	private UITexture m_ItemTexture;

	[SerializeField]
	private UISpriteAnimation m_ItemShineAnim;

	[SerializeField]
	private UILabel m_ProductName;

	[SerializeField]
	private UILabel m_ProductCost;

	[SerializeField]
	private GameObject m_CrystalIcon;

	[SerializeField]
	private GameObject m_MoneyIcon;

	[SerializeField]
	private UISprite m_PropertyIcon;

	[SerializeField]
	private GameObject m_DefaultIcon;

	[SerializeField]
	private UISprite m_CommonIcon;

	[SerializeField]
	private List<UISprite> m_Stars;

	[SerializeField]
	private GameObject m_StarPositionObj;

	[SerializeField]
	private GameObject m_SoldOutCover;

	[SerializeField]
	private UISprite m_ItemIconBg;

	[SerializeField]
	private GameObject m_FragmentObj;

	[SerializeField]
	private UISprite m_ProductTypePicture;

	private CNMarketModel.Param.MarketInfo.ProductInfo m_Item;

	public global::System.Action<CNMarketModel.Param.MarketInfo.ProductInfo> OnPushItem;

	public global::System.Action<CNMarketModel.Param.MarketInfo.ProductInfo> OnPurchaseItem;

	public void SetProductInfo(CNMarketModel.Param.MarketInfo.ProductInfo item)
	{
		// Hides all three currency icons first so a reused cell shows only the one matching this
		// product; a currency type not listed here leaves all three hidden.
		m_CrystalIcon.gameObject.SetActive(false);
		m_MoneyIcon.gameObject.SetActive(false);
		m_PropertyIcon.gameObject.SetActive(false);
		if (item.CurrencyType_ == CNMarketModel.Param.MarketInfo.ProductInfo.CurrencyType.Money)
		{
			m_MoneyIcon.gameObject.SetActive(true);
		}
		else if (item.CurrencyType_ == CNMarketModel.Param.MarketInfo.ProductInfo.CurrencyType.Crystal)
		{
			m_CrystalIcon.gameObject.SetActive(true);
		}
		else if (item.CurrencyType_ == CNMarketModel.Param.MarketInfo.ProductInfo.CurrencyType.ArenaPoint)
		{
			m_PropertyIcon.gameObject.SetActive(true);
			m_PropertyIcon.spriteName = "GP_icon";
		}
		else if (item.CurrencyType_ == CNMarketModel.Param.MarketInfo.ProductInfo.CurrencyType.ScorePoint)
		{
			m_PropertyIcon.gameObject.SetActive(true);
			m_PropertyIcon.spriteName = "CP_icon";
		}
		m_ProductName.text = item.name;
		m_ProductCost.text = item.cost.ToString();
		m_SoldOutCover.gameObject.SetActive(false);
		// Any positive status counts as sold out: the cover is shown and every child UIButton
		// collider is disabled so it cannot be tapped. Zero or below turns them back on, which a
		// reused cell needs.
		if (item.status > 0)
		{
			m_SoldOutCover.gameObject.SetActive(true);
			UIButton[] buttons = GetComponentsInChildren<UIButton>();
			foreach (UIButton button in buttons)
			{
				if (button != null && button.collider != null)
				{
					button.collider.enabled = false;
				}
			}
		}
		else
		{
			foreach (UIButton button in GetComponentsInChildren<UIButton>())
			{
				if (button != null && button.collider != null)
				{
					button.collider.enabled = true;
				}
			}
		}
		int productRarity = item.getProductRarity();
		// Each star gets the same sprite and only the first productRarity are shown, e.g. rarity 3
		// with five stars shows indices 0 to 2 and hides 3 and 4. At zero or below the stars keep
		// their previous state.
		if (productRarity > 0)
		{
			foreach (var star in m_Stars.Select((UISprite v, int i) => new { v, i }))
			{
				star.v.spriteName = item.getRaritySprite();
				star.v.gameObject.SetActive(star.i < productRarity);
			}
		}
		m_FragmentObj.SetActive(false);
		// Character and weapon fragments and weapon products get the type picture. Its sprite
		// changes only when a non-empty name comes back; otherwise it keeps the previous one.
		bool showTypePicture = item.GetItemCategoryGroup() == ItemModel.Param.CategoryGroup.Debris_Character || item.GetItemCategoryGroup() == ItemModel.Param.CategoryGroup.Debris_Weapon || item.ProductType_ == CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Weapon;
		m_ProductTypePicture.gameObject.SetActive(showTypePicture);
		if (showTypePicture && !string.IsNullOrEmpty(item.getProductTypeSprite()))
		{
			m_ProductTypePicture.spriteName = item.getProductTypeSprite();
		}
		m_FragmentObj.SetActive(item.GetItemCategoryGroup() == ItemModel.Param.CategoryGroup.Debris_Character || item.GetItemCategoryGroup() == ItemModel.Param.CategoryGroup.Debris_Weapon);
	}

	public void SetItem(CNMarketModel.Param.MarketInfo.ProductInfo item, Dictionary<string, Texture2D> textures, CNMarketModel.MarketType marketType = CNMarketModel.MarketType.Normal)
	{
		SetProductInfo(item);
		m_Item = item;
		// Both icons are optional and skipped when unassigned; the default icon appears only for
		// Soul products.
		if (m_DefaultIcon != null)
		{
			m_DefaultIcon.gameObject.SetActive(item.ProductType_ == CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Soul);
		}
		if (m_CommonIcon != null)
		{
			if (item.ProductType_ == CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Money)
			{
				m_CommonIcon.gameObject.SetActive(true);
				m_CommonIcon.spriteName = "item_gold_mid";
			}
			else if (item.ProductType_ == CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Crystal)
			{
				m_CommonIcon.gameObject.SetActive(true);
				m_CommonIcon.spriteName = "item_gem_mid";
			}
			else
			{
				m_CommonIcon.gameObject.SetActive(false);
			}
		}
		// The texture is applied only when the image path is non-empty and found in the
		// dictionary; otherwise the texture object keeps its previous state and size.
		if (!string.IsNullOrEmpty(m_Item.GetImagePath()) && textures.ContainsKey(m_Item.GetImagePath()))
		{
			m_ItemTexture.gameObject.SetActive(true);
			m_ItemTexture.mainTexture = textures[m_Item.GetImagePath()];
			if (item.ProductType_ == CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Item)
			{
				if (item.GetItemCategoryGroup() == ItemModel.Param.CategoryGroup.Debris_Character)
				{
					// Character fragments show the central 70% of the texture (0.15 to 0.85 on
					// each axis) at 94x94. Weapon fragments and weapon products use 94x63 and keep
					// their uvRect.
					m_ItemTexture.uvRect = new Rect(0.15f, 0.15f, 0.7f, 0.7f);
					m_ItemTexture.width = 94;
					m_ItemTexture.height = 94;
				}
				else if (item.GetItemCategoryGroup() == ItemModel.Param.CategoryGroup.Debris_Weapon)
				{
					m_ItemTexture.width = 94;
					m_ItemTexture.height = 63;
				}
			}
			else if (item.ProductType_ == CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Weapon)
			{
				m_ItemTexture.width = 94;
				m_ItemTexture.height = 63;
			}
		}
		m_ItemShineAnim.gameObject.SetActive(false);
		m_LabelNum.text = string.Empty;
		// The count is capped for display, e.g. 150000 shows as the prefix message plus "99999+".
		// A count of zero or below leaves the label empty.
		if (m_Item.entityNum > 0)
		{
			m_LabelNum.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.OTHERITEM_CROSS) + ((m_Item.entityNum > 99999) ? "99999+" : m_Item.entityNum.ToString());
		}
		switch (marketType)
		{
		case CNMarketModel.MarketType.Senior:
			m_ItemIconBg.spriteName = "bm_item_bg_icon2";
			break;
		case CNMarketModel.MarketType.Normal:
			m_ItemIconBg.spriteName = "bm_item_bg_icon";
			break;
		// Top and any unlisted market type share the third background.
		case CNMarketModel.MarketType.Top:
		default:
			m_ItemIconBg.spriteName = "bm_item_bg_icon3";
			break;
		}
	}

	public CNMarketModel.Param.MarketInfo.ProductInfo GetItem()
	{
		return m_Item;
	}

	private void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button Item":
			// A product must be stored, a handler attached and the status exactly zero, so
			// sold-out items never fire. Other button names are ignored.
			if (m_Item != null && OnPushItem != null && m_Item.status == 0)
			{
				Singleton<SoundManager>.I.Play(SoundManager.SE.decide, false, 0f);
				OnPushItem(m_Item);
			}
			break;
		case "InfoBoard":
			if (CheckCanPurchaseItem())
			{
				OnPurchaseItem(m_Item);
			}
			break;
		}
	}

	/// <summary>
	/// True only under the same three conditions the item button checks, here with the purchase
	/// handler.
	/// </summary>
	private bool CheckCanPurchaseItem()
	{
		bool result = false;
		if (m_Item != null && OnPurchaseItem != null && m_Item.status == 0)
		{
			result = true;
		}
		return result;
	}
}
