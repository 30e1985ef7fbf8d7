/*
 * Holds the area screen's deck-save request, the map location icons and the chain of pop-ups shown
 * on the area map: daily bonus, news, mutual follow, graphics and OS-update suggestions,
 * account-link suggestion and area talk events. Each pop-up method takes an onComplete callback
 * and calls it only when its dialog or window closes, or at once when there is nothing to show, so
 * callers can link them one after another. Server requests share one pattern: known error codes
 * close quietly or show an OK dialog. Any other error asks to retry, and Yes repeats the same
 * request while No switches to the Fatal scene. State kept on the class, such as m_DailyBonus,
 * m_NewsId, m_AreaTalkEvents and m_isClearActing, is read here and filled or reset by the steps
 * that run earlier in each chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using App.Network;
using Message;

using UnityEngine;

public partial class UI_Area :  UIController
{
	/// <summary>
	/// Request deck update.
	/// 現在の削除と追加のチェック方法が適当
	/// 
	/// </summary>
	private void RequestDeckUpdate(GameObject unitEditListObj, UnitModel.Param[] units)
	{
		// Ignores its bool argument, so success and the equipment error both remove the edit list
		// and return to the Deck place; only the Fatal path never calls it.
		Action<bool> onComplete = (re) => {
				unitEditListObj.gameObject.SetActive(false);
				unitEditListObj.transform.parent = null;
				Destroy(unitEditListObj.gameObject);
				
				ChangePlace(Place.Deck);
			};
		if (units == null)
		{ 
			// 空なら戻るだけ
			onComplete(true);
			return;
		}

		//--- 削除と追加かチェック --		
		var current = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;
		var isvalid = units != null && units.Length <= 4 && units.Length > 0;
		var filledCount = 0;
		// Slots may be null, so only filled entries are counted; for example, units {a, b, null,
		// null} gives filledCount 2.
		foreach (var item in units)
		{
			if (item != null)
			{
				filledCount++;
			}
		}

		// An update is sent when the count of filled slots differs from the current hand, or when
		// any current slot differs by != from units at the same index. With hand {a, b} and units
		// {b, a, null, null}, the counts match but position 0 differs, so a request is sent.
		// Indexing is in range because the counts are equal here and filledCount is never more
		// than units.Length.
		var isUpdate = isvalid ? current.Count != filledCount ? true : current.Select((v, i) => new { v, i }).Where(u => u.v != units[u.i]).Count() > 0 : false;
		if (!isUpdate)
		{
			onComplete(true);
			return;
		}

		//--- 通信処理 ---
		DeckUpdateDeckSendParam param = new DeckUpdateDeckSendParam();
		param.dn = Singleton<GlobalDataManager>.I.m_CommonSaveData.deckNo;
		// Slot positions are passed as they stand, nulls included, and SetUeids builds the request
		// from them.
		param.SetUeids(units);

		Singleton<NetworkManager>.I.Request <DeckUpdateDeckSendParam, DeckUpdateDeck>(
			DeckUpdateDeck.URL,
			param,
			(ret) => {
				switch(ret.Error){
					case Error.None:
						// The stock cards and decks returned by the server replace the local
						// player's cards and decks; RefreshDecks then runs on the new lists.
						Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
        				Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
        				Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
						if (onComplete != null)
							onComplete(true);
						break;
					case Error.ERR_DECK_NO_SET_EQUIPMENT:
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, 
						                                        ret.Error, 
						                                        (s) => { if(onComplete != null) onComplete(false); });
						break;
					default:
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
				                                     ret.Error,
				                                     (s) => {
				if (s == Dialog.Result.Yes)
				{
					// The retry passes the same list object and units, so the comparison with the
					// current deck runs again before the request is resent.
					RequestDeckUpdate(unitEditListObj, units);
				}
				else
				{
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				}
			});
						break;
				}
			});
	}
	
	protected void SetOverAll(bool bEnable){
		m_OverAll.SetActive(bEnable);
	}
	
	private UI_AreaLocation  CreateAreaLocation(UnityEngine.Vector2 pos, int locationNo, LocationModel.Param location, QuestModel.Param.Status status, bool isCompletedAndSubMissionComplete, bool isSecret, Texture2D tex, float iconScale = 1f, bool isEventIcon = false) {
        UnityEngine.GameObject obj = null;
		if (isEventIcon&&Singleton<GlobalDataManager>.I.m_Player.info.codeDispFlag){
			obj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_AreaLocationEvent")) as UnityEngine.GameObject;
			m_ChapterTitleInfo.m_EventIcon = obj;
		}else{
			obj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_AreaLocation")) as UnityEngine.GameObject;
		}
        obj.transform.parent = this.m_MapInfo.m_3DRoot.transform;
        obj.transform.localPosition = pos;
		obj.transform.localScale = UnityEngine.Vector3.one * iconScale;
		// Appends the location number to the instantiated name, for example "(Clone)" then 3, so
		// each icon in the hierarchy can be told apart.
		obj.name = obj.name + locationNo;
		var areaLocation = obj.GetComponent<UI_AreaLocation>();
        areaLocation.Open(location, status, isCompletedAndSubMissionComplete, isSecret, isEventIcon?null:tex, this.m_MapInfo.m_3DCamera, iconScale, (item) =>
		{
			// Each tap first destroys the pvp finger guide and hides the pvp panel, whichever path
			// follows.
			if(m_FingerUIPvp != null){
				Destroy(m_FingerUIPvp);
			}
            if (ui_pvp != null)
            {
                if (ui_pvp.gameObject.activeSelf)
                {
                    ui_pvp.gameObject.SetActive(false);
                }
            }
	        if(isEventIcon){
				RequestEventQuestList();
	        }else{
		        if(item.m_Location != null){
	                //--- ロックチェック
	                if(item.isLock)
	                {
	                    string format = Singleton<MessageManager>.I.GetMessage(Common_msg.AREA_LOCATION_LOCK);
	                    var msg = string.Format(format, item.m_Location.lockBpName);
	                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
	                        msg,
	                        (r) => {
	                        switch(r)
	                        {
	                            case Dialog.Result.Yes:
	                                Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Portal, true);
	                                break;
	                            case Dialog.Result.No:
	                                break;
	                        }
	                    }, false);
	                    // A locked location returns here, so the walk animation and the change of
	                    // the current location number below are skipped.
	                    return;
	                }
	                else
	                {
	                    // The tapped location becomes the current one before the tutorial gates
	                    // run, so it stays set even when a gate refuses entry.
	                    Singleton<GlobalDataManager>.I.m_CurrentLocation = item.m_Location;
	                    // ガチャ演出 (このチュートリアルが終わるまで、この地点には入れない)
	                    Action _funcDoChangeTown = () => {
	                        // While either tutorial is pending, entry is refused without a
	                        // message. The walk and icon animation below still run.
	                        if ((Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaCharaExecTutorial())
	                           && (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("goto_gacha_chara"))) {
	                            // ガチャチュートリアル中なので入れないよ
	                        } else if ((Singleton<GlobalDataManager>.I.m_Tutorial.IsTownBuildingPeriod())
	                                   && (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("town_build_complete"))) {
	                            // 建造物チュートリアル中なので入れないよ
	                        } else {
	                            m_IsEventMode = false;
	                            m_LocationInfo.m_Quests = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.quests;
	                            ChangePlace(Place.Location);
	                        }
	                    };
	
	                    _funcDoChangeTown();
					}
		        }
			}
            //カットイン
            WalkCharacter(this.m_CurrentLocationNo, locationNo);
			
            // m_AreaLocations is indexed by location number: the animation on the old icon stops,
            // the number moves, and the new icon's animation starts.
            m_AreaLocations[m_CurrentLocationNo].StopAnimation();
            m_CurrentLocationNo = locationNo;
            m_AreaLocations[m_CurrentLocationNo].PlayAnimation();

            if(m_Sweep != null)
            {
                m_Sweep.CheckTimeAndRefreshIfNeed();
            }
        }, this.m_MapInfo);
		// Icons react to taps only when the tutorial allows quest generation.
		areaLocation.SetButtonEnable(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableQuestGenerate());
		return areaLocation;
    }
	
	/// <summary>
	/// Requests the daily bonus.
	/// </summary>
	private System.Collections.IEnumerator RequestDailyBonus(Action<DailyBonusModel.Param> onComplete)
	{
		
		// チュートリアル中または24時間経過していないならボーナスなしで返す
		if(Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() || !Singleton<GlobalDataManager>.I.m_CommonSaveData.IsCheckLoginBonusClock())
		{
			// A Param whose loginBonus is null means no bonus; CreateDailyBonusUI and
			// ShowDailyBobus both return early on it.
			var noBonus = new DailyBonusModel.Param();
			noBonus.loginBonus = null;
			onComplete(noBonus);
			yield break;
		}
		// The clock is stamped only after a successful request, so a failed request can still be
		// retried in this period.
		
		//--- モデル読み込み ---
		DailyBonusModel ret = null;
		// Waits here until the network coroutine ends; ret is filled by its callback, and the
		// switch below reads ret.Error from it.
		yield return StartCoroutine(
					Singleton<NetworkManager>.I.RequestCoroutine<DailyBonusModel>(
		                            DailyBonusModel.URL, 
		                            (r) => {
            ret = r;
        },
        string.Empty,
        0, false));

        switch(ret.Error)
		{
			case Error.None:
				// 成功ならデータ返却
				Singleton<GlobalDataManager>.I.m_CommonSaveData.UpdateCheckLoginBonusClock();
				if(onComplete != null)
				{
					onComplete(ret.result);
				}
				yield break;
			default:
				// 失敗ならリトライ
				bool retry = false;
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
				                                        ret.Error,
				                                        (sel) => {
					if(sel == Dialog.Result.Yes)
					{
					    // Retry runs the whole coroutine again, which re-tests the clock, left
					    // unstamped by the failure; the caller waits for its answer.
					    retry = true;
					}
					else
					{
					    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				// Checked once per frame; only a Yes answer ends the wait.
				while(!retry)
				{
					yield return null;
				}
				yield return StartCoroutine(RequestDailyBonus(onComplete));
				yield break;
		}
	}
	// The daily bonus window, made hidden when the day's answer holds a login bonus; entering the map shows it.
	private void CreateDailyBonusUI()
	{
		// Nothing is built without a login bonus, and a second call does nothing while a window
		// already exists.
		if (m_DailyBonus == null || m_DailyBonus.loginBonus == null || null != m_DailyBonusUI)
			return;
		var obj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_DailyBonus")) as UnityEngine.GameObject;
		obj.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
		obj.transform.localScale = UnityEngine.Vector3.one;
		obj.SetActive(false);
		m_DailyBonusUI = obj.GetComponent<UI_DailyBonus>();
	}

	// デイリーボーナスを表示
	private void ShowDailyBobus(Action onComplete)
	{
		// プレゼントが存在しないなら進める
		if(m_DailyBonus == null || m_DailyBonus.loginBonus == null || null == m_DailyBonusUI)
		{
			if(onComplete != null)
			{
				onComplete();
			}
			return;
		}
		
		
		//--- ボタンを隠す(ページトップ除く) ---
		Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu(0.0f);
		Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu(0.0f);
		if (null != m_MapInfo.m_EventBanner)
		{
			m_MapInfo.m_EventBanner.SetEnable(false);
		}
		if(m_MapInfo.m_rechargeBanner != null )
		{
			m_MapInfo.m_rechargeBanner.SetEnable(false);
		}
		difficultButton.gameObject.SetActive(false);
		
		m_DailyBonusUI.gameObject.SetActive(true);
		m_DailyBonusUI.Open(m_DailyBonus, 
		      () => 
			{
			// Order on close: the news step runs first, then the window is destroyed, the present
			// count is copied from m_DailyBonus and the top menu is refreshed, and onComplete runs
			// last.
			ShowNotificationAfterDailyBonus(() => {
				Destroy(m_DailyBonusUI.gameObject);
				m_DailyBonusUI = null;
				Singleton<GlobalDataManager>.I.m_Player.status.presentNum = m_DailyBonus.presentNum;
				Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
				
				if(onComplete != null)
				{
					onComplete();
				}
			});
		}
		);
	}
	
	
	/// <summary>
	/// 相互フォロー
	/// </summary>
	private void MutualFollow(Action onComplete)
	{
		// 名前変更してない
		if(!Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName){
			if(onComplete != null)
				onComplete();
			return;
		}
		// APP_LINKファローコードが存在しないなら相互フォロー処理しない
		if(!Singleton<GlobalDataManager>.I.m_AppArgKeys.ContainsKey(GlobalDataManager.APPARGKEY_FRIENDLINK)){
			if(onComplete != null)
				onComplete();
			return;
		}
		var key = Singleton<GlobalDataManager>.I.m_AppArgKeys[GlobalDataManager.APPARGKEY_FRIENDLINK];
		
		// The app-argument value is a PlayerPrefs key, and the follow code is the string stored
		// under that key.
		var followCode = PlayerPrefs.GetString(key);
		
		if(string.IsNullOrEmpty(followCode)){
			if(onComplete != null)
				onComplete();
			return;
		}
		// The key is deleted before any request, so a code is handled once, whatever the server
		// answers or the player chooses.
		PlayerPrefs.DeleteKey(key);
		if(Singleton<OutGameManager>.IsValid()){
			Singleton<OutGameManager>.I.Menu.RefreshBottomMenu();
		}
			
		// Runs two steps: a dry-run request checks the target and asks for confirmation, and the
		// real request is sent only when that step reports true.
		RequestInfoMutualFollow(followCode, (bool isRequest) => {
			if(isRequest == false){
				if(onComplete != null)
					onComplete();
			}else{
				RequestMutualFollow(followCode, () =>{
					if(onComplete != null)
						onComplete();
				});
			}
		});
	}
	
	// 通信
	private void RequestInfoMutualFollow(string followCode, Action<bool> onComplete)
	{
		MutualFollowModel.Request request = new MutualFollowModel.Request();
		request.targetCode = followCode;
		// dryRun 1 marks this as the checking call; RequestMutualFollow sends the same code with
		// 0.
		request.dryRun = 1;
		Singleton<NetworkManager>.I.Request<MutualFollowModel.Request, MutualFollowModel>(
			MutualFollowModel.Request.path, request, (MutualFollowModel ret) => {
				switch(ret.Error){
					
					// Already followed, in either direction, ends the chain quietly with false.
					case Error.ERR_FRIEND_FOLLOW_ME:
					case Error.ERR_FRIEND_FOLLOW_ALREADY:
						if(onComplete != null){
							onComplete(false);
						}
						break;
					
					case Error.ERR_FRIEND_MUTUAL_FOLLOW_MAX:
					case Error.ERR_FRIEND_MUTUAL_FOLLOWER_MAX:
					case Error.ERR_FRIEND_MUTUAL_FOLLOW_MAX_FOR_TARGET:
					case Error.ERR_FRIEND_MUTUAL_FOLLOWER_MAX_FOR_TARGET:
					case Error.ERR_FRIEND_MUTUAL_FOLLOW_LOCK:
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
						                                        ret.Error,
						                                        (sel) => {
							if(onComplete != null){
								onComplete(false);
							}
						});
						break;
					
					case Error.None:
						// フォローしますか？
						string format = Singleton<MessageManager>.I.GetMessage(Common_msg.MUTUALFOLLOW_CONFIRM);
						var msg = string.Format(format, ret.result.targetUserName);
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
			                                                  msg,
			                                                  (sel) => {
			                                                      if(onComplete != null){
			                                                          // True only for Yes, which is the single path that
			                                                          // leads to the real follow request.
			                                                          onComplete(Dialog.Result.Yes == sel);
			                                                      }
			                                                  }, false);
						break;
					default:
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
				                                     ret.Error,
				                                     (sel) => {
				if (sel == Dialog.Result.Yes)
				{
					RequestInfoMutualFollow(followCode, onComplete);
				}
				else
				{
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				}
			});
						break;
				}
			});
	}
	// 通信
	private void RequestMutualFollow(string followCode, Action onComplete)
	{
		MutualFollowModel.Request request = new MutualFollowModel.Request();
		request.targetCode = followCode;
		request.dryRun = 0;
		Singleton<NetworkManager>.I.Request<MutualFollowModel.Request, MutualFollowModel>(
			MutualFollowModel.Request.path, request, (MutualFollowModel ret) => {
				switch(ret.Error){
					// Only this error completes quietly here. ERR_FRIEND_FOLLOW_ALREADY shows an
					// OK dialog in this step, and ERR_FRIEND_MUTUAL_FOLLOW_LOCK has no case, so it
					// reaches the default retry dialog.
					case Error.ERR_FRIEND_FOLLOW_ME:
						if(onComplete != null){
							onComplete();
						}
						break;
					
					case Error.ERR_FRIEND_MUTUAL_FOLLOW_MAX:
					case Error.ERR_FRIEND_MUTUAL_FOLLOWER_MAX:
					case Error.ERR_FRIEND_MUTUAL_FOLLOW_MAX_FOR_TARGET:
					case Error.ERR_FRIEND_MUTUAL_FOLLOWER_MAX_FOR_TARGET:
					case Error.ERR_FRIEND_FOLLOW_ALREADY:
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
						                                        ret.Error,
						                                        (sel) => {
							if(onComplete != null){
								onComplete();
							}
						});
						break;
					
					case Error.None:
						// フォロー完了しました
						string format = Singleton<MessageManager>.I.GetMessage(Common_msg.MUTUALFOLLOW_COMPLETE);
						var msg = string.Format(format, ret.result.targetUserName);
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
			                                                  msg,
			                                                  (sel) => {
			                                                      if(onComplete != null){
			                                                          onComplete();
			                                                      }
			                                                  }, false);
						break;
					default:
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
				                                     ret.Error,
				                                     (sel) => {
				if (sel == Dialog.Result.Yes)
				{
					RequestMutualFollow(followCode, onComplete);
				}
				else
				{
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				}
			});
						break;
				}
			});
	}
	
	/// <summary>
	/// お知らせをみる
	/// </summary>
	private bool IsShowNotification()
	{
		if(Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial())
		{
			return false;
		}
		// Checks run in order, so with m_NewsId 0 and a stored lastNewsId of 0, the first
		// comparison already returns false. A new id such as 7 against a stored 5 passes both
		// checks.
		if(Singleton<GlobalDataManager>.I.m_CommonSaveData.read.lastNewsId == m_NewsId)
		{
			//操作ログに乗っている通知を既に見てます
			return false;
		}
		if(m_NewsId == 0)
		{
			//ハブログに乗っている新着がありません
			return false;
		}
		return true;
	}
	private void ShowNotification(Action onComplete)
	{
		var nextProc = new Action( ()=>{
			// 処理を引き継いで終了
			if(onComplete != null)
			{
				onComplete();
			}
		});
		
		if(!IsShowNotification())
		{
			nextProc();
			return;
		}
		// For m_NewsId 7, the query becomes "?id=7" added to the news URL.
		var url = GlobalDataManager.NotificationUrl_News + "?id=" + m_NewsId;
		Singleton<NotificationManager>.I.Open(url,
			(string msg) => {
			// The id is saved only when the page closes, so the same news is not shown again until
			// m_NewsId changes; the closing message is not used.
			Singleton<GlobalDataManager>.I.m_CommonSaveData.read.lastNewsId = m_NewsId;
			nextProc();
		}, false);
	}
	
	
	
	
	// デイリーボーナス何かしらが終わってのお知らせ
	private void ShowNotificationAfterDailyBonus(Action onComplete)
	{
		ShowNotification(() => {
			
			// The menus are shown again only if they are still off screen, so a menu that is
			// already in is not animated twice.
			if(Singleton<OutGameManager>.I.Menu.isInScreenTopMenu == false)
			{
				Singleton<OutGameManager>.I.Menu.ScreenInTopMenu();
				Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu();
			}
			if (null != m_MapInfo.m_EventBanner)
			{
				m_MapInfo.m_EventBanner.SetEnable(true);
			}
			if(m_MapInfo.m_rechargeBanner != null)
			{
				m_MapInfo.m_rechargeBanner.SetEnable(true);
			}
			// The difficulty button comes back only for a cleared area, as ShowDailyBobus hid it
			// in every case.
			if(Singleton<GlobalDataManager>.I.m_CurrentArea.AreaStatus == AreaModel.Param.Status.Cleared)
			{
				difficultButton.gameObject.SetActive(true);
			}
			
			// 処理を引き継いで終了
			if(onComplete != null)
			{
				onComplete();
			}
			
		});
	}
	
	
	
	
	
	/// <summary>
	/// グラフィック設定のお勧め
	/// </summary>
	private void ShowRecommendGraphicsSetting(Action onComplete)
	{
		if(Singleton<GlobalDataManager>.I.m_CommonSaveData.isGraphicsRecommended == true)
		{
			onComplete();
		}
		else
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
				                                    Singleton<MessageManager>.I.GetMessage(Common_msg.RECOMMEND_SETTING),
				                                    (sel) => {
				if (sel == Dialog.Result.Yes)
				{
					Singleton<GraphicsManager>.I.RecommendSetting();
				}

				// The flag is set for Yes and No alike, so the suggestion is asked at most once
				// while the saved data keeps it.
				Singleton<GlobalDataManager>.I.m_CommonSaveData.isGraphicsRecommended = true;
				onComplete();
					
			}, false);
		}
	}
	//OSバージョンアップお勧め
	private bool IsShowRecommendUpdateVersion()
	{	
		//チュートリアルスキップ
		if(Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial())
		{
			return false;
		}
		if(string.IsNullOrEmpty(m_RecommendUpdateVersionName))
		{
			return false;
		}
		if(m_RecommendUpdateVersionName == NetworkNative.getNativeVersionName())
		{
			return false;
		}
		//既に見ている
		if(m_RecommendUpdateVersionName == Singleton<GlobalDataManager>.I.m_CommonSaveData.read.lastRecommendUpdateVersionName)
		{
			return false;
		}
		
		return true;
		
	}
	private void ShowRecommendUpdateVersion(Action onComplete)
	{
		var nextProc = new Action( () => {
			
			// 処理を引き継いで終了
			if(onComplete != null)
			{
				onComplete();
			}
		});
		if(!IsShowRecommendUpdateVersion())
		{
			nextProc();
		}
		else
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
													   Singleton<MessageManager>.I.GetMessage(Common_msg.SYS_RECOMEND_VERSION_UP),
													   (sel) => {
				if (sel == Dialog.Result.Yes)
				{
					Native.launchMyselfMarket();
				}
				
				// Stored whatever the answer, so declining still hides this prompt until a
				// different version name is suggested.
				Singleton<GlobalDataManager>.I.m_CommonSaveData.read.lastRecommendUpdateVersionName = m_RecommendUpdateVersionName;
				nextProc();
				
			}, false);
		}
	}
	
	//　アカウント連携お勧め
	private void ShowRecommendAdvancedRegister(Action onComplete)
	{
		//SDK利用時はスキップ
		if( WcatSdkObject.IsSDK )
		{
			// This path calls onComplete without a null check, unlike the other two branches.
			onComplete();
			return;
		}
		else if(Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() == false &&
		        Singleton<GlobalDataManager>.I.m_Player.info.IsAdvanced == false &&
		        !string.IsNullOrEmpty (Singleton<GlobalDataManager>.I.m_Player.info.birthday) && m_IsCheckRecommendRegistOnetime == true)
		{
			var obj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_AdvancedRecommend")) as UnityEngine.GameObject;
			obj.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
			obj.transform.localScale = UnityEngine.Vector3.one;
			obj.transform.position = UnityEngine.Vector3.zero;
			
			m_AdcancedRecommend = obj.GetComponent<UI_AdvancedRecommend>();
			m_AdcancedRecommend.Open(()=>{
				Destroy(m_AdcancedRecommend.gameObject);
				m_AdcancedRecommend = null;
				// Clearing the flag keeps the window from opening again on later passes through
				// this method.
				m_IsCheckRecommendRegistOnetime = false;
				
				if(onComplete != null)
				{
					onComplete();
				}
				
			});
		}
		else
		{
			if(onComplete != null)
			{
				onComplete();
			}
		}
	}
	
	/// <summary>
	/// Shows the area talk event.
	/// </summary>
	
	private void ShowAreaTalkEvent(Action onComplete)
	{
		// Reset on every pass, so only a clear talk played in this pass can lead to the reward
		// screen.
		m_isClearActing = false;
		//エリアクリア後にロアネタ入っているので終了して戻る
		if(Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear != null
		   && Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear.areaTalkEventName == "talk_area_01_clear" 
		   && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLeaveKyle() 
		   && Singleton<GlobalDataManager>.I.m_Tutorial.IsTownAppear())
		{		
			// This case leaves for the Town scene and never calls onComplete.
			SceneManager.ChangeOutGame(OutGameManager.Scene.Town);
			return;
		}
		
		// With no quest marked as area end in the location's quest list, the talk list is left as
		// it is and the chain ends at once.
		var areaEndQuest = m_LocationInfo.m_Quests.Find(q => q.AreaEndFlag);
		
		if(areaEndQuest == null)
		{
			onComplete();
			return;
		}
		
		// The area-clear talk is added only when the end quest is complete and a talk name is set;
		// the playback then starts at index 0 of the whole list.
		if(Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear != null 
		   && areaEndQuest.IsComplete
		   && !string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear.areaTalkEventName))
		{
			m_AreaTalkEvents.Add(Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear.areaTalkEventName);
		}
		
		ShowAreaTalkEvent(0, onComplete);
	}
	
	private void ShowAreaTalkEvent(int no, Action onComplete)
	{
		// An empty list ends the chain at once, before the index is checked.
		if(0 >= m_AreaTalkEvents.Count)
		{
			if(onComplete != null)
			{
				onComplete();
			}
			return;
		}
		// Talks already seen are skipped by recursing with the next index. For the list {x, y}
		// with x seen, index 0 moves to 1 and y opens. Once the index reaches Count, the end
		// branch below runs.
		if(no < m_AreaTalkEvents.Count)
		{
			var talkEventName = m_AreaTalkEvents[no];
			if(Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk(talkEventName) == false)
			{
				// Only the clear talk sets m_isClearActing; string.Compare returning 0 means the
				// two names are equal.
				if(Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear != null 
				   && string.Compare(Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear.areaTalkEventName, talkEventName) == 0 )
					{
						m_isClearActing = true;
					}
				// Each talk chains to the next index on close, so talks play strictly in order; a
				// talk played is kept as seen.
				TalkEventStep step = new TalkEventStep();
				step.talkEventName = talkEventName;
				step.area = this;
				step.state = new TalkEventState();
				step.state.no = no;
				step.state.onComplete = onComplete;
				step.state.area = this;
				// The step carries the index, the callback and this area, so that step.ShowNext
				// can carry on from this index when the talk closes.
				Singleton<UIManager>.I.CommonUI.OpenTalk(talkEventName, gameObject, step.ShowNext);
			}
			else
			{
				ShowAreaTalkEvent(++no, onComplete);
			}
		}
		else
		{
			if(Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear != null)
			{	
				// The clear reward screen appears only if the clear talk played in this pass and a
				// card is set; then onComplete is never called and the scene switches to World instead.
				if(m_isClearActing == true)
				{
					if(Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear.card != null)
					{
						// The reward shows the clear card with no weapon set.
						var param = new UnitModel.Param();
						param.Card = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear.card;
						param.Weapon = null;
						var obj = Instantiate(Resources.Load("UI/Prefabs/UI_AreaClear")) as UnityEngine.GameObject;
						obj.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
						obj.transform.localPosition = Vector3.zero;
						obj.transform.localScale = Vector3.one;
						obj.transform.localRotation = Quaternion.identity;
						var ui = obj.GetComponent<UI_AreaClear>();
						ui.Open(param, () =>
							{
								Destroy(obj);

								Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.World, true);
								// After the scene change is requested, the entry for
								// TownModel.path is removed from urlLastLoadedDatetime.
								Singleton<GlobalDataManager>.I.urlLastLoadedDatetime.Remove(TownModel.path);
									
							});
					}
					else if(onComplete != null)
					{
						// The clear talk played but no card is set, so the chain simply goes on.
						onComplete();
					}
				}
				else
				{
					if(onComplete != null)
					{
						onComplete();
					}
				}
			}
			else
			{
				if(onComplete != null)
				{
					onComplete();
				}
			}
		}
	}
}
