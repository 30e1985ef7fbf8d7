/*
 * Builds a vertical list of PVP history rows by cloning a template row once per entry and handing
 * each clone its record and the icon and mask textures taken from a preloaded map. Each clone is
 * placed below the previous one. Rows that fall on the same calendar day as the row before them
 * are packed closer together and hide their date. The Cancel button reactivates the selection
 * screen and destroys this panel.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UI_PVP_History : MonoBehaviour {

	public GameObject HistoryItem;
	public GameObject PVP_Select;
	public List<PVP_HistoryModel.Param.History> m_Historys = new List<PVP_HistoryModel.Param.History>();
	public GameObject m_cUnitInfo;

	public void OnButton(GameObject obj)
	{
		string _name = obj.name;
		switch(_name)
		{
		case "Button Cancel":
			PVP_Select.SetActive(true);
			Destroy(this.gameObject);
			break;
		}
	}
	
	public void Setup(List<PVP_HistoryModel.Param.History> historys, Dictionary<string,Texture2D> icon_map)
	{
		m_cUnitInfo.SetActive(false);

		m_Historys = historys;
		System.DateTime cBeforeHistoryTime = System.DateTime.Now;
		int offsetY = 0;
		for(int i = 0; i < m_Historys.Count; i++)
		{
			var history = m_Historys[i];
			GameObject obj = Instantiate(
				HistoryItem
			) as GameObject;
			obj.SetActive(true);
			obj.transform.parent = HistoryItem.transform.parent;
			obj.transform.localScale = Vector3.one;
			UI_PVP_HistoryItem item = obj.GetComponent<UI_PVP_HistoryItem>();
			// Every row shares this static back-reference, which UI_PVP_HistoryItem uses to open
			// m_cUnitInfo.
			UI_PVP_HistoryItem.root = this;
			System.DateTime cHistoryTime = System.DateTime.Parse(history.fight_time.date);
			int bIsSame = 0;
			if( i != 0 && cBeforeHistoryTime.ToLongDateString() == cHistoryTime.ToLongDateString())
			{
				bIsSame = 1;
			}
			cBeforeHistoryTime = cHistoryTime;

			if( i != 0)
			{
				// Rows step 200 units down, or 150 on the same day. For example, dates A, A, B
				// give offsets 0, -150 and -350.
				offsetY -= 200 - bIsSame * 50;
			}
			obj.transform.localPosition = HistoryItem.transform.localPosition + new Vector3(0,offsetY,0);

			int cardId = history.card_id;
			// icon_map must hold both the icon path and the mask path for every card_id, or the
			// dictionary indexer throws.
			Texture2D iconTex = icon_map[CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, cardId)];
			Texture2D iconMask = icon_map[CardModel.Param.GetIconMaskPath(cardId)];
			item.Setup(history,iconTex,iconMask, bIsSame == 1 ? true : false);
		}
		HistoryItem.SetActive(false);
	}
}
