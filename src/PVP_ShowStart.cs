/*
 * Shows the pre-battle PvP screen with both players' names, skill texts and deck face icons. The
 * static text fields are filled before Open, which hides the map, shows the blurred background and
 * calls RefreshData. OnButton picks an action from the clicked object's name. Giving up hides the
 * screen, shows the challenge list and clears the opponent data. Starting checks the team cost and
 * sends a start request; on success the reply sets up the battle tables and changes scene, and
 * three listed errors show a dialog that gives up and reloads the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class PVP_ShowStart : FeatureBase {

	public GameObject giveUpBut;
	public GameObject startPvPBut;
	
	public UILabel m_Id_Name;
	public UILabel opp_Id_Name;
	public UILabel m_skillName;
	public UILabel m_skillExplain;
	public UILabel opp_skillName;
	public UILabel opp_skillExplain;
	public GameObject jjcTitle;
	public GameObject cutLine;
	
	/// <summary>
	/// Set to true by giveUpChallenge and never reset here.
	/// </summary>
	public static bool isGiveUp;
	public static string m_name;
	public static string opp_name;
	public static string m_skillName_txt;
	public static string opp_skillName_txt;
	public static string m_skillExplain_txt;
	public static string opp_skillExplain_txt;
	
	/// <summary>
	/// Set only after a successful start reply and cleared by RefreshData, so a second start tap
	/// after success does nothing.
	/// </summary>
	private bool m_BattleStart;
	
	/// <summary>
	/// Icon pools for the player (1) and the opponent (2). They grow when a deck has more units and
	/// are reused on later opens.
	/// </summary>
	private List<UI_FaceIcon_CN> m_CacheFaceIcon1 = new List<UI_FaceIcon_CN>();
	private List<UI_FaceIcon_CN> m_CacheFaceIcon2 = new List<UI_FaceIcon_CN>();
	
	void Start () {
	}
	
	public void refreshSelfName()
	{
		m_Id_Name.text = Singleton<GlobalDataManager>.I.m_Player.info.name;
	}
	
	/// <summary>
	/// 显示头像
	/// </summary>
	private void showFaceIcon(bool isMySelf) {
		var deckParam = isMySelf ? Singleton<GlobalDataManager>.I.m_Player.pvp_deck : Singleton<GlobalDataManager>.I.m_Player.opp_pvp_deck;
		var leaderPos = isMySelf ? new Vector3(-172.7933f, 26.58585f, 0) : new Vector3(170.3281f, -23.03935f, 0);
		var handPos = isMySelf ? new Vector3(-276.1375f, 82.26788f, 0) : new Vector3(268.0833f, 24.6998f, 0);
		
		// All pooled icons are hidden first. Only the icons whose display callback runs are shown
		// again, so spare icons left from a larger deck stay hidden.
		List<UI_FaceIcon_CN> list = isMySelf ? m_CacheFaceIcon1 : m_CacheFaceIcon2;
		foreach (var item in list) {
			item.gameObject.SetActive(false);
		}
		
		List<UnitModel.Param> handUnits = deckParam.HandUnits;
		UnitModel.Param leaderUnitParam = deckParam.HandLeaderUnit;
		
		int index = 0;
		for (int i = 0; i < handUnits.Count; i++) {
			var unitParam = handUnits[i];
			
			UI_FaceIcon_CN iconUI = null;
			
			GameObject faceIconGObj = null;
			if (i >= list.Count) {
				var assets = Resources.Load("UI/Prefabs/UI_FaceIcon_CN");
				faceIconGObj = GameObject.Instantiate(assets) as GameObject;
				iconUI = faceIconGObj.GetComponent<UI_FaceIcon_CN>();
				faceIconGObj.transform.parent = transform;
				list.Add(iconUI);
				
			} else {
				iconUI = list[i];
				faceIconGObj = iconUI.gameObject;
			}
			
			// This compares references, so only the object held as HandLeaderUnit counts as the
			// leader.
			bool isLeader = unitParam == leaderUnitParam;
			iconUI.display(unitParam.Card, isLeader, () => {
				faceIconGObj.SetActive(true);
			});
			
			if (isLeader) {
				faceIconGObj.transform.localScale = Vector3.one;
				faceIconGObj.transform.localPosition = leaderPos;
			}
			else {
				faceIconGObj.transform.localScale = Vector3.one * 0.4f;
				// Non-leaders are shown at 0.4 scale and stacked downward 54 units apart. The
				// third non-leader (index 2) sits 108 below handPos.
				faceIconGObj.transform.localPosition = handPos - new Vector3(0, 54 * index, 0);
				index++;
			}
			
			// This sets depth one above the "Sprite (pvp_rank_word)" child so the icons draw over
			// that sprite. The child is found by name on every pass.
			NGUITools.AdjustDepth(faceIconGObj, transform.Find("Sprite (pvp_rank_word)").GetComponent<UISprite>().depth + 1);
		}
	}

	private void RefreshData()
	{
		m_BattleStart = false;

		showFaceIcon(true);
		showFaceIcon(false);

		// Names shorter than 5 characters use size 30, so a 4-character name gets 30 and a
		// 5-character name gets 20. opp_name must be non-null here.
		if(Singleton<GlobalDataManager>.I.m_Player.info.name.Length < 5){
			m_Id_Name.fontSize = 30;
		}else{
			m_Id_Name.fontSize = 20;
		}
		if(opp_name.Length < 5){
			opp_Id_Name.fontSize = 30;
		}else{
			opp_Id_Name.fontSize = 20;
		}
		m_Id_Name.text = Singleton<GlobalDataManager>.I.m_Player.info.name;
		opp_Id_Name.text = opp_name;
		m_skillName.text = m_skillName_txt;
		m_skillExplain.text = m_skillExplain_txt;
		opp_skillName.text = opp_skillName_txt;
		opp_skillExplain.text = opp_skillExplain_txt;
	}
	
	public void Open()
	{
		gameObject.SetActive(true);
		
		UI_PvP.ui_area.m_PlaceMap.SetActive(false);
		UI_PvP.ui_area.ui_pvpbg.SetActive(true);
		UI_PvP.ui_area.ui_pvpbgbulr.enabled = true;
		
		RefreshData();
	}
	
	public override void AppendFeature(Transform parent, Hashtable ht)
	{
		transform.parent = parent;
		transform.localPosition = new Vector3(0f, -259.3792f, 0f);
	}
	
	private void OnButton(GameObject obj)
	{
		// The case labels must match the button GameObject names exactly.
		switch (obj.name) {
		case "giveUpPvPBut":
			giveUpChallenge();
			break;
			
		case "startPvPBut":		//开始战斗
			if (m_BattleStart) {
				break;
			}
			
			//如果cost超出了, 不让玩家上阵
			int totalCost = 0;
			// Null slots are skipped. A total equal to maxCost passes: with maxCost 10, a total of
			// 10 is allowed and 11 opens the dialog with no request sent.
			foreach (UnitModel.Param _unitParam in Singleton<GlobalDataManager>.I.m_Player.pvp_deck.HandUnits) {
				if (_unitParam != null) {
					totalCost += _unitParam.Card.cost;
				}
			}
			if (Singleton<GlobalDataManager>.I.m_Player.status.maxCost < totalCost) {
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, "队伍Cost已超出");
				break;
			}
			
			RequestPvpBegin();
			break;
		}
	}
	
	//放弃挑战
	private void giveUpChallenge()
	{
		// Nulling opp_pvp_deck and opp_user_info means showFaceIcon and RequestPvpBegin fail until
		// new opponent data is loaded.
		isGiveUp = true;
		UI_PvP.ui_area.pvpMainBg.PvpStartFace = false;
		float giveUpButAudioLength = giveUpBut.GetComponent<UIPlaySound>().audioClip.length;	//获取AudioClip的长度
		gameObject.SetActive (false);
		PVP_Select.change_list.gameObject.SetActive(true);
		Singleton<GlobalDataManager>.I.m_Player.opp_pvp_deck = null;
		Singleton<GlobalDataManager>.I.m_Player.opp_user_info = null;
	}
	
	// バトルシーン開始通信
	private void RequestPvpBegin() {
		// Raised before the request and lowered first thing in the reply, whatever the result.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		
		PvpStartSender sender = new PvpStartSender();
		// Needs opp_user_info to be set; giveUpChallenge nulls it.
		sender.fight_user_id = Singleton<GlobalDataManager>.I.m_Player.opp_user_info.id;
		sender.fight_user_rank = Singleton<GlobalDataManager>.I.m_Player.opp_user_info.pvp_rank;
		
		Singleton<NetworkManager>.I.Request<PvpStartSender, PvpStartModel>(PvpStartModel.URL, sender, (PvpStartModel res) => {
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if(res.Error == App.Network.Error.OK) {
				m_BattleStart = true;
				// The reply is stored and the action and attack tables and stage id are set before
				// ChangeScene, so the battle scene can read them.
				Singleton<GlobalDataManager>.I.m_CurrentPvpStart = res.result;
				
				//actionTable
				ActionSkillTable.Setup(res.result.action_skill);
				AttackTable.Setup(res.result.attack);
				
				PvpManager.PVP_STAGE_ID = res.result.map_id;
				Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Pvpai, true);
			} else {
				// Each of these three errors shows a dialog whose close handler gives up and asks
				// for a new challenge list. Other errors get no handling here.
				if (App.Network.Error.ERROR_FIGHTER_INFO_EXPIRED == res.Error) {
					string str = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PVPFIGHTER_INFO_EXPIRED);
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, str, (Dialog.Result sel) => {
							giveUpChallenge();
							PVP_Select.change_list.RequestPVPChallengeListData();
						}, false);
					
				} else if (App.Network.Error.ERROR_BEING_CHALLENGED == res.Error) {
					string str = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PVPBEING_CHALLENGED);
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, str, (Dialog.Result sel) => {
							giveUpChallenge();
							PVP_Select.change_list.RequestPVPChallengeListData();
						}, false);
					
				} else if (App.Network.Error.ERROR_NOT_EXIT_FIGHTING == res.Error) {
					string str = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PVPNOT_EXIT_FIGHTING);
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, str, (Dialog.Result sel) => {
							giveUpChallenge();
							PVP_Select.change_list.RequestPVPChallengeListData();
						}, false);
				}
			}
		});
	}
}
