/*
 * Runs the PvP hub menu, with challenge, ranking, shop, help and history buttons. Static fields
 * cache one instance each of the challenge list, ranking, start screen and reward alert. The show
 * helpers create these through CNFeatureManager on first use and reactivate them after that, and
 * OnDestroy clears the caches. Start sends the player back into the challenge list or ranking when
 * flags show a return from a deck or fight. OnEnable scales the buttons in and sets the badge from
 * IsPvpIconAlert, which reads and updates the notice fields in common save data.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class PVP_Select : FeatureBase
{
	public UIAnchor m_Anchor;
	[SerializeField]
	private UIController.UIBadge m_BadgeMenu;
	public GameObject challengeBut;
	public GameObject shopBut;
	public GameObject chartsBut;
	/// <summary>
	/// Set by AppendFeature and cleared in OnDestroy.
	/// </summary>
	private static Transform parent;
	private UITexture bgTex;
	/// <summary>
	/// Shared by the static show helpers so that each child screen exists once while this menu
	/// lives.
	/// </summary>
	static public Challenge_List change_list;
	static public PVP_Charts pvp_charts;
	static public PVP_ShowStart pvp_showStart;
	static public PVP_Reward_Alert pvp_reward_alert;
	void Start ()
	{
		m_Anchor.uiCamera = Singleton<UIManager>.I.UICamera.camera;
		// Back from the arena's party or a fight, the challenges show again; back from the ranking's
		// party, the ranking.
		if(Challenge_List.isEnterPvpDeck || Challenge_List.isEnterPvpFight)
		{
			// Both flags are cleared first, so the next Start shows the menu itself.
			Challenge_List.isEnterPvpDeck = Challenge_List.isEnterPvpFight = false;
			showChallengeList(UI_PvP.ui_area);
			gameObject.SetActive(false);
		}
		else if(PVP_Charts.isEnterPvpchartsdeck)
		{
			showPvpCharts(UI_PvP.ui_area);
			gameObject.SetActive(false);
		}
	}

	void OnEnable()
	{
		if(Singleton<GlobalDataManager>.I.isFirstPvp)
		{
			UI_Area.CreatePvpTutoFinger(challengeBut);
			UI_Area.CreatePvpSimpleTalk(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PVPTUTOTWO));
		}
		UI_PvP.ui_area.ui_pvpbgbulr.enabled = false;
		// Zero scale lets ButScaleChange grow the buttons from nothing on every enable.
		shopBut.transform.parent.localScale = Vector3.zero;
		challengeBut.transform.parent.localScale = Vector3.zero;
		chartsBut.transform.parent.localScale = Vector3.zero;
		// Stops tweens of these names that are still running before the scale-in starts.
		if(iTween.IsRunningByName(gameObject,"BgAlpChange"))
		{
			iTween.Stop("BgAlpChange");
		}
		if(iTween.IsRunningByName(gameObject,"BackButUp")){
			iTween.Stop("BackButUp");
		}
		ButScaleChange();
		if(IsPvpIconAlert())
		{
			m_BadgeMenu.SetBadgeVisible(true);
			m_BadgeMenu.SetAlert();
		}
		else
		{
			m_BadgeMenu.SetBadgeVisible(false);
		}
	}

	/// <summary>
	/// Returns false during the PvP tutorial. On the stored day it returns false if the alert was
	/// already shown or no free attempts are left. Otherwise it returns whether no close interval
	/// is pending. On a new day it clears the shown flag and returns only the interval test.
	/// </summary>
	private bool IsPvpIconAlert()
	{
		bool bFalse = true;
		bool hasFreeQuestTimes = Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.hasLeftPvpTimes == bFalse;
		bool NoAlertCloseTime = Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.pvpChallengeInterval == 0;
		if(Singleton<GlobalDataManager>.I.m_Tutorial != null && Singleton<GlobalDataManager>.I.m_Tutorial.IsPvpTutorial())
		{
			return false;
		}
		if(hasFreeQuestTimes && !NoAlertCloseTime && !string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getPvpAlertStartTime))
		{
			// The stored start time must be a DateTime tick count; long.Parse throws on text that
			// is not a number.
			long startTime =  !string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getPvpAlertStartTime)
				? long.Parse(Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getPvpAlertStartTime)
					: 0;
			DateTime begion = System.DateTime.Now;
			// If the interval has elapsed, for example 600 seconds with a start 700 seconds ago,
			// the interval resets to 0 and the badge may show again. With a start 300 seconds ago
			// it stays hidden.
			TimeSpan span = new TimeSpan(begion.Ticks - startTime);
			if(span.TotalSeconds >= Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.pvpChallengeInterval)
			{
				Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.pvpChallengeInterval = 0;
				Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.isPvpAlertDisplayed = false;
				NoAlertCloseTime = true;
			}
		}
		// Uses the same "yyyy-MM-dd" format that showChallengeList stores.
		string dateTime = DateTime.Now.ToString("yyyy-MM-dd");
		bool dateStatus = dateTime.Equals(Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getPvpAlertDate);
		if (!dateStatus)
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.isPvpAlertDisplayed = false;
			return NoAlertCloseTime;
		}
		bool NoFirstOpen = Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.isPvpAlertDisplayed;
		// Reads as (NoFirstOpen || !hasFreeQuestTimes) ? false : NoAlertCloseTime.
		return NoFirstOpen || !hasFreeQuestTimes ? false: NoAlertCloseTime;
	}
	private void ButScaleChange(){
		// Only this tween reports completion, sending "ButScaleComplete" to this object.
		iTween.ScaleTo(challengeBut.transform.parent.gameObject,iTween.Hash(
			"scale",Vector3.one,
			"time" , 0.3f,
			"easeType" , iTween.EaseType.easeOutExpo,
			"oncomplete" ,"ButScaleComplete",
			"oncompletetarget" ,gameObject
			));
		iTween.ScaleTo(shopBut.transform.parent.gameObject,iTween.Hash(
			"scale",Vector3.one,
			"time" , 0.3f,
			"easeType" , iTween.EaseType.easeOutExpo
			));
		
		iTween.ScaleTo(chartsBut.transform.parent.gameObject,iTween.Hash(
			"scale",Vector3.one,
			"time" , 0.3f,
			"easeType" , iTween.EaseType.easeOutExpo
			));
	}
	/// <summary>
	/// Marks the alert as shown for today, so IsPvpIconAlert returns false for the rest of the day.
	/// </summary>
	static public void showChallengeList(UI_Area _ui_area)
	{
		Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.isPvpAlertDisplayed = true;
		Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getPvpAlertDate = DateTime.Now.ToString("yyyy-MM-dd");
		if(change_list == null)
		{
			change_list = CNFeatureManager.I.AppendUI<Challenge_List>("Challenge_list",_ui_area.transform).gameObject.GetComponent<Challenge_List>();
		}
		else
		{
			change_list.gameObject.SetActive(true);
		}
		// Hides the bottom menu and moves the map forward; the callback does nothing.
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
		_ui_area.m_MapInfo.AnimateToForWard(()=>{
		});
	}
	static public void showPvpCharts(UI_Area _ui_area)
	{
		if(pvp_charts == null)
		{
			pvp_charts = CNFeatureManager.I.AppendUI<PVP_Charts>("PVP_Charts",_ui_area.transform).gameObject.GetComponent<PVP_Charts>();
		}
		else
		{
			pvp_charts.gameObject.SetActive(true);
		}
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
		_ui_area.m_MapInfo.AnimateToForWard(()=>{
		});
	}
	
	/// <summary>
	/// Unlike the other helpers, this one calls Open on every request, including the first.
	/// </summary>
	static public void showPvpShowStart()
	{
		if(pvp_showStart == null)
		{
			pvp_showStart = CNFeatureManager.I.AppendUI<PVP_ShowStart>("PVP_ShowStart",UI_PvP.ui_area.transform).gameObject.GetComponent<PVP_ShowStart>();
		}
		pvp_showStart.Open();
	}

	static public void showPvpRewardAlert()
	{
		if(pvp_reward_alert == null)
		{
			// Parented under SystemGUIParent rather than the PvP area.
			pvp_reward_alert = CNFeatureManager.I.AppendUI<PVP_Reward_Alert>("PVP_Reward_Alert",Singleton<UIManager>.I.SystemGUIParent.transform).gameObject.GetComponent<PVP_Reward_Alert>();
		}else{
			pvp_reward_alert.gameObject.SetActive(true);
		}

	}

	public static void OpenPurchaseUI()
	{
		GameObject go = (GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_Purchase"));
		go.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
	}

	private void OnButton(GameObject obj)
	{
		switch(obj.name)
		{
			case "Button (Challenge)":
			showChallengeList(UI_PvP.ui_area);
			gameObject.SetActive(false);
			break;
			case "Button (Charts)":
			// The ranking stays closed during the first PvP visit.
			if (Singleton<GlobalDataManager>.I.isFirstPvp) break;
			showPvpCharts(UI_PvP.ui_area);
			gameObject.SetActive(false);
			break;
			case "Button (Shop)":
			OpenPvpShop();
			break;
			case "Button (GotoQuest)":
            SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
			break;
			case "help":
			Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_PvpHelp);
			break;
			case "active":
			Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_PvpReward);
			break;
		case "history":
			ShowHistory();
			break;
		}
	}
	/// <summary>
	/// Blocks input with FrontalCollider while requests run and unblocks it in each callback. It
	/// collects card icon and mask paths once per distinct card, waits for all of them, then builds
	/// the history screen beside this menu and hides the menu. With no paths, it builds the screen
	/// at once with an empty map.
	/// </summary>
	private void ShowHistory()
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider=true;
		Singleton<NetworkManager>.I.Request<PVP_HistoryModel>(PVP_HistoryModel.URL,(PVP_HistoryModel ret) => {
			Singleton<UIManager>.I.CommonUI.FrontalCollider=false;
			if(ret.Error == Error.None)
			{						
				//重複しないようにアイコンをリクエストする
				List<int> addingCardIdList = new List<int>();
				List<string> uriList = new List<string>();
				Dictionary<string,Texture2D> icon_map = new Dictionary<string, Texture2D>();
				foreach(PVP_HistoryModel.Param.History history in ret.result){
					int cardId = history.card_id;
					bool exist=false;
					// Linear duplicate check: ids 5, 7, 5 give two cards and four paths.
					for(int i=0;i<addingCardIdList.Count;i++)
					{
						if(addingCardIdList[i]==cardId)
						{
							exist=true;
							break;
						}
					}
					if(exist){
						continue;
					}
					addingCardIdList.Add(cardId);
					uriList.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon,cardId));
					uriList.Add(CardModel.Param.GetIconMaskPath(cardId));
				}
				if(uriList.Count>0)
				{
					Singleton<UIManager>.I.CommonUI.FrontalCollider=true;
					Singleton<NetworkManager>.I.RequestAssets(
						uriList,
						(assets) => {
						Singleton<UIManager>.I.CommonUI.FrontalCollider=false;
							foreach(System.Collections.Generic.KeyValuePair<string, AssetModel> pair in assets.results)
							{
								// Textures are keyed by their requested path.
								icon_map.Add(pair.Key,pair.Value.asset as Texture2D);
							}
							
		GameObject go = (GameObject)Instantiate(Resources.Load("Resources_CN/UI/Prefabs/UI_PVP_History"));
		go.transform.parent = transform.parent;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		UI_PVP_History history_sprite = go.GetComponent<UI_PVP_History>();
		history_sprite.PVP_Select = gameObject;
		history_sprite.Setup(ret.result,icon_map);
							gameObject.SetActive(false);
						},
						false,
						false,
						true
					);
				}
				else
				{
					GameObject go = (GameObject)Instantiate(Resources.Load("Resources_CN/UI/Prefabs/UI_PVP_History"));
					go.transform.parent = transform.parent;
					go.transform.localPosition = Vector3.zero;
					go.transform.localScale = Vector3.one;
					UI_PVP_History history_sprite = go.GetComponent<UI_PVP_History>();
					history_sprite.PVP_Select = gameObject;
					history_sprite.Setup(ret.result,icon_map);
					gameObject.SetActive(false);
				}
			}
			else
			{
				// The error is shown as the name of its enum value.
				string errorText = ""+ret.Error;
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, errorText, (Dialog.Result sel) => {}, false);
			}
		},
		string.Empty,
		0,
		false);
	}
	#region implemented abstract members of FeatureBase
	public override void AppendFeature (Transform _parent, Hashtable ht=null)
	{
		transform.parent = _parent;
		// Also kept in the static parent field.
		parent = _parent;
	}
	#endregion
	/// <summary>
	/// Opens the arena market and hides the menu while it is open; OnClose shows the menu again.
	/// </summary>
	private void OpenPvpShop()
	{
		GameObject go = (GameObject)Instantiate(Resources.Load("Resources_CN/UI/Prefabs/UI_PopMarket"));
		go.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		UI_PopMarket marketObj = go.GetComponent<UI_PopMarket>();
		marketObj.Open(CNMarketModel.MarketType.Arena);
		marketObj.setIsHideMenu(true, true);
		marketObj.OnClose = (bool closeSuccess) =>
		{
			marketObj.setIsHideMenu(false, false);
		};
	}

	/// <summary>
	/// Clearing the caches makes the next show call build new instances instead of reactivating
	/// ones tied to this menu.
	/// </summary>
	void OnDestroy(){
		change_list = null;
		pvp_charts = null;
		pvp_showStart = null;
		pvp_reward_alert = null;
		parent = null;
	}
}
