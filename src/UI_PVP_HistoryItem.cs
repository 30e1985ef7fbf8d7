/*
 * Fills one PVP history row from a history record and handles the row's revenge button. Setup must
 * run first: it stores the record the button handler reads, and the handler also needs the static
 * root that UI_PVP_History assigns. The button sends the battle id, loads the opponent leader's
 * icon textures if the reply succeeds, and then opens the root's unit info view. Failures show a
 * message dialog. Input is blocked through FrontalCollider while each network step is pending.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using App.Network;

public class UI_PVP_HistoryItem : MonoBehaviour {

	public UILabel m_cDate;
	
	public UILabel m_cResult;
	public UILabel m_cResultRank;
	public UILabel m_cRank;
	public GameObject m_cWinIcon;
	public GameObject m_cLoseIcon;
	
	public GameObject m_cUp;
	public GameObject m_cDown;
	public GameObject m_cPing;

	public UILabel m_cLevel;
	public UILabel m_cName;
	
	public UI_FaceIcon m_cFaceicon;
	public UISprite m_cWeaponUI;

	public GameObject m_cMajorObj;
	public CardStar m_cCardStar;
	public GameObject m_cBtn;

	public PVP_HistoryModel.Param.History m_cHistory;
	
	/// <summary>
	/// Shared by every row and assigned by UI_PVP_History.Setup, so the revenge flow works only
	/// after that panel has built its list.
	/// </summary>
	public static UI_PVP_History root;

	public void OnButton(GameObject obj)
	{
		string _name = obj.name;
		switch(_name)
		{
		case "btn":
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

			PVP_HistoryRevengeSend cSend = new PVP_HistoryRevengeSend();
			cSend.battle_id = m_cHistory.id;
			Singleton<NetworkManager>.I.Request<
				PVP_HistoryRevengeSend, PVP_HistoryRevengeModel
				>(
				PVP_HistoryRevengeModel.URL, cSend, delegate(PVP_HistoryRevengeModel ret) {

					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

					// Only a successful reply with at least one target continues. The leader card
					// of target[0] supplies two asset paths, icon then mask, and the asset
					// callback relies on that order when it indexes iconPathList.
					if( ret.Error == Error.NONE && ret.result.target.Count > 0 )
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
						List<string> iconPathList = new List<string>();
						// 最初の相手が主人公なのでそれをよみこむ。。。
						int uCardUniqNo = ret.result.target[0].GetDeck().HandLeaderUnit.Card.cId;
						iconPathList.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, uCardUniqNo));
						iconPathList.Add(CardModel.Param.GetIconMaskPath(uCardUniqNo));
						Singleton<NetworkManager>.I.RequestAssets(iconPathList, delegate(AssetsModel assets) { 
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							Texture2D iconTex = assets.results[iconPathList[0]].asset as Texture2D;
							Texture2D iconMask = assets.results[iconPathList[1]].asset as Texture2D;
							
							root.m_cUnitInfo.SetActive(true);
							root.m_cUnitInfo.GetComponent<UI_PVP_HistoryCharacter>().Setup(ret.result.target[0], ret.result.pvp_user_status , iconTex, iconMask, m_cHistory.id);
						} , false, false, true);
					}
					else
					if( ret.Error == Error.ERROR_REVENGE_EXPIRED)
					{
						string msg =  Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PVP_HISTORY_9);
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, delegate (Dialog.Result sel) {

						});
					}
					else
					if( ret.Error == Error.ERROR_REVENGE_OVER_RANGE)
					{
						string msg2 =  Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PVP_HISTORY_10);
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg2, delegate (Dialog.Result sel) {

						});
					}
					else
					{
						string errorMsg = string.Empty;

						// Any other error shows only the enum name of the error as the dialog
						// text.
						errorMsg = errorMsg + ret.Error.ToString();
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, errorMsg, delegate (Dialog.Result sel) {
							
						});
					}
				}
			);
			break;
		}
	}
	
	public void Setup(PVP_HistoryModel.Param.History history, Texture2D icon1, Texture2D icon2, bool isCombine = false)
	{
		m_cHistory = history;

		DateTime cDate = DateTime.Parse(m_cHistory.fight_time.date);
		// Compares formatted calendar dates, so a fight from earlier today shows the PVP_HISTORY_1
		// message. Other dates show as month-day; a fight on March 5 gives 03-05.
		if( DateTime.Now.ToLongDateString().ToString() == cDate.ToLongDateString().ToString())
		{
			m_cDate.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PVP_HISTORY_1);
		}
		else
		{
			m_cDate.text = string.Empty + string.Format("{0:MM-dd}",cDate);
		}

		// The list passes true here when the previous row has the same day, so only the first row
		// of each day keeps its date.
		if(isCombine )
		{
			m_cDate.gameObject.SetActive(false);
		}

		// The win icon shows exactly when "win == 1" and "challenge > 0" agree, both true or both
		// false; otherwise the lose icon shows.
		if( m_cHistory.win == 1)
		{
			if( m_cHistory.challenge > 0 )
			{
				m_cWinIcon.SetActive(true);
				m_cLoseIcon.SetActive(false);
			}
			else
			{
				m_cWinIcon.SetActive(false);
				m_cLoseIcon.SetActive(true);
			}
		}
		else
		{
			if( m_cHistory.challenge > 0 )
			{
				m_cWinIcon.SetActive(false);
				m_cLoseIcon.SetActive(true);
				
			}
			else
			{
				m_cWinIcon.SetActive(true);
				m_cLoseIcon.SetActive(false);
				
			}
		}

		m_cResultRank.text = string.Empty + m_cHistory.after_rank;
		m_cName.text = string.Empty + m_cHistory.fight_name;
		// Names longer than three characters are cut to their first three plus "...", so "Ranger"
		// becomes "Ran...".
		if( m_cHistory.fight_name.Length > 3)
		{
			m_cName.text = string.Empty + m_cHistory.fight_name.Substring(0,3) + "...";
		}
		m_cLevel.text =  "lv." + m_cHistory.level;

		m_cFaceicon.Setup(icon1, icon2, -1);

		// Rarity 5 and above selects evolution stage 1; lower rarity selects stage 0.
		m_cFaceicon.SetEvol(m_cHistory.card_rarity < 5 ? 0 : 1);
		m_cFaceicon.SetRare(m_cHistory.card_rarity);

		m_cFaceicon.SetBG( CardModel.Param.cIdToWeaponType(m_cHistory.card_id));

		m_cWeaponUI.spriteName = WeaponModel.Param.GetSpriteElmName(CardModel.Param.cIdToWeaponType(m_cHistory.card_id));

		if(m_cHistory.isMajorChara == 0)
		{
			m_cMajorObj.SetActive(false);
			m_cCardStar.gameObject.SetActive(true);
			// Rarity is padded to two digits, so rarity 4 gives icn_raritystar_04.
			m_cCardStar.setStar(string.Format("icn_raritystar_{0:00}",m_cHistory.card_rarity),m_cHistory.card_rarity);
		}
		else
		{
			m_cMajorObj.SetActive(true);
			m_cCardStar.gameObject.SetActive(false);
		}

		// A rank change shows only when win == 1 and the before and after ranks differ. The amount
		// is the absolute difference inside an NGUI color tag: before 120 and after 95 give
		// [209A10]25 with the up arrow.
		if( m_cHistory.challenge > 0)
		{
			if(m_cHistory.win == 1 &&m_cHistory.after_rank != m_cHistory.before_rank)
			{
				m_cUp.SetActive(true);
				m_cDown.SetActive(false);
				m_cPing.SetActive(false);
				
				m_cRank.text = "[209A10]" + Mathf.Abs((m_cHistory.after_rank - m_cHistory.before_rank));
				m_cResult.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PVP_HISTORY_8));
			}
			else
			{
				m_cUp.SetActive(false);
				m_cDown.SetActive(false);
				m_cPing.SetActive(true);
				
				// With no rank change, both rank labels are disabled and the neutral marker shows
				// with the PVP_HISTORY_7 text.
				m_cRank.enabled = false;
				m_cResultRank.enabled = false;
				m_cResult.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PVP_HISTORY_7);
			}
		}
		else
		{
			// With challenge <= 0, the same condition shows the down arrow and the DF2424 color
			// tag instead.
			if(m_cHistory.win == 1 && m_cHistory.after_rank != m_cHistory.before_rank)
			{
				m_cUp.SetActive(false);
				m_cDown.SetActive(true);
				m_cPing.SetActive(false);
				
				m_cRank.text = "[DF2424]" +Mathf.Abs((m_cHistory.after_rank - m_cHistory.before_rank));
				m_cResult.text =  string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PVP_HISTORY_6));
			}
			else
			{
				m_cUp.SetActive(false);
				m_cDown.SetActive(false);
				m_cPing.SetActive(true);
				
				m_cRank.enabled = false;
				m_cResultRank.enabled = false;
				m_cResult.text =  Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PVP_HISTORY_7);
			}
		}

		// Setup only hides the button and never reactivates it.
		if( m_cHistory.can_revenge <= 0)
		{
			m_cBtn.SetActive(false);
		}
	}
}
