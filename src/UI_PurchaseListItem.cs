/*
 * Fills one purchase-list row from a purchase info record and forwards taps on its background to a
 * callback. Open stores the record in m_Info, sets the name and tax-included price, starts
 * asynchronous image loads, and picks one description style: month card, first-purchase or event
 * bonus, or hidden.
 */
using UnityEngine;
using System;

/// <summary>
/// 課金リストの１要素
/// </summary>
public class UI_PurchaseListItem : MonoBehaviour
{
	[SerializeField]
	private UILabel m_LabelName;
	[SerializeField]
	private UILabel m_LabelPrice;
	[SerializeField]
	private UITexture m_TextureImage;
	[SerializeField]
	private UILabel m_LabelDesc;
	[SerializeField]
	private UITexture m_TextureRecommend;
	[SerializeField]
	private GameObject m_FirstChargeObject;
	[SerializeField]
	private GameObject m_EventChargeObject;

	public Action<UI_PurchaseListItem> m_OnButton;
	public UserPurchaseItemListModel.Param.Info m_Info;

	public void Open(UserPurchaseItemListModel.Param.Info info)
	{
		m_Info = info;

		// 名称
		m_LabelName.text = info.name;

		// 価格
		m_LabelPrice.text = string.Format("¥{0}", info.priceIncludeTax);

		// 画像
		m_TextureImage.mainTexture = null;
		// The texture is cleared first so the previous image is not shown while loading; the
		// callback checks for null because the texture widget may be destroyed before the load
		// completes.
		Singleton<ResourceManager>.I.LoadAsyncRequest(info.iconImg, this, delegate(AssetModel asset)
		{
			if (m_TextureImage != null)
			{
				m_TextureImage.mainTexture = asset.asset as Texture2D;
			}
		});

		// 説明
		if (info.isMonthCard)
		{
			var pos = m_LabelName.transform.localPosition;
			m_LabelName.transform.localPosition = new Vector3(pos.x, 40.0f, pos.z);

			m_LabelName.color = new Color32(125, 15, 13, 255);

			m_LabelDesc.text = info.desc;

			// Mark
			Singleton<ResourceManager>.I.LoadAsyncRequest("Shop/recommend.png", this, delegate(AssetModel asset)
			{
				if (m_TextureRecommend != null)
				{
					m_TextureRecommend.mainTexture = asset.asset as Texture2D;
				}
			});
		}
		else
		{
			m_LabelDesc.alpha       = 0.0f;
			m_TextureRecommend.alpha = 0.0f;
		}

		// 初回購入か？
		bool is_first   = info.firstBuy == 1&& !info.isMonthCard;

		// イベント購入中か?
		bool is_event   = info.inEvent == 1&& !info.isMonthCard;

		// 購入表示を設定
		m_FirstChargeObject.SetActive(is_first);
		// First purchase wins over event: with firstBuy 1 and inEvent 1 only the first-charge
		// marker is active, and month cards show neither marker.
		m_EventChargeObject.SetActive(is_first ? false : is_event);
		if (is_first || is_event)
		{
			var pos = m_LabelName.transform.localPosition;
			m_LabelName.transform.localPosition = new Vector3(pos.x, 40.0f, pos.z);

			// The figure is the extra crystals beyond the base amount: multiple 2 with crystalNum
			// 100 gives (2 - 1) * 100 = 100, and the int cast drops any fraction.
			m_LabelDesc.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RECHAGE_DOUBLE), (int)((info.multiple - 1) * info.crystalNum));
			m_LabelDesc.color = new Color32(125, 15, 13, 255);
		}

	}
	

	void OnButton(GameObject buttonObj)
	{
		switch(buttonObj.name)
		{
		case "Button BG":
			if (m_OnButton != null)
			{
				m_OnButton(this);
			}
			break;
		}
	}
}
