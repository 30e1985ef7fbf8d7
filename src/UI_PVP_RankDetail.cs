/*
 * Shows the detail popup for a ranking entry. It scales the popup in, then shows ranks 1 to 3 as
 * medal sprites and higher ranks on a numbered background. It lays out up to four face icons with
 * the deck leader first. The icons load asynchronously, so input is blocked through
 * FrontalCollider until the last card's icon reports back. The Escape key and the close button
 * both destroy the popup and call Util.GCCollect.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_PVP_RankDetail : MonoBehaviour
{
	[SerializeField]
	private GameObject item;

	[SerializeField]
	private List<UILabel> m_lstLevel = new List<UILabel>();

	[SerializeField]
	private UILabel m_cRoleName;//角色名称

	[SerializeField]
	private UILabel m_cWeaponName;//使用武器

	[SerializeField]
	private UILabel m_cRankLevel;//当前排名数

	[SerializeField]
	public UISprite m_cRankingNumBg;//排名背景

	[SerializeField]
	public UISprite m_RankingPriority;//排名优先级

	[SerializeField]
	private List<GameObject> m_FakeDeck = new List<GameObject>();

	private PVPModel.PVPItem.Target m_cData;

	public void Open(PVPModel.PVPItem.Target data, int ranklevel, string rolename)
	{
		// Starts at half size and grows to full local scale over 0.5 seconds.
		item.transform.localScale = Vector3.one / 2.0f;
		iTween.ScaleTo(item, iTween.Hash("scale", Vector3.one, "time", 0.5f, "islocal", true));

		m_cData = data;
		m_cRoleName.text = rolename;

		m_cRankLevel.text = string.Empty + ranklevel;

		switch(ranklevel)
		{
		case 1:
			m_cRankingNumBg.gameObject.SetActive(false);
			m_RankingPriority.gameObject.SetActive(true);
			m_RankingPriority.spriteName = "rank_1";
			break;
		case 2:
			m_cRankingNumBg.gameObject.SetActive(false);
			m_RankingPriority.gameObject.SetActive(true);
			m_RankingPriority.spriteName = "rank_2";
			break;
		case 3:
			m_cRankingNumBg.gameObject.SetActive(false);
			m_RankingPriority.gameObject.SetActive(true);
			m_RankingPriority.spriteName = "rank_3";
			break;
		default:
			m_cRankingNumBg.spriteName = "pvp_rank_bg";
			m_cRankingNumBg.gameObject.SetActive(true);
			m_RankingPriority.gameObject.SetActive(false);
			break;
		}

		// ユーザーデータの主人公からデッキにセットしている先頭のキャラへ
		PVPModel.PVPItem.Target.Opp_Pvp_Deck cHandLeaderUnit   = data.deck.Find(delegate(PVPModel.PVPItem.Target.Opp_Pvp_Deck deck) {
			return deck.order_id == 0;
		});
		CardModel.Param cHandLeader = data.cards.Find(delegate(CardModel.Param  card) {
			return card.ucId == cHandLeaderUnit.card_id;
		});
		data.cards.Remove(cHandLeader);
		data.cards.Insert(0,cHandLeader);
		
		m_cWeaponName.text = data.cards[0].preName;
		
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		for( int i = 0; i < 4; ++i)
		{
			// Slot 0 always takes a card. Slots 1 to 3 beyond the card count show m_FakeDeck[i -
			// 1] instead: with two cards, slots 2 and 3 show placeholders 1 and 2.
			if( i >= data.cards.Count && i > 0)
			{
				m_FakeDeck[i - 1].SetActive(true);
			}
			else
			{
				m_lstLevel[i].text = string.Empty + data.cards[i].lv;

				Object obj = Resources.Load("UI/Prefabs/UI_FaceIcon_CN");
				GameObject faceIconGObj = Instantiate(obj) as GameObject;
				UI_FaceIcon_CN faceIcon_CN = faceIconGObj.GetComponent<UI_FaceIcon_CN>();

				Transform itemTrans = null;

				if (i == 0)
				{
					itemTrans = this.transform.Find("Item").Find("PVP_charts_item");
					faceIconGObj.transform.parent = itemTrans;
					faceIconGObj.transform.localScale = Vector3.one;
					faceIconGObj.transform.localPosition = new Vector3(-272.2959f, 6.067747f, 0);
				}
				else
				{
					m_FakeDeck[i - 1].SetActive(false);
					itemTrans = this.transform.Find("Item").Find("deck");
					faceIconGObj.transform.parent = itemTrans;
					faceIconGObj.transform.localScale = Vector3.one * 0.8f;
					// Deck slots 1 to 3 sit at x = -245, -45 and 155.
					faceIconGObj.transform.localPosition = new Vector3(-245f + 200 * (i - 1), 0, 0);
				}

				faceIconGObj.SetActive(false);
				// Icons stay hidden until display reports back, and they draw 21 depth levels
				// above their parent sprite.
				NGUITools.AdjustDepth(faceIconGObj, itemTrans.GetComponent<UISprite>().depth + 21);

				// A per-iteration copy, so each callback compares its own slot and not the loop
				// variable's final value.
				int index = i;
				faceIcon_CN.display(data.cards[i], true, delegate {
					faceIconGObj.SetActive(true);
					// Input is released by the callback of the last real card, for example index 1
					// when there are two cards.
					if (index == data.cards.Count - 1)
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					}
				});
			}
		}
	}

	void Update()
	{
		if( Input.GetKeyUp(KeyCode.Escape))
		{
			Destroy(this.gameObject);
			PVP_Select.pvp_charts.pvpRankDetail = null;
			Util.GCCollect();
		}
	}
	
	private void OnButton(GameObject obj)
	{
		string _name = obj.name;
		switch(_name)
		{
		case "close":
			Destroy(this.gameObject);
			Util.GCCollect();
			break;
		}
	}
}
