/*
 * Shows the PvP leaderboard using a small pool of reused row objects. When the panel is enabled it
 * requests the chart data. On success it builds up to eight rows, stores the player's rank in
 * several shared places, and then requests PvP info, which schedules its own repeating refresh.
 * Each frame, fixList turns the scroll offset into a first-row index at 150 units per row. It then
 * moves pooled rows from one end of the list to the other and rebinds them, so only showMaxItemNum
 * rows ever exist. While rows are bound, the self panel is filled either from the player's own
 * leaderboard entry or from a target built from the player's PvP deck.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PVP_Charts : FeatureBase {

	public GameObject scrollView;

	public UIGrid grid;
	public GameObject backBut;
	public GameObject rewardBut;
	public UILabel m_CurrrentRankingNum;
	public UILabel m_FightValue;
	public UILabel m_MoneyValue;
	public UILabel selfWeaponType;
	public UILabel selfName;
	
	/// <summary>
	/// Pool of row objects in on-screen order; index 0 is the topmost visible row and the last
	/// index is the bottom one.
	/// </summary>
	private List<GameObject> pvpChartsList = new List<GameObject>(); 
	private static PVPModel pvpChartsModel = null;
	public static bool isEnterPvpchartsdeck=false;
	
	private PVPModel.PVPItem.Target selfIsInChartsTarget = null;
	
	public static int cacheRanking = 0;
	public static string rewardDate = null;

	/// <summary>
	/// Pool size: eight, or the entry count when there are fewer entries than that.
	/// </summary>
	private int showMaxItemNum = 8;
	/// <summary>
	/// Scroll view Y at start, used by fixList as the zero-scroll reference.
	/// </summary>
	private float scorllStartY;
	private bool isRequsting = false; 
	/// <summary>
	/// First entry index that the pool was last bound to; offNum is the index for the current
	/// frame.
	/// </summary>
	private int lastOffNum;
	private int offNum;
	
	public UI_PVP_RankDetail pvpRankDetail;
	private UI_FaceIcon_CN m_faceIcon = null;
	
	void Start () {
		// Must run before any scrolling so that fixList measures the offset from the resting
		// position.
		scorllStartY = scrollView.transform.localPosition.y;
		PVPRankRewardFileDecode.I.decode();
		GameObject prefab = Resources.Load("UI/Prefabs/UI_FaceIcon_CN") as GameObject;
		GameObject gObj = Instantiate(prefab) as GameObject;
		m_faceIcon = gObj.GetComponent<UI_FaceIcon_CN>();
		// The self face icon sits one depth above the selfMsg sprite and stays hidden until
		// RefreshSelfChartsData finishes displaying a card.
		Transform parent = transform.Find("selfMsg");
		gObj.transform.parent = parent;
		gObj.transform.localScale = Vector3.one;
		gObj.transform.localPosition = new Vector3(-272.7074f,6.645569f,0);
		NGUITools.AdjustDepth(gObj, parent.GetComponent<UISprite>().depth + 1);
		gObj.SetActive(false);
	}
	
	void OnEnable(){
		// Shows the cached rank at once, before the new request returns.
		m_CurrrentRankingNum.text = cacheRanking.ToString();
		RequestPVPChartsData();
		UI_PvP.ui_area.m_PlaceMap.SetActive(false);
		UI_PvP.ui_area.ui_pvpbg.SetActive(true);
		UI_PvP.ui_area.ui_pvpbgbulr.enabled = true;
	}
	
	private void RequestPVPChartsData(){
		
		// FrontalCollider is raised for the length of the request and cleared in the callback.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		isRequsting = true;
		Singleton<NetworkManager>.I.Request<PVPModel>(PVPModel.ChartsURL,(res)=>{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if(res.Error != Error.None){
				// On Yes the whole request is retried; on No the game switches to the Fatal scene.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,"RequestPVPChartsData erro",( r ) =>{
				if( r == Dialog.Result.Yes){
						RequestPVPChartsData();
					}else{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				},false);
			}else{
				pvpChartsModel = res;
				showMaxItemNum = 8;
				// Caps the pool at eight; for example, five entries give five rows.
				if(pvpChartsModel.result.pvp_rank_list.list.Count > showMaxItemNum){
				}else{
					showMaxItemNum = pvpChartsModel.result.pvp_rank_list.list.Count;
				}
				RefreshPvPChartsData(showMaxItemNum);
				m_CurrrentRankingNum.text = res.result.pvp_user_status.pvp_rank.ToString();
				cacheRanking = res.result.pvp_user_status.pvp_rank;
				if(PVP_Select.change_list != null) PVP_Select.change_list.pvpChallengeSelfRanking = res.result.pvp_user_status.pvp_rank;
				Singleton<GlobalDataManager>.I.m_Player.info.pvp_rank = res.result.pvp_user_status.pvp_rank;
				// Chains the info request only after chart data has arrived.
				RequestPvpInfo();
			}
			// Clearing this lets Update resume scroll recycling and Escape handling.
			isRequsting=false;
		},string.Empty);	
	}

	void OnDisable(){
		CancelInvoke("RequestPvpInfo");
	}
	
	void Update () {
		// While a request is pending the model may be missing or replaced, so recycling and input
		// are skipped.
		if(isRequsting){
			return;
		}
		fixList();
		// Escape closes the charts only when no rank detail popup is open.
		if(Input.GetKeyUp(KeyCode.Escape) && PVP_Select.pvp_charts.pvpRankDetail == null)backSelectMenu();
	}
	
	private void fixList(){
		if(pvpChartsList == null || pvpChartsList.Count <= 0) return ;
		// Integer truncation gives whole rows. For example, a scroll of 320 units gives 320/150 =
		// 2, so entry 2 becomes the first row.
		offNum = ((int)scrollView.transform.localPosition.y - (int)scorllStartY)/150;
		// Clamps so the pool never runs past the last entry. For example, with 10 entries and 8
		// rows the largest offNum is 2.
		if(offNum + showMaxItemNum > pvpChartsModel.result.pvp_rank_list.list.Count) {
			offNum = pvpChartsModel.result.pvp_rank_list.list.Count - showMaxItemNum;
		}
		if(offNum < 0) offNum = 0;
		
		if(lastOffNum != offNum && offNum >= 0 && offNum < pvpChartsModel.result.pvp_rank_list.list.Count){
			if(offNum > lastOffNum){
				// Scrolling down: each step moves the top row to the bottom and binds it to the
				// entry just past the old window. For example, going from 0 to 2 with 8 rows binds
				// entries 8 and 9 at y = -1200 and -1350.
				for(int i=0;i < offNum - lastOffNum;i ++){
					GameObject obj = pvpChartsList[0]; pvpChartsList.RemoveAt(0); pvpChartsList.Add(obj);
					setItemData(obj,showMaxItemNum + lastOffNum + i);
					obj.transform.localPosition = new Vector3(0,-150 * (showMaxItemNum + lastOffNum + i),0);
				}	
				lastOffNum = offNum;
			}else{
				// Scrolling up: each step moves the bottom row to the top and binds it to the
				// entry just above the old window, counting down from lastOffNum-1.
				for(int i=0;i < lastOffNum - offNum;i ++){
					GameObject obj = pvpChartsList[showMaxItemNum - 1]; pvpChartsList.RemoveAt(showMaxItemNum-1); pvpChartsList.Insert(0,obj);
					setItemData(obj,lastOffNum-i-1);
					obj.transform.localPosition = new Vector3(0,-150 * (lastOffNum-i-1),0);
				}	
				lastOffNum = offNum;
			}
		}
	}
	
	private void RequestPvpInfo(){
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<PVPModel>(PVPModel.PvpInfoURL,(cm)=>{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if(cm.Error == Error.None){
				rewardDate = cm.result.pvp_mst.daily_challenge_endtime;
				Challenge_List.refreshPvpInfoTime = cm.result.pvp_mst.userinfo_update_interval;
				Singleton<GlobalDataManager>.I.m_Player.info.pvp_rank = cm.result.pvp_user_status.pvp_rank;
				m_CurrrentRankingNum.text = cm.result.pvp_user_status.pvp_rank.ToString();
				cacheRanking = cm.result.pvp_user_status.pvp_rank;
				CancelInvoke("RequestPvpInfo");
				// The interval is in minutes, so it is multiplied by 60 to get seconds; a value of
				// 5 repeats every 300 s. Cancelling first keeps only one schedule active, and
				// OnDisable cancels it when the panel hides.
				InvokeRepeating("RequestPvpInfo",Challenge_List.refreshPvpInfoTime * 60,Challenge_List.refreshPvpInfoTime * 60);
			}else{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,"RefreshSelfData erro" + cm.Error,( r ) =>{
					if( r == Dialog.Result.Yes){
						RequestPvpInfo();
					}else{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				},false);
			}
		},string.Empty);
	}
	
	private void RefreshSelfChartsData(PVPModel.PVPItem.Target t){
		
		List<PVPModel.PVPItem.Target.Opp_Pvp_Deck> tmp_deck = t.deck;
		// Sorting the deck in place by order_id makes deck[0] the first-ordered card, which is
		// then looked up in cards by ucId.
		tmp_deck.Sort((PVPModel.PVPItem.Target.Opp_Pvp_Deck x,PVPModel.PVPItem.Target.Opp_Pvp_Deck y) => x.order_id.CompareTo(y.order_id) );
		
		CardModel.Param card = t.cards.Find((CardModel.Param cdItem)=>cdItem.ucId == t.deck[0].card_id);
		selfName.text = Singleton<GlobalDataManager>.I.m_Player.info.name;
		selfWeaponType.text = card.preName;
		m_FightValue.text = Singleton<GlobalDataManager>.I.m_Player.getFightValue.ToString();
		// The icon is shown only once display reports completion.
		m_faceIcon.display(card,true,()=>{m_faceIcon.gameObject.SetActive(true);});
	}
	
	private void RefreshPvPChartsData(int num){
		
		pvpChartsList.Clear();
		// Rows built by an earlier response are destroyed before the pool is rebuilt.
		for(int i = 0;i < grid.transform.childCount; i++) {
			Destroy(grid.transform.GetChild(i).gameObject);
		}
		List<PVPModel.PVPItem.Target> tmp_list = pvpChartsModel.result.pvp_rank_list.list;
		// Sorts the shared list in place by ascending rank, so an entry index matches its
		// on-screen row order for setItemData and fixList.
		tmp_list.Sort((PVPModel.PVPItem.Target x,PVPModel.PVPItem.Target y) => x.user_info.pvp_rank.CompareTo(y.user_info.pvp_rank) );
		// Builds num rows starting at the current offNum, each placed by AppendFeature at y = -150
		// × index.
		for(int i=offNum;i < num + offNum;i++){
			GameObject item = CNFeatureManager.I.AppendUI<PVP_Charts_Item>("PVP_charts_item",grid.transform,new Hashtable{{"CurrentItem",i}}).gameObject;
			
			setItemData(item,i);	
			pvpChartsList.Add(item);
		}
	}
	
	private void setItemData(GameObject item,int i){
		// Rows whose index is past the end of the list are left with their previous content.
		if(i >= pvpChartsModel.result.pvp_rank_list.list.Count) return ;
	
		List<PVPModel.PVPItem.Target.Opp_Pvp_Deck> tmp_deck = pvpChartsModel.result.pvp_rank_list.list[i].deck;
		tmp_deck.Sort((PVPModel.PVPItem.Target.Opp_Pvp_Deck x,PVPModel.PVPItem.Target.Opp_Pvp_Deck y) => x.order_id.CompareTo(y.order_id) );
		
		PVP_Charts_Item pci = item.GetComponent<PVP_Charts_Item>();
		pci.m_cData = pvpChartsModel.result.pvp_rank_list.list[i];
		CardModel.Param card = pvpChartsModel.result.pvp_rank_list.list[i].cards.Find((CardModel.Param cdItem)=>cdItem.ucId == pvpChartsModel.result.pvp_rank_list.list[i].deck[0].card_id);
		pci.setVipLogo(pvpChartsModel.result.pvp_rank_list.list[i].user_info.vipLevel);
		pci.setName = pvpChartsModel.result.pvp_rank_list.list[i].user_info.name;
		pci.setRanking = pvpChartsModel.result.pvp_rank_list.list[i].user_info.pvp_rank;
		if(card != null) pci.title.text = card.preName;
		pci.fightValue.text = pvpChartsModel.result.pvp_rank_list.list[i].getPvpFightValue().ToString();
		if(card != null) pci.SetFaceIcon(card);
		// A row that belongs to the player becomes the self target and refreshes the self panel.
		if(pvpChartsModel.result.pvp_rank_list.list[i].user_info.id == Singleton<GlobalDataManager>.I.m_Player.info.id){
			selfIsInChartsTarget = pvpChartsModel.result.pvp_rank_list.list[i];
			RefreshSelfChartsData(selfIsInChartsTarget);
		}
		
		// If no bound row has matched the player yet, a target is built from the player's PvP deck
		// hand units. Because the field is then non-null, this happens only once, and a later
		// matching row still replaces it.
		if(selfIsInChartsTarget  == null){
			selfIsInChartsTarget  = new PVPModel.PVPItem.Target();
			foreach( UnitModel.Param up in  Singleton<GlobalDataManager>.I.m_Player.pvp_deck.HandUnits){
				selfIsInChartsTarget.cards.Add(up.m_CachedCard);
				selfIsInChartsTarget.weapons.Add(up.m_CachedWeapon);
				PVPModel.PVPItem.Target.Opp_Pvp_Deck op = new PVPModel.PVPItem.Target.Opp_Pvp_Deck();
				op.ueid = up.ueId;
				op.card_id = up.ucId;
				op.weapon_id = up.uwId;
				op.order_id = up.odrNo;
				
				selfIsInChartsTarget.deck.Add(op);
				selfIsInChartsTarget.weapons.Add(up.m_CachedWeapon);
			}
			selfIsInChartsTarget.user_info = Singleton<GlobalDataManager>.I.m_Player.info;
			RefreshSelfChartsData(selfIsInChartsTarget);
		}
	}
	
	private void OnButton( GameObject obj ){
		// Buttons are told apart by GameObject name.
		switch(obj.name){
			case"Button (btn_back) Location":
				backSelectMenu();
				break;
			case"reward":
				PVP_Select.showPvpRewardAlert();
				break;
			case"explain":
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, "Explain",null,false);
				break;
			
			case"charts1":
				break;
			case"charts2":
				break;
			case"charts3":
				break;
		}
	}
	
	void backSelectMenu(){
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
		// Hiding this object triggers OnDisable, which stops the repeating info refresh.
		gameObject.SetActive(false);
		UI_PvP.ui_area.m_MapInfo.AnimateFromForWard(()=>{});
		isEnterPvpchartsdeck = false;
		UI_PvP.pvp_select.SetActive(true);
	}

	/// <summary>
	/// Only reparents; row creation happens in RefreshPvPChartsData.
	/// </summary>
	public override void AppendFeature( Transform parent, Hashtable ht ){
		transform.parent = parent;
	}
}
