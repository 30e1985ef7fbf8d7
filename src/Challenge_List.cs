/*
 * Runs the arena opponent-list screen. On start it shows the cached rank and challenge count.
 * Outside the first-PvP tutorial it then requests the player's own PvP status. A successful status
 * reply stores the model, schedules repeating status refreshes and a one-second interval
 * countdown, fills the self panel, and only then requests the opponent list, which RefreshData
 * rebuilds into grid items. Update picks which purchase button to show from the challenge count,
 * the remaining recoveries and countTimeIsOk, which the countdown sets. Static caches carry rank,
 * challenge count and view mode across instances, and OnButton routes clicks by GameObject name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Network;
using Network.ApiRequestArgument;
using UnityEngine;

/// <summary>
/// 対戦相手リストのアイテムリスト
/// </summary>
public class Challenge_List : FeatureBase
{
	/// <summary>
	/// Parent of the opponent items; RefreshData destroys its children and appends one item per
	/// target.
	/// </summary>
	public UIGrid grid;
	public GameObject scorllView;
	public GameObject selfMsg;
	public GameObject switchBut;
	public GameObject backBut;
	public GameObject deckChange;
	public GameObject jjcBg;
	public UILabel challengeNum;
	public UILabel challengeTime;
	/// <summary>
	/// False while the interval countdown is still running; countdownTimeCalc writes it and Update
	/// reads it.
	/// </summary>
	public bool countTimeIsOk = true;
	//リストのアイテム
	private List<Challenge_List_Item> scorllList = new List<Challenge_List_Item>();
	/// <summary>
	/// Last opponent-list reply, held in a static field; RefreshData reads each target from it by
	/// index.
	/// </summary>
	private static PVPModel challengeListModel = null;
	/// <summary>
	/// チャレンジできる回数
	/// </summary>
	public int challenge_Time
	{
		get
		{
			// The count lives only in the label text, so reading parses it back, e.g. "3" gives 3.
			return int.Parse(challengeNum.text);
		}
		set
		{
			challengeNum .text = value.ToString();
		}
	}
	static public bool isEnterPvpDeck = false;
	static public bool isEnterPvpFight = false;
	//API
	//自分のニックネームやランキング
	public UILabel selfMoney;
	public UILabel selfFightValue;
	public UILabel selfRanking;
	public PVPModel selfPVPInfo = null;

	/// <summary>
	/// Crystal costs come from the master data in the last status reply, so they need selfPVPInfo
	/// set by RequestSelfData; OnButton reads them through PVP_Select.change_list.
	/// </summary>
	public int getrecover_point_crystal
	{
		get
		{
			return selfPVPInfo.result.pvp_mst.recover_point_crystal;
		}
	}
	public int getchallenge_right_crystal
	{
		get
		{
			return selfPVPInfo.result.pvp_mst.challenge_right_crystal;
		}
	}
	/// <summary>
	/// APIから戻る自分ランキング
	/// </summary>
	public int pvpChallengeSelfRanking
	{
		set
		{
			selfRanking.text = value.ToString();
		}
	}
	/// <summary>
	/// Constant 1, passed as the third format argument of the recovery-purchase dialog.
	/// </summary>
	public int getMaxChallengeNum
	{
		get
		{
			return 1;
		}
	}
	/// <summary>
	/// APIから戻る自分対戦回数
	/// </summary>
	private int _pvp_buy_fight;
	/// <summary>
	/// Set from the status reply; countdownTimeCalc treats the value 1 as ending the countdown.
	/// </summary>
	public int pvp_buy_fight
	{
		set
		{
			_pvp_buy_fight = value;
		}
		get
		{
			return _pvp_buy_fight;
		}

	}
	//リストの前回のランキングとチャレンジできる回数
	public static int cacheRanking = 0;
	/// <summary>
	/// Start copies these to the labels before any reply arrives, but only a non-empty count and a
	/// positive rank; the first-PvP path resets them to 0 and "0".
	/// </summary>
	public static string cacheChallegeNum = null;
	/// <summary>
	/// Multiplied by 60 before InvokeRepeating, so it is taken as minutes, e.g. 5 gives a refresh
	/// every 300 seconds.
	/// </summary>
	public static int refreshPvpInfoTime;
	/// <summary>
	/// Static, so the toggled item view survives the screen being rebuilt and is reapplied after
	/// each list refresh.
	/// </summary>
	public static bool itemShowDeck = false;
	public GameObject reset_time_btn;
	public GameObject by_pvp_btn;

	public UI_FaceIcon_CN m_faceIcon;
    
	/// <summary>
	/// Builds the face icon under selfMsg and keeps it hidden until RefreshSelfData's display
	/// callback or OnEnable shows it.
	/// </summary>
	void Awake()
	{ 
		GameObject fabF = UnityEngine.Resources.Load("UI/Prefabs/UI_FaceIcon_CN") as GameObject;
		GameObject face = UnityEngine.Object.Instantiate(fabF) as GameObject;
		m_faceIcon = face.GetComponent<UI_FaceIcon_CN> ();
		face.transform.parent = selfMsg.transform;
		face.transform.localScale = Vector3.one;
		face.transform.localPosition = new Vector3(-272.7074f,6.645569f,0f);
		face.SetActive(false);
		// One above the selfMsg sprite's depth so the icon draws over the panel.
		NGUITools.AdjustDepth(face, base.transform.Find("selfMsg").GetComponent<UISprite>().depth + 1);
	}
	void Start()
	{
		if(cacheChallegeNum != null && cacheChallegeNum.Length > 0)
		{
			challengeNum.text = cacheChallegeNum;
		}
		if(cacheRanking > 0)
		{
			selfRanking.text = cacheRanking.ToString();
		}
		// During the first PvP tutorial no request is made and the caches get zero values instead.
		if(Singleton<GlobalDataManager>.I.isFirstPvp == false)
		{
			RequestSelfData();
		}
		else
		{
			cacheRanking = 0;
			cacheChallegeNum = "0";
		}
	}

	void Update()
	{
		if(selfPVPInfo != null)
		{
			// Checked in order, so the first match wins: no challenges and no recoveries hides
			// both buttons; no challenges while counting shows buy; challenges left while counting
			// shows reset; no challenges after the countdown shows buy; otherwise both are hidden.
			if(challenge_Time <= 0 && selfPVPInfo.result.pvp_user_status.pvp_rest_recover_challenge_time <= 0)
			{
				reset_time_btn.SetActive(false);
				by_pvp_btn.SetActive(false);
			}
			else if(challenge_Time <= 0 && countTimeIsOk == false)
			{
				reset_time_btn.SetActive(false);
				by_pvp_btn.SetActive(true);
			}
			else if(countTimeIsOk == false)
			{
				reset_time_btn.SetActive(true);
				by_pvp_btn.SetActive(false);
			}
			else if(challenge_Time <= 0)
			{
				reset_time_btn.SetActive(false);
				by_pvp_btn.SetActive(true);
			}
			else
			{
				reset_time_btn.SetActive(false);
				by_pvp_btn.SetActive(false);
			}
		}
		// One-shot flag, cleared here so the label is rewritten from the stored status once per
		// set.
		if((Singleton<GlobalDataManager>.I.m_VipUpCheck == true))
		{
			Singleton<GlobalDataManager>.I.m_VipUpCheck = false;
			challengeNum.text = selfPVPInfo.result.pvp_user_status.pvp_challenge_time.ToString();
		}
	}
	/// <summary>
	/// タイムカウント
	/// </summary>
	void countdownTimeCalc()
	{
		// The postfix decrement builds the TimeSpan from the value before it drops, e.g. 3661
		// shows 01:01:01 and leaves 3660.
		TimeSpan ts = TimeSpan.FromSeconds(selfPVPInfo.result.pvp_user_status.pvp_interval--);
		// When the field reaches 0 after the decrement, or a fight was bought, the repeat stops,
		// any open dialog closes with No and countTimeIsOk becomes true; a field of 1 therefore
		// ends on 00:00:00.
		if(selfPVPInfo.result.pvp_user_status.pvp_interval <= 0 || pvp_buy_fight == 1)
		{
			challengeTime.text = "00:00:00";
			CancelInvoke("countdownTimeCalc");
			Singleton<UIManager>.I.CommonUI.CloseDialog(Dialog.Result.No);
			countTimeIsOk = true;
		}
		else
		{
			countTimeIsOk = false;
			challengeTime .text = ts.Hours.ToString("00") + ":" + ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
		}
	}
	/// <summary>
	/// アリーナから自分情報をリクエスト
	/// </summary>
	public void RequestSelfData()
	{
		// Blocks screen input; RefreshData and the list error path set it back to false.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Action<PVPModel> onSucceeded = (cm) => {
			if(cm.Error == App.Network.Error.None)
			{
				selfPVPInfo = cm;
				// Stored before the schedule below so the repeat interval uses the new server
				// value.
				refreshPvpInfoTime = cm.result.pvp_mst.userinfo_update_interval;
				PVP_Charts.rewardDate = cm.result.pvp_mst.daily_challenge_endtime;
				Singleton<GlobalDataManager>.I.m_Player.info.pvp_rank = cm.result.pvp_user_status.pvp_rank;
				//ランキング
				int selfRank = cm.result.pvp_user_status.pvp_rank;
				pvpChallengeSelfRanking = selfRank;
				cacheRanking = selfRank;
				//ベルのアイコンマークのための挑戦回数 
				Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.hasLeftPvpTimes = cm.result.pvp_user_status.pvp_challenge_time > 0;
				//ベルのアイコンマークのためのインターバル
				if(cm.result.pvp_user_status.pvp_buy_fight > 0)
				{
					// A bought fight clears the notice interval; otherwise it mirrors the server
					// interval.
					Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.pvpChallengeInterval = 0;
				}
				else
				{
					Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.pvpChallengeInterval = cm.result.pvp_user_status.pvp_interval;
				}
				//自分情報のリクエスト間隔
				CancelInvoke("RequestSelfData");
				// Cancelling first keeps repeated successes from stacking several refresh
				// schedules.
				InvokeRepeating("RequestSelfData" ,refreshPvpInfoTime * 60, refreshPvpInfoTime * 60);
				//自分データの更新
				RefreshSelfData(cm.result.pvp_user_status);
				//時間の更新
				CancelInvoke("countdownTimeCalc");
				// Restarts the countdown immediately, then once per second from the new model's
				// pvp_interval.
				InvokeRepeating("countdownTimeCalc", 0f, 1f);
				// Requested only after the own status succeeds, so the rank colours in RefreshData
				// compare against the updated pvp_rank.
				RequestPVPChallengeListData();
			}
			else
			{
				// Yes retries the request; any other answer changes to the Fatal scene.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, "RefreshSelfData erro" + cm.Error,
				                                              (r) => {
					if(r == Dialog.Result.Yes) {
						RequestSelfData();
					}
					else {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				}, false);
			}
		};
		Action<Dialog.Result> onClosed = null;
		Singleton<NetworkManager>.I.Request(PVPModel.PvpInfoURL, onSucceeded, string.Empty, 0, false, onClosed);
	}
	/// <summary>
	/// 自分データの更新
	/// </summary>
	void RefreshSelfData(PVPModel.PVPItem.PVP_User_status selfStatus)
	{
		if(selfStatus.has_extra_pvp_times == true)
		{
			// The label turns red when extra times exist; this method sets no other colour.
			challengeNum.color = new Color(1, 0, 0, 1);
		}
		// チャレンジ権利
		challengeNum.text = selfStatus.pvp_challenge_time.ToString();
		pvpChallengeSelfRanking = selfStatus.pvp_rank;
		cacheRanking = selfStatus.pvp_rank;
		// Caches the label text so the next Start can show it before the reply.
		cacheChallegeNum = challengeNum.text;
		Singleton<GlobalDataManager>.I.m_Player.info.pvp_rank = selfStatus.pvp_rank;
		_pvp_buy_fight = selfStatus.pvp_buy_fight;
		//戦力
		selfFightValue.text = Singleton<GlobalDataManager>.I.m_Player.getFightValue.ToString();
		//デッキデータ
		DeckModel.Param itemDeckList = Singleton<GlobalDataManager>.I.m_Player.pvp_deck;
		
		PVP_ShowStart.m_skillName_txt = Singleton<GlobalDataManager>.I.m_Player.pvp_extra_info.leadercard.lsName;
		PVP_ShowStart.m_skillExplain_txt = Singleton<GlobalDataManager>.I.m_Player.pvp_extra_info.leadercard.lsDesc;

		// The icon shows the hand leader unit's card and is activated in the callback once display
		// completes.
		m_faceIcon.display(Singleton<GlobalDataManager>.I.m_Player.pvp_deck.HandLeaderUnit.Card,true,() => {
			m_faceIcon.gameObject.SetActive(true);
		});
	}

	void lodeSelfDeckIcon()
	{
	}

	/// <summary>
	/// 対戦相手リストをリクエスト
	/// </summary>
	public void RequestPVPChallengeListData()
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Action<PVPModel> onSucceeded = (res) => {
			if (res.Error == App.Network.Error.None) {
				
				challengeListModel = res;

				// One item is built per returned target.
				RefreshData(challengeListModel.result.target.Count);
			}
			else {
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, "RequestPVPChallengeListData error" + res.Error,
				                                              (r) => {
					if(r == Dialog.Result.Yes) {
						RequestPVPChallengeListData();
					}
					else {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				}, false);
				// Releases the input block here because RefreshData will not run on failure.
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			}
		};
		Action<Dialog.Result> onClosed = null;
		Singleton<NetworkManager>.I.Request(PVPModel.ChallengeURL, onSucceeded, string.Empty, 0, false,onClosed);
	}

	void OnEnable()
	{
		// The tutorial adds a finger on the deck button and a talk message.
		if(Singleton<GlobalDataManager>.I.isFirstPvp)
		{
			UI_Area.CreatePvpTutoFinger(deckChange);
			UI_Area.CreatePvpSimpleTalk(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PVPTUTOTHREE));
		}
		UI_PvP.ui_area.ui_pvp.gameObject.SetActive(false);
		UI_PvP.ui_area.m_PlaceMap.SetActive(false);
		UI_PvP.ui_area.m_OverAll.SetActive(false);
		UI_PvP.ui_area.ui_pvpbg.SetActive(true);

		if(Singleton<GlobalDataManager>.I.isFirstPvp == false)
		{
			m_faceIcon.gameObject.SetActive(true);
		}
		// The entrance slide plays unless the screen returns after giving up, and that flag is
		// consumed here.
		if(PVP_ShowStart.isGiveUp == false)
		{
			ShowAniAction();
		}
		else
		{
			PVP_ShowStart.isGiveUp = false;
		}
		UI_PvP.ui_area.ui_pvpbgbulr.enabled = true;
		// A 50-second period guarantees TimeListen runs at least twice inside its two-minute
		// window.
		InvokeRepeating("TimeListen" ,0f, 50f);
	}

	void OnDisable()
	{
		// The countdown repeat is not cancelled here, only the clock check and the status refresh.
		CancelInvoke("TimeListen");
		CancelInvoke("RequestSelfData");
	}
	void TimeListen()
	{
		DateTime time = System.DateTime.Now;
		// Between 23:58 and midnight local time any open dialog is closed with No.
		if(time.Hour == 23 && time.Minute >= 58)
		{
			Singleton<UIManager>.I.CommonUI.CloseDialog(Dialog.Result.No);
		}
	}
	void ShowAniAction()
	{
		// Each element is first offset off its place and then tweened back over 0.3 s, e.g. jjcBg
		// at y 0 jumps to 250 and slides to 0.
		jjcBg.transform.localPosition = jjcBg.transform.localPosition + new Vector3(0, 250, 0);
		deckChange.transform.localPosition = deckChange.transform.localPosition + new Vector3(300, 0, 0);
		switchBut.transform.localPosition = switchBut.transform.localPosition + new Vector3(300, 0, 0);
		backBut.transform.localPosition = backBut.transform.localPosition - new Vector3(300, 0, 0);
		selfMsg.transform.localPosition = selfMsg.transform.localPosition + new Vector3(0, 300, 0);
		iTween.MoveTo(jjcBg, iTween.Hash("position", jjcBg.transform.localPosition + new Vector3(0, -250, 0) , "time",0.3f,"islocal",true));
		iTween.MoveTo(deckChange, iTween.Hash("position", deckChange.transform.localPosition + new Vector3(-300, 0, 0) , "time",0.3f,"islocal",true));
		iTween.MoveTo(switchBut, iTween.Hash("position", switchBut.transform.localPosition + new Vector3(-300, 0, 0) , "time",0.3f,"islocal",true));
		iTween.MoveTo(backBut, iTween.Hash("position", backBut.transform.localPosition + new Vector3(300, 0, 0) , "time",0.3f,"islocal",true));
		iTween.MoveTo(selfMsg, iTween.Hash("position", selfMsg.transform.localPosition + new Vector3(0, -300, 0) , "time",0.3f,"islocal",true));
	}
	/// <summary>
	/// 動作の再生成
	/// </summary>
	/// <param name="parent">親オブジェクト</param>
	/// <param name="ht">リスト</param>
	public override void AppendFeature(Transform parent, Hashtable ht)
	{
		// Reparents this screen under the given parent; the hashtable is not read.
		transform.parent = parent;
	}
	/// <summary>
	/// データのキャッシュ
	/// </summary>
	private void CacheData()
	{

	}
	/// <summary>
	/// データの更新
	/// </summary>
	/// <param name="num">リストの回数</param>
	void RefreshData(int num)
	{
		scorllList.Clear();
		// Destroy is deferred to the end of the frame, so children stay attached and indexing by
		// childCount still covers each one.
		for(int i =0 ;i < grid.transform.childCount; i++) {
			Destroy(grid.transform.GetChild(i).gameObject);
		}
		for (int i = 0; i < num; i++) {
			// The item receives its index as CurrentItem.
			GameObject obj = CNFeatureManager.I.AppendUI<Challenge_List_Item>("Challenge_list_item", grid.transform, new Hashtable() { { "CurrentItem", i } }).gameObject;
			Challenge_List_Item jnl = obj.GetComponent<Challenge_List_Item>();
			int deckPersonNum = challengeListModel.result.target[i].deck.Count;
			jnl.deckPersonNum = deckPersonNum;
			//レアリティ
			List<Texture2D> irist = new List<Texture2D>() {};
			//属性
			List<Texture2D> attIcon = new List<Texture2D>();
			//並べ替え
			List<PVPModel.PVPItem.Target.Opp_Pvp_Deck> listResult = challengeListModel.result.target[i].deck;
			// Sorts the target's deck in place by order_id, so deck[0] is the lowest order_id,
			// which the next lookup treats as the leader.
			listResult.Sort(delegate(PVPModel.PVPItem.Target.Opp_Pvp_Deck x, PVPModel.PVPItem.Target.Opp_Pvp_Deck y)
			                {
				return x.order_id.CompareTo(y.order_id);
			});
			//リストに入れる
			jnl.itemPvpDeck = challengeListModel.result.target[i];
			//リーダースキルのアイコン
			CardModel.Param leaderItem = challengeListModel.result.target[i].cards.Find(( CardModel.Param citem ) => citem.ucId == challengeListModel.result.target[i].deck[0].card_id);
			jnl.one_title.text = leaderItem.preName;
			jnl.Ranking.text = challengeListModel.result.target[i].user_info.pvp_rank.ToString();
			// A larger rank number than the player's gets the red sprite, otherwise green; e.g.
			// target 120 against player 80 is red, and equal ranks are green.
			if(challengeListModel.result.target[i].user_info.pvp_rank > Singleton<GlobalDataManager>.I.m_Player.info.pvp_rank)
			{
				jnl.m_RankingIcon.spriteName = "red_tra";
				jnl.m_RankingIcon.MakePixelPerfect();
			}
			else
			{
				jnl.m_RankingIcon.spriteName = "green_tra";
				jnl.m_RankingIcon.MakePixelPerfect();
			}
			jnl.name.text = challengeListModel.result.target[i].user_info.name;
			jnl.skillNameTxt = leaderItem.LeaderSkillName;
			jnl.skillExplainTxt = leaderItem.LeaderSkillDescription;
			jnl.setVipLogo(challengeListModel.result.target[i].user_info.vipLevel);
			//RC
			List<string> _rarity = new List<string>();
			List<int> _rank = new List<int>();
			//属性
			List<string> _weapon = new List<string>();
			List<int> _lvList = new List<int>();
			List<Refer.WeaponType> _weaponId = new List<Refer.WeaponType>();
			List<int> _evolveList = new List<int>();
			List<CardModel.Param> _cardList = new List<CardModel.Param>();
			// Each deck slot is matched to its card by ucId, and the levels go to setLv in deck
			// order.
			for(int j=0; j < deckPersonNum; j++)
			{
				CardModel.Param item = challengeListModel.result.target[i].cards.Find(( CardModel.Param cardItem ) => cardItem.ucId == challengeListModel.result.target[i].deck[j].card_id);
				_rank.Add(item.rar);
				_rarity.Add(item.GetRaritySpriteName());
				_weapon.Add(item.GetWeaponIconSpriteName());
				_lvList.Add(item.lv);
				_weaponId.Add(item.WeaponType);
				_evolveList.Add(item.evolveStep);
				_cardList.Add(item);
			}
			jnl.setLv(_lvList.ToArray());
			scorllList.Add(jnl);
			jnl.showFaceIcon(challengeListModel.result.target[i].deck, challengeListModel.result.target[i].cards);
			jnl.one_fightvalue.text = challengeListModel.result.target[i].getPvpFightValue().ToString();
			// The tutorial prompt and finger on the first item can fire only on the first item,
			// since userPvpStatus is cleared right after.
			if(UI_Inn.userPvpStatus != null && UI_Inn.userPvpStatus.result.pvp_user_status.tutorial_step == 0)
			{
				UI_Area.CreatePvpSimpleTalk(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PVPTUTOSEVEN));
				if(scorllList.Count > 0)
				{
					UI_Area.CreatePvpTutoFinger(scorllList[0].gameObject);
				}
			}
			UI_Inn.userPvpStatus = null;

		}

		for(int i = 0; i < scorllList.Count; i++)
		{
			// Applies the stored view mode to the freshly built items.
			scorllList[i].ChangState(itemShowDeck);
		}
		// Releases the input block set by the requests.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
	}


	/// <summary>
	/// Opens the bottom menu, hides this screen, animates the map and returns to the PvP selection.
	/// </summary>
	void backSelectMenu()
	{
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
		gameObject.SetActive(false);
		UI_PvP.ui_area.m_MapInfo.AnimateFromForWard(() => {
		});
		UI_PvP.showPvPSelect();
	}
	

	void OnButton(GameObject obj)
	{
		switch(obj.name)
		{
		case "Button (btn_back) Location":
			backSelectMenu();
			break;
		case "deckChange":
		{
			SceneManager.ChangeOutGame(OutGameManager.Scene.Pvpdeck);
		}
			break;
		case "switch":
		{
			// The toggle is ignored during the tutorial; otherwise it flips the static mode and
			// applies it to each item.
			if(Singleton<GlobalDataManager>.I.isFirstPvp) return;
			if(itemShowDeck == false)
			{
				itemShowDeck = true;
			}
			else
			{
				itemShowDeck = false;
			}
			for(int i = 0; i < scorllList.Count; i++)
			{
				scorllList[i].ChangState(itemShowDeck);
			}

		}
			break;
		case "update":
		{
			if(Singleton<GlobalDataManager>.I.isFirstPvp) return;
			RequestSelfData();
		}
			break;
		case "reset_pvp_btn":
		{
			// No or None just closes; any other answer buys through the first item, so nothing is
			// sent when the list is empty.
			Action<Dialog.Result> onClosed = (r) => {
				if(r == Dialog.Result.No || r == Dialog.Result.None) {
					//ダイアログを閉じる。
					return;
				} else {
					if(scorllList.Count > 0)
					{
						scorllList[0].RequestBuyFightAndPoint(PVPModel.BuyFightURL);
					}
				}
			};
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.BUYFIGHTCD), PVP_Select.change_list.getchallenge_right_crystal), onClosed);
		}
			break;
		case "buy_pvp_btn":
		{
			// With at least one recovery left a priced confirmation is shown; otherwise an
			// informational dialog with 0 and an empty callback.
			if(selfPVPInfo.result.pvp_user_status.pvp_rest_recover_challenge_time >= 1)
			{
				Action<Dialog.Result> onClosed = (r) => {
					if(r == Dialog.Result.No || r == Dialog.Result.None) {
						//ダイアログを閉じる。
						return;
					} else {
						if(scorllList.Count > 0)
						{
							scorllList[0].RequestBuyFightAndPoint(PVPModel.BuyRecoverPointURL);
						}
					}
				};
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RECOVERFIGHTTIME), selfPVPInfo.result.pvp_user_status.pvp_rest_recover_challenge_time, PVP_Select.change_list.getrecover_point_crystal, PVP_Select.change_list.getMaxChallengeNum), onClosed);
			}
			else
			{
				Action<Dialog.Result> onClosed = (r) => {
				};
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RECOVERFIGHTTIME2), 0), onClosed,false);
			}
		}
			break;
		}
	}


	void OnApplicationPause (bool pauseStatus)
	{
		// On resume while the screen is active and outside the tutorial, the own status is
		// requested again.
		if(gameObject.activeSelf == true && pauseStatus == false)
		{
			if(Singleton<GlobalDataManager>.I.isFirstPvp == false)
			{
				RequestSelfData();
			}
		}
	}
}
