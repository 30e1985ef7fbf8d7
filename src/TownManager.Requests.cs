/*
 * Runs the town screen's server requests and the UI flows that depend on them: collecting soul and
 * rune production, greeting and awakening walking characters, fetching the shop list, adding
 * carpenters and composing buildings, plus tutorial talk, cut scenes, suspend/resume and
 * construction notifications. Most request coroutines follow one shape: wait through
 * WaitForRequest, set SetWaitRequest(true), send, then on success copy server data into
 * GlobalDataManager's player and refresh the town. On error they open a Yes/No dialog where Yes
 * retries and No changes to the Fatal scene. Pending building-id queues and their busy flags are
 * shared with the rest of the class, and Suspend flushes them before tearing the town down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class TownManager : Singleton<TownManager> {
	/// <summary>
	/// Sends every id in queueRequestGetSoulValue as one request. The queue is cleared only on
	/// success, so a Yes retry through RequestQueueGetSoulValue resends the same ids.
	/// </summary>
	public IEnumerator CoroutineRequestQueueGetSoulValue() {
		bQueueGetSoulRequest = true;
		yield return StartCoroutine(WaitForRequest());
		SetWaitRequest(true);
		
		var requestData = new TownGetSoulsModel.RequestGetSouls();
		foreach(int ubId in queueRequestGetSoulValue) {
			requestData.ubIds.Add(ubId);
		}
		
		TownGetSoulsModel resultDate = null;
		// The callback only stores the response; because this coroutine yields until
		// RequestCoroutine ends, resultDate is read only after it has been assigned.
		yield return StartCoroutine(NetworkManager.I.RequestCoroutine<TownGetSoulsModel.RequestGetSouls, TownGetSoulsModel>(
			TownGetSoulsModel.RequestGetSouls.path, requestData, (TownGetSoulsModel result) => {
				resultDate = result;
			}));
		switch(resultDate.Error) {
		case App.Network.Error.None :
			GlobalDataManager.I.m_Player.status = resultDate.result.userStatus;
			// Ids whose building is no longer in buildings are skipped, without an error.
			foreach(int ubId in queueRequestGetSoulValue) {
				Building target = buildings.Find(o => o.Info.ubId == ubId);
				if(null != target) {
					// Collection restarts production from now: the value is reset to 0 and
					// spendTime becomes TimeSpan.Zero's text, "00:00:00".
					target.ProductionStartTime = GetNowDateTime();
					target.ProductionValue = 0;
					target.Info.spendTime = System.TimeSpan.Zero.ToString();
				}
			}
			Singleton<TownManager>.I.RefreshTownInfo();
			queueRequestGetSoulValue.Clear();
			queueRequestGetSoulRemainingTime = 0.0f;
			bQueueGetSoulRequest = false;
			SetWaitRequest(false);
			// Leaving here skips the error dialog below, which is reached only for non-None
			// errors.
			yield break;
		default :
			break;
		}
		// The wait lock is released only once the player answers. On Yes the busy flag stays set
		// because the retry sets it again; on No it is cleared before the Fatal scene change.
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, resultDate.Error, (Dialog.Result sel) => {
			SetWaitRequest(false);
			if(sel == Dialog.Result.Yes) {
				RequestQueueGetSoulValue();
			}else {
				bQueueGetSoulRequest = false;
				SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			}
		});			
	}
	
	/// <summary>
	/// The building's spendTime and ProductionValue are reset locally before the server confirms,
	/// so the display updates at once.
	/// </summary>
	public void RequestGetRuneValue(Building target) {
		target.Info.spendTime = string.Empty;
		target.ProductionValue = 0;
		StartCoroutine(CoroutineAddRequestGetRuneValue(target.Info.ubId));
	}
	/// <summary>
	/// Waits for any rune batch in flight to finish, then replaces the queue with this single id,
	/// so each tap sends exactly one building.
	/// </summary>
	private IEnumerator CoroutineAddRequestGetRuneValue(int ubId) {
		while(bQueueGetRuneRequest) {
			yield return (new WaitForEndOfFrame());		
		}
		queueRequestGetRuneValue.Clear();
		queueRequestGetRuneValue.Add(ubId);
		yield return StartCoroutine(CoroutineRequestQueueGetRuneValue());
	}
	public void RequestQueueGetRuneValue() {
		StartCoroutine(CoroutineRequestQueueGetRuneValue());
	}

	/// <summary>
	/// Like the soul batch, but the response also replaces the stock item list and is handed to
	/// each building's OnRuneRequestHook. InRegulateUI/OutRegulateUI bracket only the wait and the
	/// network call.
	/// </summary>
	public IEnumerator CoroutineRequestQueueGetRuneValue() {
		bQueueGetRuneRequest = true;
		InRegulateUI();
		yield return StartCoroutine(WaitForRequest());
		SetWaitRequest(true);
		var requestData = new TownGetRunesModel.RequestGetRunes();
		foreach(int ubId in queueRequestGetRuneValue) {
			requestData.ubIds.Add(ubId);
		}
		TownGetRunesModel resultData = null;
		yield return StartCoroutine(NetworkManager.I.RequestCoroutine<TownGetRunesModel.RequestGetRunes, TownGetRunesModel>(
			TownGetRunesModel.RequestGetRunes.path, requestData, (TownGetRunesModel result) => {
				resultData = result;
			}
		));
		OutRegulateUI();
		switch(resultData.Error) {
		case App.Network.Error.None :
			GlobalDataManager.I.m_Player.status = resultData.result.userStatus;
			// itemList replaces the whole stock list rather than being merged into it.
			GlobalDataManager.I.m_Player.stockItems = resultData.result.itemList;
			foreach(int ubId in queueRequestGetRuneValue) {
				Building target = buildings.Find(o => o.Info.ubId == ubId);
				if(null != target) {
					target.ProductionStartTime = GetNowDateTime();
					target.ProductionValue = 0;
					target.Info.spendTime = System.TimeSpan.Zero.ToString();
					
					target.OnRuneRequestHook(resultData);
				}
			}
			Singleton<TownManager>.I.RefreshTownInfo();
			// queueRequestGetRuneValue[0] requires a non-empty queue. Only the first id decides
			// whether the reward box opens. Example: queue [5] and an addstones entry for ubId 5
			// with 2 addItems opens the box; no entry, or 0 items, cleans up immediately.
			int fUbid = queueRequestGetRuneValue[0];
			var reward = resultData.result.addstones.Find(i => i.ubId == fUbid);
			if(reward != null && reward.addItem.Count>0){
				// Cleanup is deferred to the box's close callback, so bQueueGetRuneRequest and the
				// wait lock stay set while the box is shown. This also holds back
				// CoroutineAddRequestGetRuneValue.
				m_RuneOpenBox.Open(queueRequestGetRuneValue, resultData.result, ret =>{
					m_RuneOpenBox.Init();
					m_RuneOpenBox.CleanAssets();
					queueRequestGetRuneValue.Clear();
					queueRequestGetRuneRemainingTime = 0;
					bQueueGetRuneRequest = false;
					SetWaitRequest(false);
				});
			}else{
				queueRequestGetRuneValue.Clear();
				queueRequestGetRuneRemainingTime = 0;
				bQueueGetRuneRequest = false;
				SetWaitRequest(false);
			}
			yield break;
		default :
			break;
		}
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, resultData.Error, (Dialog.Result sel) => {
			SetWaitRequest(false);
			if(sel == Dialog.Result.Yes) {
				RequestQueueGetRuneValue();
			}else {
				bQueueGetRuneRequest = false;
				SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			}
		});
	}
	public void RequestGreet(TownCharacter chara) {
		StartCoroutine(CoroutineRequestGreet(chara));
	}
	/// <summary>
	/// bGreetRequest makes a second call do nothing while a greet is still running. The coroutine
	/// waits until both the request callback has fired and the love-up animation has ended before
	/// any talk event starts.
	/// </summary>
	public IEnumerator CoroutineRequestGreet(TownCharacter chara) {
		if(false == bGreetRequest) {
			bGreetRequest = true;
			InRegulateUI();
			bool bRequest = true;
			StartCoroutine(RequestCharaGreet(chara, delegate {
				bRequest = false;
			}));
			TownModel.WalkCardInfo walkCard = Data.walkCardArr.Find(o => o.UcId == chara.Card.UcId);
			if(null != walkCard) {
				// The walk card's greetFlag is set locally as soon as the request starts, not
				// after the server answers.
				walkCard.greetFlag = 1;
			}
			while(bRequest || chara.IsPlayLoveup) {
				yield return(new WaitForEndOfFrame());
			}
			// A talk event starts if any of the listed talk event statuses equals 1.
			if(chara.Card.talkEventName0Status == 1 ||
				chara.Card.talkEventName1Status == 1 ||
				chara.Card.talkEventName2Status == 1 ||
				chara.Card.talkEventName3Status == 1 ||
				chara.Card.talkEventName4Status == 1 ||
				chara.Card.talkEventName6Status == 1) {
				chara.TalkEvent();
			}
			OutRegulateUI();
			bGreetRequest = false;
		}
	}
	/// <summary>
	/// Stops the citizen's AI and idles it while the gift menu is open. Each exit path of the menu
	/// callback restores the AI. If no walk card matches the character, the game goes to the Fatal
	/// scene.
	/// </summary>
	public void AwakeEvent(TownCharacter chara) {
		TownCitizenController controller = chara.GetComponent<TownCitizenController>();
		controller.SetStopThinking(true);
		chara.Idle();
		TownModel.WalkCardInfo walkInfo = TownManager.I.Data.walkCardArr.Find(o=>o.UcId == chara.Card.UcId);
		if(walkInfo == null) {
			SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			return;			
		}
		// evolveFlag2 picks both the cost list and the menu type. For example, false gives costs
		// with GiftType.Evolu, and true gives costs2 with GiftType.SecondEvolu.
		List<TownModel.EvoluCosts> awakeCost = !walkInfo.evolveFlag2 ? walkInfo.costs : walkInfo.costs2;
		UI_GiftMenu.GiftType type = ((!walkInfo.evolveFlag2) ? 
					UI_GiftMenu.GiftType.Evolu : UI_GiftMenu.GiftType.SecondEvolu);
		TownManager.I.GiftMenu.Open(
			chara.Card.name,
			awakeCost,
			ret =>{
				// Cancelling clears awakeFlag so the character can be offered awakening again.
				if(!ret){
					controller.SetStopThinking(false);
					chara.Card.awakeFlag = 0;
					return;
				}
				bool bOk = true;
				foreach(var cost in awakeCost) {
					// Every cost needs a stock item with the same iId and at least cost.num. For
					// example, a cost of 3 against a stock of 2 fails, and so does a missing item;
					// the first failure stops the check.
					ItemModel.Param it0 = GlobalDataManager.I.m_Player.stockItems.Find(o=>o.iId == cost.iId);
					if(it0 == null || it0.num < cost.num) {
						bOk = false;
						break;
					}
				}
				if(!bOk){
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
										Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_ITEM_SHORTAGE),null,false);
					controller.SetStopThinking(false);
					chara.Card.awakeFlag = 0;
					return;
				}
				// rarity is read before the request starts, so StartCharaEvolu receives the value
				// held before RequestAwake ran, while cId is read from chara.Card inside the
				// callback.
				int rarity = chara.Card.rarity;
				if(walkInfo.evolveFlag2) {
					// Keeps the Card reference held before the request for the second-evolution
					// presentation.
					var cardBefore = chara.Card;
					StartCoroutine(RequestAwake(chara, delegate {
						StartCharaSecondEvolu(cardBefore);
						controller.SetStopThinking(false);
					}));
				}else {
					StartCoroutine(RequestAwake(chara, delegate {
						StartCharaEvolu(chara.Card.cId, rarity);
						controller.SetStopThinking(false);
					}));
				}
			},
			type
		);
	}
	
	public void RequestShopList(Action<TownShopModel.Param> onComplete) {
		StartCoroutine(CoroutineRequestShopList(onComplete));
	}
	/// <summary>
	/// Uses the callback form of Request, so the coroutine ends right after sending. A Yes retry
	/// reruns the whole method, including a fresh InRegulateUI.
	/// </summary>
	private IEnumerator CoroutineRequestShopList(Action<TownShopModel.Param> onComplete) {
		InRegulateUI();
		yield return StartCoroutine(WaitForRequest());
		SetWaitRequest(true);
		
		NetworkManager.I.Request<TownShopModel>(TownShopModel.path, (TownShopModel ret) => {
			OutRegulateUI();
			switch(ret.Error) {
			case App.Network.Error.None :
				if(onComplete != null) {
					onComplete(ret.result);
				}
				SetWaitRequest(false);
				break;
			default :
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) => {
					SetWaitRequest(false);
					if(sel == Dialog.Result.Yes) {
						RequestShopList(onComplete);
					}else {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				break;
			}
		});
	}
	
	public void RequestAddCarpenter(Action onComplete) {
		StartCoroutine(CoroutineRequestAddCarpenter(onComplete));
	}
	/// <summary>
	/// Sends the client's current carpenter count and crystal count with the request.
	/// </summary>
	private IEnumerator CoroutineRequestAddCarpenter(Action onComplete) {
		InRegulateUI();
		yield return StartCoroutine(WaitForRequest());
		var requestData = new TownCarpenterModel.RequestAddCarpenter();
		requestData.nowCarpenterNum = GlobalDataManager.I.m_Player.town.carpenterNum;
		requestData.nowCrystal = GlobalDataManager.I.m_Player.status.crystal;
		SetWaitRequest(true);
		Singleton<NetworkManager>.I.Request<TownCarpenterModel.RequestAddCarpenter, TownCarpenterModel>(
			TownCarpenterModel.RequestAddCarpenter.path, requestData, delegate(TownCarpenterModel ret) {
			OutRegulateUI();
			switch (ret.Error) {
			case App.Network.Error.None:
			// ERR_CRYSTAL_USED_ERR is handled like success: the server's crystal and carpenter
			// values are applied and the confirmation is shown.
			case App.Network.Error.ERR_CRYSTAL_USED_ERR:
				GlobalDataManager.I.m_Player.status.crystal = ret.result.crystal;
				GlobalDataManager.I.m_Player.town.carpenterNum = ret.result.carpenterNum;
				GlobalDataManager.I.m_Player.town.crystalForCarpenter = ret.result.crystalForCarpenter;
				GlobalDataManager.I.m_Player.town.carpenterFull = ret.result.carpenterFull;
				GlobalDataManager.I.m_Player.town.extraCarpenterInfo = ret.result.extraCarpenterInfo;
				Singleton<TownManager>.I.RefreshTownInfo();
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
									Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_ADD_CARPENTER_CONFIRM),
									(Dialog.Result r) => {
										if(onComplete != null) {
											onComplete();
										}
									}, false);
				// The wait lock is released right after the OK dialog opens, not when it closes;
				// onComplete runs only when the dialog is dismissed.
				SetWaitRequest(false);
				break;
			case App.Network.Error.ERR_CRYSTAL_NOT_ENOUGH:
			case App.Network.Error.ERR_USER_CRYSTAL_EMPTY:
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
									Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY),
									(Dialog.Result result) => {
										SetWaitRequest(false);
										if(result == Dialog.Result.Yes) {
											// Builds the purchase UI under the system GUI camera.
											// onComplete runs when the purchase UI closes, whether
											// or not anything was bought.
											GameObject ui_purchase = Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
                                            ui_purchase.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
											ui_purchase.transform.localScale = Vector3.one;
											ui_purchase.transform.localPosition = Vector3.zero;
											var purchase = ui_purchase.GetComponent<UI_Purchase>();
											purchase.m_OnClose = (bool bPurchased) => {
												Destroy(purchase.gameObject);
												if(onComplete != null) {
													onComplete();
												}
											};
										}
										else if(onComplete != null) {
											onComplete();
										}
									}, false);
				break;
			default:
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) => {
					SetWaitRequest(false);
					if(sel == Dialog.Result.Yes) {
						RequestAddCarpenter(onComplete);
					}else {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				break;
			}
		}, "", 0);
	}

	public void ComposeBuilding(Building target, Action oncomplete) {
		StartCoroutine(ComposeBuildingRequest(target, oncomplete));
	}
	/// <summary>
	/// Base id, building id and both material lists are read before WaitForRequest, so they reflect
	/// the compose menu's selection at call time. A successful response is passed to
	/// StartBuildingComposeActing.
	/// </summary>
	protected IEnumerator ComposeBuildingRequest(Building target, Action oncomplete) {
		var requestData = new BuildingComposeModel.RequestBuildingCompose();
		requestData.baseId = target.Info.ubId;
		requestData.buildingId = target.UnionInfo.bId;
		requestData.useKeepBuildingIds = BuildingComposeMenu.GetMaterialKeepBuildingList();
		requestData.materialIds = BuildingComposeMenu.GetMaterialBuildingUidList();
		yield return StartCoroutine(WaitForRequest());
		SetWaitRequest(true);
		NetworkManager.I.Request<BuildingComposeModel.RequestBuildingCompose, BuildingComposeModel>(
			BuildingComposeModel.path, requestData, delegate(BuildingComposeModel ret) {
			switch(ret.Error) {
			case App.Network.Error.None :
				SetWaitRequest(false);
				StartBuildingComposeActing(ret);
				break;
			default :
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) => {
					SetWaitRequest(false);
					if(sel == Dialog.Result.Yes) {
						ComposeBuilding(target, oncomplete);
					}else {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				break;
			}
		}, "", 0);
	}
	
	/// <summary>
	/// Destroys any previous instance first, so m_SimpleTalk holds at most one talk UI.
	/// </summary>
	private UI_SimpleTalk CreateSimpleTalk(GameObject parent) {
		DestroySimpleTalk();
		GameObject ui_simpletalk = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
		ui_simpletalk.transform.parent = parent.transform;
		ui_simpletalk.transform.localScale = Vector3.one;
		m_SimpleTalk = ui_simpletalk.GetComponent<UI_SimpleTalk>();
		return m_SimpleTalk;
	}
	private void DestroySimpleTalk() {
		if(m_SimpleTalk != null) {
			Destroy(m_SimpleTalk.gameObject);
			m_SimpleTalk = null;
		}
	}
	/// <summary>
	/// Same single-instance rule as CreateSimpleTalk, for the finger pointer held in m_Finger.
	/// </summary>
	private UI_Finger CreateFinger(GameObject parent) {
		DestroyFinger();
		GameObject ui_finger = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
		ui_finger.transform.parent = parent.transform;
		ui_finger.transform.localScale = Vector3.one;
		ui_finger.transform.localPosition = Vector3.zero;
		m_Finger = ui_finger.GetComponent<UI_Finger>();
		return m_Finger;
	}
	private void DestroyFinger() {
		if(m_Finger != null) {
			Destroy(m_Finger.gameObject);
			m_Finger = null;
		}
	}
	/// <summary>
	/// Runs only while the go-to-world tutorial is active and "town_build_complete" has not been
	/// saved. It shows three Helena pages, then saves the flag. After that it plays the rune driver
	/// talk, which records its location talk, and finally opens the bottom menu.
	/// </summary>
	private void TutorialProc() {
		Action<Action> TalkRuneDriver = (Action oncomplete) => {
			var talkEventName = "talk_runedriver";
			Singleton<UIManager>.I.CommonUI.OpenTalk(talkEventName, gameObject, () => {
				GlobalDataManager.I.m_CommonSaveData.read.SetLocationTalk(talkEventName);
				oncomplete();
			});
		};
		if(GlobalDataManager.I.m_Tutorial.IsGoToWorldTutorial() && !GlobalDataManager.I.m_CommonSaveData.read.IsTutorial("town_build_complete")) {
			m_SimpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
			UI_SimpleTalk.OpenInfo info = new UI_SimpleTalk.OpenInfo();
			UI_SimpleTalk.PageInfo pageinfo;
			pageinfo = new UI_SimpleTalk.PageInfo();
			pageinfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_TOWN_END_0);
			pageinfo.SetCharacter(CardModel.Param.NPCIndex.Helena);
			info.m_PageInfos.Add(pageinfo);
			pageinfo = new UI_SimpleTalk.PageInfo();
			pageinfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_TOWN_END_1);
			pageinfo.SetCharacter(CardModel.Param.NPCIndex.Helena);
			info.m_PageInfos.Add(pageinfo);
			pageinfo = new UI_SimpleTalk.PageInfo();
			pageinfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_TOWN_END_2);
			pageinfo.SetCharacter(CardModel.Param.NPCIndex.Helena);
			info.m_PageInfos.Add(pageinfo);
			m_SimpleTalk.Open(info, () => {
				GlobalDataManager.I.m_CommonSaveData.read.SetTutorial("town_build_complete");
				Destroy(m_SimpleTalk.gameObject);
				m_SimpleTalk = null;
				TalkRuneDriver(() => {
					Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
				});
			});
		}
	}
	/// <summary>
	/// Hides the talk UI and plays the cut scene placed 1500 units below its parent origin, with
	/// the sleep timeout disabled meanwhile. On completion the talk is shown again and advanced one
	/// step, the timeout is re-enabled with 30 seconds, and the asset is unloaded.
	/// </summary>
	private void OpenCutScene(UI_Talk talk) {
		Singleton<SoundManager>.I.Play(SoundManager.BGM.Title, true);
		m_Talk = talk;
		m_Talk.gameObject.SetActive(false);
        UnityEngine.Object asset = Singleton<ResourceManager>.I.Load(pathCutScene);
        GameObject obj = Instantiate(asset) as GameObject;
        Singleton<CutSceneManager>.I.Play(obj, null, true);
        obj.transform.localPosition = Vector3.down * 1500.0f;
		GlobalDataManager.I.SetSleepTimeOutEnable(false);
		Singleton<CutSceneManager>.I.onComplete = () => {
			m_Talk.gameObject.SetActive(true);
			m_Talk.Next();
			GlobalDataManager.I.SetSleepTimeOutEnable(true, 30.0f);
            Singleton<ResourceManager>.I.Unload(pathCutScene, this);
        };
    }
	
	
	private IEnumerator CheckAnimator(Animator anim, Action onComplete) {
		// Polls once per frame. If the Animator's object has no Animation component, onComplete
		// runs on the coroutine's first step without waiting.
		while(anim.animation != null && anim.animation.isPlaying) {
            yield return new WaitForEndOfFrame();
        }
        onComplete();
	}
	
	private IEnumerator PlayAnimation(Animation anim, Action onComplete) {
        while(anim.isPlaying) {
            yield return new WaitForEndOfFrame();
        }
        onComplete();
	}

    /// <summary>
    /// IsSuspend is set at once and this is returned for chaining; the teardown itself finishes
    /// later in SuspendImp.
    /// </summary>
    public TownManager Suspend(Action onComplete) {
        IsSuspend = true;
        StartCoroutine(SuspendImp(onComplete));
        return this;
    }

    /// <summary>
    /// Order matters. Pending gold, soul and rune queues and changed building directions are sent
    /// while the GameObject is still active, because deactivating it stops its coroutines. Only
    /// then is the town torn down.
    /// </summary>
    private IEnumerator SuspendImp(Action onComplete) {
        Singleton<TransitionManager>.I.FadeOut(0.0f, Singleton<OutGameManager>.I.FadeTimeSec);
        yield return new WaitForSeconds(Singleton<OutGameManager>.I.FadeTimeSec);
        if (0 < queueRequestGetGoldValue.Count) {
            yield return StartCoroutine(CoroutineRequestQueueGetGoldValue());
        }
        if (0 < queueRequestGetSoulValue.Count) {
            yield return StartCoroutine(CoroutineRequestQueueGetSoulValue());
        }
		if(0 < queueRequestGetRuneValue.Count) {
			yield return StartCoroutine(CoroutineRequestQueueGetRuneValue());
		}
		foreach(Building building in buildings) {
			if(building.IsUpdateDirectionType == false) continue;
			// Sends a rotation request only for buildings whose direction was changed, one after
			// another.
			yield return StartCoroutine(CoroutineRequestServerRotateBuilding(building, (int)building.DirectionType));
		}
		
		RegisterTownLocalNotification();
        Cleanup();
        TownPanel.SetActive(false);
        if (GAME_GLOBAL.IsHD() == false) {
            CleanUpTownPanel();
        }
		
		MainMenu.Destroy();
		BuildingMenu.Close();
		BuildingInfoMenu.gameObject.SetActive(false);
		this.odekakeMenu.gameObject.SetActive(false);
		BuildingConfirmMenu.gameObject.SetActive(false);
		MoveMenu.gameObject.SetActive(false);
		this.carpenterMenu.Close();
		GiftMenu.gameObject.SetActive(false);
		Singleton<OutGameManager>.I.Menu.CloseTownMission();
		CloseUIAll();
		ScreenInUI(0.0f);
		ClearRegulateUI();
		
		if(null != completeLogo) {
			Destroy(completeLogo);
			completeLogo = null;
		}
		if(null != rankUpLogo) {
			Destroy(rankUpLogo);
			rankUpLogo = null;
		}
		
        Singleton<GraphicsManager>.I.SetupLightMapTexture(null, null);
        // onComplete runs before resources are unloaded and the object is deactivated.
        if (onComplete != null) {
            onComplete();
        }
        Singleton<ResourceManager>.I.Unload(this);
        // Deactivation comes last, since it stops every coroutine on this object, including this
        // one.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Reverses Suspend: clears the construction notification, reactivates the town and reruns
    /// Setup in MyHome mode.
    /// </summary>
    public void Resume() {
        IsSuspend = false;
        if (GAME_GLOBAL.IsHD() == false) {
            ResumeTownPanel();
        }
        ClearTownLocalNotification();
        gameObject.SetActive(true);
        TownPanel.SetActive(true);
        ClearRegulateUI();
        StartCoroutine(Setup(PlayingMode.MyHome));
    }

    /// <summary>
    /// Schedules one notification for the construction finishing last. Example: a building with
    /// buildRestTime "01:00:00" started 20 minutes ago has 2400 s left; with another at 600 s, the
    /// notification fires at now + 2400 s. If no remaining time is positive, nothing is scheduled.
    /// </summary>
    public void RegisterTownLocalNotification() {
        if (NowPlayingMode != PlayingMode.MyHome) {
            return;
        }
        int value = 0;
        foreach (Building building in Buildings) {
            if (building.Info == null) { continue; }
            if (building.Info.status == 0) {
                TimeSpan ts0 = TimeSpan.Parse(building.Info.buildRestTime);
                TimeSpan ts1 = ts0 - new TimeSpan(DateTime.Now.Ticks - building.ConstructStartTime.Ticks);
                if ( value < ts1.TotalSeconds ) {
                    value = (int)ts1.TotalSeconds;
                }
            }
        }
        if ( 0 < value ) {
            DateTime d = DateTime.Now;
            d = d.AddSeconds(value);
            GlobalDataManager.I.SetTownConstructLocalNotification( d );
        }
    }

    public void ClearTownLocalNotification() {
        // Passes DateTime's default value to the notification setter.
        GlobalDataManager.I.SetTownConstructLocalNotification( new DateTime() );
    }

	public void RequestServerCoinFountain(Building target) {
		StartCoroutine(CoroutineRequestServerCoinFountain(target));
	}
	/// <summary>
	/// Loads the building's first model asynchronously. Only after it arrives is the coin fountain
	/// UI opened with it, the selection cancelled and the wait lock released.
	/// </summary>
	private IEnumerator CoroutineRequestServerCoinFountain(Building target) {
		InRegulateUI();
		yield return StartCoroutine(WaitForRequest());
		SetWaitRequest(true);
		Singleton<ResourceManager>.I.LoadAsyncRequest(target.GetBuildingInfo().GetModelPath(0), this, (AssetModel asset) => {
			OutRegulateUI();
			if(asset == null) {
				throw new Exception();
			}
			GameObject model = asset.asset as GameObject;
			UI_CoinFountain coinFountain = CNFeatureManager.I.AppendUI<UI_CoinFountain>("Town/UI_CoinFountain", Singleton<UIManager>.I.SystemGUIParent.transform);
			coinFountain.Open(model, target);
			CancelSelectBuilding();
			SetWaitRequest(false);
		});
	}
	
	public void RequestServerCoffeeBar(Building target) {
		// The target building's ubId is stored globally before the scene change.
		GAME_GLOBAL.I.m_TargetUBid = target.Info.ubId;
		SceneManager.ChangeOutGame(OutGameManager.Scene.CoffeeBar);
	}
	
	public void UpdateTownInfoAndBuildings() {
		StartCoroutine(UpdateTownInfoAndBuildingsImp());
	}
	
	/// <summary>
	/// Town info is reloaded first, so the refresh, main menu and buildings all update from the new
	/// data.
	/// </summary>
	public IEnumerator UpdateTownInfoAndBuildingsImp() {
		yield return StartCoroutine(LoadTownInfo());
		RefreshTownInfo();
		MainMenu.UpdateDisplay();
		UpdateBuildings();
	}
}
