/*
 * Shows one PvP opponent's leader card, level, rank and total power, and lets the player start a
 * battle against them. Setup fills the display and keeps the opponent and battle id for later. The
 * confirm button runs CheckTime, which fetches fresh PvP status from the server and either calls
 * RequestBattle or offers a paid recovery or fight right. The purchase goes through
 * RequestBuyFightAndPoint, whose success path calls CheckTime again so the choice is made on
 * updated status. FrontalCollider is raised while each request is pending and lowered in its
 * callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using App.Network;

public class UI_PVP_HistoryCharacter : MonoBehaviour 
{
	public UILabel m_cName;
	public UILabel m_cLv;
	public UILabel m_cRank;
	public UI_FaceIcon m_cFaceicon;
	public GameObject m_PowerNum;
	public GameObject m_cMajorObj;
	public CardStar m_cCardStar;
	public UISprite m_cWeaponUI;
	

	private PVPModel.PVPItem.PVP_User_status pvp_user_status;
	/// <summary>
	/// Opponent chosen in Setup; RequestBattle reads its deck and user info, so Setup must run
	/// before the confirm button is pressed.
	/// </summary>
	private PVPModel.PVPItem.Target target;

	/// <summary>
	/// Passed unchanged to the server in the battle start request.
	/// </summary>
	private int battle_id;
		/// <summary>
		/// Becomes true only after the server accepts a battle start, and then blocks further
		/// confirm presses.
		/// </summary>
		private bool  start_battle;
	
	//-----------------------------------------------
	// Functions.
	//-----------------------------------------------
	public void Setup(PVPModel.PVPItem.Target target, PVPModel.PVPItem.PVP_User_status user_status, Texture2D tex1, Texture2D tex2, int battle_id)
	{
		// Cleared on every Setup so a reused panel accepts the confirm button again for a new
		// opponent.
		start_battle = false;

		this.battle_id = battle_id;
		this.target = target;
		this.pvp_user_status = user_status;

		// The deck's HandLeaderUnit card drives the face icon, the star display, the weapon sprite
		// and the level label.
		CardModel.Param card_param = target.GetDeck().HandLeaderUnit.Card;
		m_cFaceicon.Setup(tex1, tex2);
		m_cFaceicon.SetEvol((int)card_param.evolveStep);
		m_cFaceicon.SetRare( card_param.rarity );
		m_cFaceicon.SetBG( card_param.WeaponType );

		// Non-major cards show the rarity star row. Major cards hide it and show the MajorStarName
		// sprite on m_cMajorObj, which keeps its old sprite if it has no UISprite.
		if( !card_param.isMajorCharacter() ){
			m_cMajorObj.SetActive( false );
			m_cCardStar.gameObject.SetActive( true );
			m_cCardStar.setStar(card_param.GetRaritySpriteName(), card_param.rar);
		}
		else{
			m_cMajorObj.SetActive( true );
			UISprite spr = m_cMajorObj.GetComponent<UISprite>();
			if( spr != null )
			{
				spr.spriteName = card_param.MajorStarName;
			}
			m_cCardStar.gameObject.SetActive( false );			
		}

		m_cWeaponUI.spriteName = WeaponModel.Param.GetSpriteElmName( card_param.WeaponType );

		m_cName.text = target.user_info.name;
		m_cRank.text = "" + target.user_info.pvp_rank;
		m_cLv.text = "" + target.GetDeck().HandLeaderUnit.Card.lv;

		// Sums PowerNum over every HandUnits entry, e.g. units of 1200, 900 and 850 give 2950; an
		// empty list gives 0.
		int power_num = 0;
		List<UnitModel.Param> units = target.GetDeck().HandUnits;
		for( int i = 0 ; i < units.Count ; ++ i ){
			power_num += units[i].PowerNum;
		}

		UnitModel.Param.SetPowerNum( m_PowerNum, true, power_num, 0 );
		return;

	}

	/// <summary>
	/// Dispatches on the clicked GameObject's name, so these strings must match the scene objects
	/// exactly, spelling included; any other name does nothing.
	/// </summary>
	public void OnButton( GameObject obj )
	{
		

		switch( obj.name )
		{
			case "btn_canel":
				gameObject.SetActive(false);
				break;
			case "btn_sure":
				if(!start_battle){			// すでにバトル要求を出していたら処理しない
					CheckTime();
				}
				break;
		}
	}

	/// <summary>
	/// Asks the server for current PvP status rather than trusting the status stored by Setup, then
	/// picks one of four outcomes from it.
	/// </summary>
	private void CheckTime()
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		//---サーバモデルをとって確認する
		Singleton<NetworkManager>.I.Request<PVPModel> ( PVPModel.PvpInfoURL,
			delegate(PVPModel cm) {
				if(cm.Error == App.Network.Error.NONE){
					

					PVPModel.PVPItem.PVP_User_status userStatus = cm.result.pvp_user_status;
					//挑戦権購入済みか回復待ちでなく、挑戦時間が残っている場合
					if((userStatus.pvp_buy_fight > 0 || userStatus.pvp_interval <= 0) && userStatus.pvp_challenge_time > 0)
					{
						RequestBattle();
					}
					//挑戦時間が残ってないなら、回復をすすめる
					else if(userStatus.pvp_challenge_time <= 0 && userStatus.pvp_rest_recover_challenge_time > 0){					//まだ時間経っていない場合

						// Message slots receive the remaining recovery time, the crystal cost from
						// pvp_mst and the literal 1.
						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.YesNo,
							String.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RECOVERFIGHTTIME), userStatus.pvp_rest_recover_challenge_time, cm.result.pvp_mst.recover_point_crystal, 1),
							delegate(Dialog.Result r){
								// No or None closes without buying; Yes buys recovery and then
								// CheckTime runs again on the updated status.
								if(r == Dialog.Result.No || r == Dialog.Result.None) return;
								
								RequestBuyFightAndPoint(PVPModel.BuyRecoverPointURL, CheckTime);
							},
							false
						);
					}
					else if(userStatus.pvp_challenge_time <= 0 && userStatus.pvp_rest_recover_challenge_time <= 0)
					{
						// Nothing is left to recover or buy, so only an OK dialog is shown and no
						// request follows.
						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.OK,
							String.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RECOVERFIGHTTIME2), 0),
							delegate(Dialog.Result ret){},
							false
						);
					}
					//挑戦時間は残っているが、挑戦権を買っておらず回復待ちの場合
					else if(userStatus.pvp_buy_fight <= 0 && userStatus.pvp_interval > 0)
					{
						//挑戦権の購入をすすめる
						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.YesNo,
							String.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.BUYFIGHTCD), cm.result.pvp_mst.challenge_right_crystal),
							delegate(Dialog.Result r){
								if(r == Dialog.Result.No || r == Dialog.Result.None) return;
										
								RequestBuyFightAndPoint(PVPModel.BuyFightURL, CheckTime);
							},
							false
						);
					}
				}
				else{
					// On a network error, Yes repeats the whole check and any other answer moves
					// to the fatal scene.
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.YesNo,
						string.Format("CheckTime error " + cm.Error),
						delegate(Dialog.Result r){
							if(r == Dialog.Result.Yes){
								CheckTime();
							}
							else{
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						},
						false
					);
				}

				// Lowered after every branch, including those that only open a dialog;
				// RequestBattle raises it again for its own request.
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				
				return;
			},
			string.Empty,
			0,
			false
		);
	}

	private void RequestBattle()
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		// Opponent deck and info are stored globally before the request is sent, so they are set
		// whatever the server answers.
		Singleton<GlobalDataManager>.I.m_Player.opp_pvp_deck = target.GetDeck();
		Singleton<GlobalDataManager>.I.m_Player.opp_user_info = target.user_info;
		PvpStartSender sendData = new PvpStartSender();
		sendData.fight_user_id = target.user_info.id;
		sendData.fight_user_rank = target.user_info.pvp_rank;
		sendData.battle_id = battle_id;

		Singleton<NetworkManager>.I.Request<PvpStartSender, PvpStartModel>(PvpStartModel.URL, sendData,
			delegate(PvpStartModel res) {
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				if (res.Error == App.Network.Error.NONE)
				{
					// Set only on success; with it true, OnButton ignores further confirm presses.
					start_battle = true;
					Singleton<GlobalDataManager>.I.m_CurrentPvpStart = res.result;

					// The start result, both tables and the stage id are all filled in before
					// ChangeScene, so they are ready when the scene switch begins.
					ActionSkillTable.Setup(res.result.action_skill);
					AttackTable.Setup(res.result.attack);

					PvpManager.PVP_STAGE_ID = res.result.map_id;
					
					Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Pvpai, true);
				}
				else if(res.Error == App.Network.Error.ERROR_FIGHTER_INFO_EXPIRED) {
					// Each known refusal shows its own localized message and hides this panel once
					// the dialog is dismissed.
					string strError = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PVPFIGHTER_INFO_EXPIRED);

					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
						strError,
						delegate(Dialog.Result sel){
							gameObject.SetActive(false);
						},
						false
					);
				}
				else if(res.Error == App.Network.Error.ERROR_BEING_CHALLENGED) {
					string strError = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PVPBEING_CHALLENGED);
					
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
						strError,
						delegate(Dialog.Result sel){
							gameObject.SetActive(false);
						},
						false
					);
				}
				else if(res.Error == App.Network.Error.ERROR_NOT_EXIT_FIGHTING) {
					string strError = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PVPNOT_EXIT_FIGHTING);
					
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
						strError,
						delegate(Dialog.Result sel){
							gameObject.SetActive(false);
						},
						false
					);
				}else if(res.Error == App.Network.Error.ERROR_REVENGE_EXPIRED) {
					string strError = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PVP_HISTORY_9);
					
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
						strError,
						delegate(Dialog.Result sel){
							gameObject.SetActive(false);
						},
						false
					);
				}else if(res.Error == App.Network.Error.ERROR_REVENGE_OVER_RANGE) {
					string strError = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PVP_HISTORY_10);
					
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
						strError,
						delegate(Dialog.Result sel){
							gameObject.SetActive(false);
						},
						false
					);
				}
				else {
					// Unrecognized errors show the raw error code as text and also hide the panel.
					string strError = string.Format("" + res.Error);
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
						strError,
						delegate(Dialog.Result sel){
							gameObject.SetActive(false);
						},
						false
					);
				}
			},
			string.Empty
		);
	}


	/// <summary>
	/// The url decides what is bought: CheckTime passes BuyRecoverPointURL for recovery or
	/// BuyFightURL for a fight right. onComplete runs only after a successful purchase.
	/// </summary>
	private void RequestBuyFightAndPoint(string url, Action onComplete)
	{
		
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		
		//--コミニュケーション
		SendCrystal sendData = new SendCrystal ();
		// Sends the player's current crystal count as held locally.
		sendData.crystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;
		
		
		Singleton<NetworkManager>.I.Request<SendCrystal,PVPModel> (url, sendData,
			delegate(PVPModel res) {
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				
				
				if(res.Error != Error.NONE){
					
					// Both purchase-specific failures offer to open the purchase UI on Yes and
					// never call onComplete.
					if(res.Error == Error.ERROR_BUY_RECOVER_POINT){
						
						string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PVP_BUY_POINT_FAILED2);
						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.YesNo,
							message,
							delegate(Dialog.Result dr){
								if(dr == Dialog.Result.Yes){
									PVP_Select.OpenPurchaseUI();
								}
							},
							false
						                                           );
					}
					
					
					//--挑戦権を買っていないか、制限をオーバーしている
					else if(res.Error == Error.ERRO_BUY_FIGHT){
						string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PVP_BUY_POINT_FAILED1);
						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.YesNo,
							message,
							delegate(Dialog.Result dr){
								if(dr == Dialog.Result.Yes){
									PVP_Select.OpenPurchaseUI();
								}
							},
							false
						                                           );
					}
					
					else{
						// Other errors: Yes resends with the same url and callback, anything else
						// moves to the fatal scene.
						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.YesNo,
							"RequestBuyFightAndPoint error"+res.Error,
							delegate(Dialog.Result r){
								if(r == Dialog.Result.Yes){
									RequestBuyFightAndPoint(url, onComplete);
								}
								else{
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
							},
							false
						);
					}
				}
				
				else{				//---購入成功
					
					// Copies the new fight count, challenge time and crystal balance from the
					// response into the shared state read elsewhere.
					PVP_Select.change_list.pvp_buy_fight = res.result.pvp_user_status.pvp_buy_fight;
					PVP_Select.change_list.challenge_Time = res.result.pvp_user_status.pvp_challenge_time;
					
					
					Singleton<GlobalDataManager>.I.m_Player.status.crystal = res.result.userStatus.crystal;
					
					Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.hasLeftPvpTimes = (res.result.pvp_user_status.pvp_challenge_time > 0);
					// An owned fight right removes the wait, so the notice interval is stored as
					// 0; e.g. buy_fight 1 with interval 40 stores 0, buy_fight 0 stores 40.
					if(res.result.pvp_user_status.pvp_buy_fight > 0){
						Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.pvpChallengeInterval = 0;
					}else{
						Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.pvpChallengeInterval = res.result.pvp_user_status.pvp_interval;
					}
					
					Singleton<OutGameManager>.I.Menu.OpenTopMenu();
					// Runs after the top menu is opened; with CheckTime as the callback, the
					// status is fetched again.
					onComplete();
				}
				
				return;
			},
			string.Empty
			);
	}
}
