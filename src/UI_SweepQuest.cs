/*
 * Shows a per-quest panel that runs an automatic quest clear and keeps its remaining-count labels
 * current. AppendFeature takes the quest list item, area UI and sweep UI from the param table and
 * decides whether the panel is visible. StartSweep checks the deck restriction, makes sure the
 * shop list is cached, and opens a dialog priced in tickets or crystals. On confirmation the
 * request passes through RequestSweepResult to RequestSweepQuestGenerate, which validates startup
 * data, posts to the server and, on success, replaces the player's status, items, cards, weapons
 * and decks. The callback then swaps the area view for a result screen with UI_SweepResult
 * attached; closing that screen fades back, counts one more use and may start again through
 * RetrySweep.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UI_SweepQuest : FeatureBase
{
	public const string UI_PATH = "UI_SweepQuest";

	UI_Sweep m_SweepUI;
	UI_Area m_AreaUI;
	UI_QuestListItem m_QuestItem;


	[SerializeField]
	GameObject m_SweepBtn;
	[SerializeField]
	GameObject m_ExhaustHint;
	[SerializeField]
	GameObject m_QuestSweepTimesObj;
	[SerializeField]
	UILabel m_QuestSweepLeftTimes;
	[SerializeField]
	UILabel m_QuestSweepTotalTimes;

	/// <summary>
	/// The getter reads the quest's used count. The setter writes it back and redraws the panel, so
	/// every change to the count should go through this property.
	/// </summary>
	int UserSweepTimes
	{
		get
		{
			return m_QuestItem.m_Quest.userUsedAutoBattleTimes;
		}
		set
		{
			QuestModel.Param quest = m_QuestItem.m_Quest;
			quest.userUsedAutoBattleTimes = value;

			//次数上限制限がついているクエスト
			if (!quest.NoTimesLimit && quest.userUsedAutoBattleTimes >= quest.autoBattleTimes)
			{
				// A limited quest whose used count has reached its cap hides the button, turns off
				// this object's collider and shows the exhausted hint. The below-cap branch
				// further down only touches the count labels.
				m_SweepBtn.SetActive(false);

				if (collider != null)
					collider.enabled = false;

				m_ExhaustHint.SetActive(true);
			}
			// Example: with a cap of 5 and 3 used, the labels show 2 left of 5. With 5 used, or on
			// a quest with no limit, the count labels are hidden.
			if (!quest.NoTimesLimit && quest.userUsedAutoBattleTimes < quest.autoBattleTimes)
			{
				m_QuestSweepTimesObj.SetActive(true);
				m_QuestSweepLeftTimes.text = (quest.autoBattleTimes - quest.userUsedAutoBattleTimes).ToString();
				m_QuestSweepTotalTimes.text = quest.autoBattleTimes.ToString();
			}
			else
			{
				m_QuestSweepTimesObj.SetActive(false);
			}
		}
	}


	void Start()
	{
		if (m_AreaUI != null && m_AreaUI.m_Sweep != null)
		{
			// Removing the handler before adding it keeps a single subscription even if the
			// handler was already attached.
			m_AreaUI.m_Sweep.m_OnRefreshNotifier -= RefreshSweepTimes;
			m_AreaUI.m_Sweep.m_OnRefreshNotifier += RefreshSweepTimes;
		}
	}

	void OnDestroy()
	{
		if (m_AreaUI != null && m_AreaUI.m_Sweep != null)
		{
			// Unsubscribes so the sweep UI's notifier keeps no handler pointing at a destroyed
			// panel.
			m_AreaUI.m_Sweep.m_OnRefreshNotifier -= RefreshSweepTimes;
		}
	}

	void RefreshSweepTimes()
	{
		// The panel hides while the player has no auto battle times left, whatever the quest's own
		// count is.
		if (GlobalDataManager.I.m_Player.status.autoBattleTimes <= 0)
		{
			gameObject.SetActive(false);
		}
		else
		{
			gameObject.SetActive(true);
		}
		// The self-assignment reruns the setter, so the labels and button match the current count.
		UserSweepTimes = UserSweepTimes;
	}


	/// <summary>
	/// Set by RetrySweep. When a retry is declined, or the crystal shortage dialog opens during it,
	/// the flag is cleared and the game changes to the Area scene.
	/// </summary>
	bool m_IsRetry;
	public void RetrySweep()
	{
		m_IsRetry = true;
		StartSweep();
	}

	public void StartSweep()
	{
		if (!CheckQuestRestrict())
			return;

		// The ticket count is the num of the first stock item of the SweepTicket type, or 0 when
		// the player has none.
		ItemModel.Param ticketItemParam = GlobalDataManager.I.m_Player.stockItems.Find((ItemModel.Param item) =>
			{ return item.ItemType_ == ItemModel.Param.ItemType.SweepTicket; });

		int sweepTicketNum = ticketItemParam == null ? 0 : ticketItemParam.num;
		// The flag says whether crystals pay instead of a ticket. One TransitionInfo is shared by
		// every fade in this flow, and its fields are rewritten before each use.
		System.Action<bool> PlaceRequest = (bool useCryStal) =>
		{
			TransitionManager.TransitionInfo transitionInfo = new TransitionManager.TransitionInfo();

			//クエストに進行情報を仕込む
			GlobalDataManager.I.m_CurrentQuest = m_QuestItem.m_Quest;

			// This callback is reached only after the server reports success and the player data
			// has been replaced.
			RequestSweepResult((QuestCompleteModel ret) =>
			{
				if (ret == null)
				{
					return;
				}

				// The area view and the menu are hidden while the result screen is up, and the
				// close callback below restores them.
				UI_Area ui_area = UIManager.I.GetComponentInChildren<UI_Area>();

				if (ui_area != null)
				{
					ui_area.gameObject.SetActive(false);
				}

				OutGameManager.I.Menu.gameObject.SetActive(false);

				GameObject resultUIObj = Instantiate(Resources.Load("UI/Prefabs/UI_Result")) as GameObject;
				resultUIObj.transform.parent = UIManager.I.UIParent.transform;
				resultUIObj.transform.localScale = Vector3.one;
				UI_Result resultUI = resultUIObj.GetComponent<UI_Result>();

				// These keys are the ones UI_SweepResult.AppendFeature looks up. UI_PATH supplies
				// the "UI_SweepQuest" key for this panel.
				UI_SweepResult sweepResultUI = CNFeatureManager.I.AppendUI<UI_SweepResult>("UI_Sweep_Result", resultUIObj.transform,
				                                                                           CNFeatureManager.I.Hash(new object[] {
					"ResultUI", resultUI,
					"UI_Area", ui_area,
					UI_PATH, this,
					"UI_QuestListItem", m_QuestItem
                }));

				// Called when the result screen closes. It runs a half-second fade out whose
				// completion restores the area, fades in, adds one use and refreshes the sweep UI
				// before any retry. The result object is destroyed right after the fade starts,
				// not after it ends.
				sweepResultUI.Open(ret, (retry) => {
					transitionInfo.isShowHint = false;

					transitionInfo.time = 0.5f;
					transitionInfo.onComplete = () => {
						if (ui_area != null)
						{
							ui_area.gameObject.SetActive(true);
							ui_area.m_MapInfo.m_Character.PlayMotionIdle();
						}
						OutGameManager.I.Menu.gameObject.SetActive(true);
						TransitionManager.I.FadeIn(0.0f, 1.0f);
						// The increment goes through the setter, so the remaining-count labels
						// update here as well.
						++UserSweepTimes;
						m_SweepUI.RefreshSweepTimes();
						// The result's retry sweeps the same quest again.
						if (retry)
						{
							RetrySweep();
						}
					};

					TransitionManager.I.ColorOut(transitionInfo);

					resultUIObj.SetActive(false);
					DestroyImmediate(resultUIObj);
				});

				// Reveals the result screen over one second, with no hint shown.
				transitionInfo.time = 1;
				transitionInfo.isShowHint = false;
				TransitionManager.I.ColorIn(transitionInfo);
			}, useCryStal);

			// The fade out with the hint starts as soon as the request chain begins. The server
			// reply arrives later, in the callback above.
			transitionInfo.isShowHint = true;
			TransitionManager.I.ColorOut(transitionInfo);

		};

		System.Action openSweepDialog = () =>
		{
			// The crystal price comes from the cached shop entry with id 9900000 and falls back to
			// 10 when that entry is missing.
			ItemShopListModel.Param itemShopParam = GAME_GLOBAL.I.CachedShopList.result.Find((ItemShopListModel.Param item) =>
				{ return item.iId == 9900000; });
			
			int payNum = (itemShopParam != null ? itemShopParam.crystal : 10);	// 10は既定値

			// The dialog receives the ticket count, a count of 1, the quest's consume time and the
			// crystal price.
			UIManager.I.CommonUI.OpenSweepDialog(sweepTicketNum, 1,
			                                    m_QuestItem.m_Quest.autoBattleConsumeTime,
			                                     payNum,
			                                     (Dialog.Result dialogRet) =>
				{
					if (dialogRet == Dialog.Result.Yes)
					{
						// Example: with 0 tickets, a price of 10 and 8 crystals, the shortage
						// dialog offers a purchase. With 12 crystals the request goes out paying
						// crystals. With one or more tickets, a ticket is used whatever the
						// crystal balance.
						if (!(1 <= sweepTicketNum) && payNum > GlobalDataManager.I.m_Player.status.crystal)
						{
							UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, MessageManager.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY),
							                               (Dialog.Result s) => {
								if (s == Dialog.Result.Yes)
								{
									CNFeatureManager.I.OpenPurchaseUI();
								}
							}, false);

							if (m_IsRetry)
							{
								m_IsRetry = false;
								SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
							}
						}
						else
						{
							// useCrystal is true only when the player holds no ticket.
							PlaceRequest(!(sweepTicketNum >= 1));
						}
					}
					else if (m_IsRetry)
					{
						m_IsRetry = false;
						SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
					}
				
				});
		};


		// The shop list is fetched once and cached in GAME_GLOBAL. A fetch error shows its message
		// and then changes to the Fatal scene, so the dialog never opens in that case.
		if (GAME_GLOBAL.I.CachedShopList.result.Count > 0)
		{
			openSweepDialog();
		}
		else
		{
			Singleton<NetworkManager>.I.Request<ItemShopListModel>
			(
				ItemShopListModel.URL,
				(ItemShopListModel ret)=>
				{
					if(ret.Error != App.Network.Error.NONE)
					{
						UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error,
						                               (Dialog.Result sel)=>{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						});
		                return;
					}
					GAME_GLOBAL.I.CachedShopList.result = ret.result;
					openSweepDialog();
				}
			);
		}
	}

	/// <summary>
	/// Reshapes the shared continue dialog for the current ticket count. With no tickets it adds,
	/// once, a lack-of-ticket notice and a shop entrance, which later calls find again by their
	/// "(Clone)" names, and it disables the Yes button. With tickets it destroys those two objects
	/// and restores the button.
	/// </summary>
	void UpdateDialogUI(int sweepTicketNum)
	{
		Singleton<UIManager>.I.CommonUI.ContinueDialog.setFontColor(Color.white);
		Singleton<UIManager>.I.CommonUI.ContinueDialog.setFontSize(30);

		Transform contentRoot = Singleton<UIManager>.I.CommonUI.ContinueDialog.transform.GetChild(0);

		Transform alertObject = contentRoot.FindChild("UI_Sweep_Lack_Ticket(Clone)");
		Transform buttleEntrance = contentRoot.FindChild("UI_Shop_Entrance(Clone)");

		UISprite okButtonBG = contentRoot.FindChild("Button Yes").GetComponent<UISprite>();		
		// The search covers the button's own sprite as well as its children. Index 1 is the sprite
		// whose name is switched to the yes text below.
		UISprite okButtonFG = okButtonBG.GetComponentsInChildren<UISprite>(true)[1];
		BoxCollider collider = okButtonBG.GetComponent<BoxCollider>();

		if (sweepTicketNum <= 0) 
		{
			if(alertObject == null)
			{
				GameObject obj = CNFeatureManager.I.InstantiateWithParent("Resources_CN/UI/Prefabs/UI_Sweep_Lack_Ticket", contentRoot);
				
				alertObject = obj.transform;
				alertObject.localPosition = new Vector3(105, -140, 0);
				
				obj = CNFeatureManager.I.InstantiateWithParent("Resources_CN/UI/Prefabs/UI_Shop_Entrance", contentRoot);
				
				buttleEntrance = obj.transform;
				buttleEntrance.localPosition = new Vector3(-280, 202, 0);
				buttleEntrance.GetComponent<UIAnchor>().container = contentRoot.gameObject;
			
			
				// Clicking the entrance closes the dialog as No and opens the item shop under the
				// system GUI camera. When the shop closes, the sweep starts again and the shop
				// object is destroyed.
				buttleEntrance.GetComponent<UIEventListener>().onClick += (GameObject go) => {

					//ダイアログを閉じる
					Singleton<UIManager>.I.CommonUI.ContinueDialog.Close(Dialog.Result.No);


					GameObject itemShopObj = Instantiate(Resources.Load("UI/Prefabs/UI_ItemShop")) as GameObject;
					itemShopObj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
					itemShopObj.transform.localScale = Vector3.one;
					itemShopObj.transform.localPosition = Vector3.zero;
					UI_ItemShop itemShopUI = itemShopObj.GetComponent<UI_ItemShop>();
					
					itemShopUI.m_OnClose = (bool closed) =>
					{
						//ダイアログの表示をキャンセルしてクエストを再開する
						StartSweep();								
						Destroy(itemShopObj); 										
					};
				};
			}

			if(collider != null)
			{
				collider.enabled = false;
			}
			
			okButtonBG.spriteName = "btn_common2_disable";
			okButtonFG.spriteName = "txt_yes_disable";
		} 
		else
		{
			if(alertObject != null)
			{
				alertObject.gameObject.SetActive(false);
				// The objects are destroyed immediately, so a later call's FindChild no longer
				// finds them and will add fresh ones if needed.
				DestroyImmediate(alertObject.gameObject);
			}
			
			if(buttleEntrance != null)
			{
				buttleEntrance.gameObject.SetActive(false);
				DestroyImmediate(buttleEntrance.gameObject);
			}
			
			if(collider != null)
			{
				collider.enabled = true;
			}
			
			okButtonBG.spriteName = "btn_yes";
			okButtonFG.spriteName = "txt_yes";
		}
	}

	/// <summary>
	/// The panel starts hidden at a fixed offset. When the player has no auto battle times, nothing
	/// is read from param, which leaves the quest item, area and sweep UI references unset.
	/// </summary>
	public override void AppendFeature(Transform parent, Hashtable param)
	{
		base.AppendFeature(parent,param);

		//最初は非表示
		gameObject.SetActive(false);
		
		//座標を調整
		transform.localPosition = new Vector3(280, 0, 0);

		if (GlobalDataManager.I.m_Player.status.autoBattleTimes <= 0)
		{
			return;
		}

		if (param != null)
		{
			if (param.Contains("QuestItem"))
			{
				m_QuestItem = param["QuestItem"] as UI_QuestListItem;

				//2つ目のサブミッションクリアしていたら表示
				List<QuestModel.Param.SubMission> earnedSubs = m_QuestItem.m_Quest.SubMissions
					.FindAll((QuestModel.Param.SubMission sm) =>
					{ return sm.IsCleared; });
				// The panel shows only with at least two cleared submissions. For example, 2 of 3
				// cleared shows it, while 1 of 3 keeps it hidden.
				if(earnedSubs.Count >= 2)
				{
					gameObject.SetActive(true);
				}

				//回数表示を更新
				UserSweepTimes = m_QuestItem.m_Quest.userUsedAutoBattleTimes;
			}
			if (param.Contains("AreaUI"))
			{
				m_AreaUI = param["AreaUI"] as UI_Area;
			}
			if (param.Contains("SweepUI"))
			{
				m_SweepUI = param["SweepUI"] as UI_Sweep;
			}
		}
	}

	// クエスト制限制限による開始前のチェック.
	bool CheckQuestRestrict()
	{
		// Returns true when the quest may start. If the quest's restriction rejects the current
		// deck, the restriction text is shown in an OK dialog and the method returns false.
		bool isRestrict = false;
		// The deck index comes from saved data; one outside the decks reads the first deck.
		int deckNo = GlobalDataManager.I.m_CommonSaveData.deckNo;
		DeckModel.Param currentDeck = GlobalDataManager.I.m_Player.decks[(deckNo < 0 || deckNo >= GlobalDataManager.I.m_Player.decks.Count) ? 0 : deckNo];
		QuestModel.Param quest = m_QuestItem.m_Quest;
		if (quest.restrict != null && quest.restrict.IsDeckRestricted(currentDeck))
		{
			isRestrict = true;
		}

		if(isRestrict)
		{
			UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, 
			                                   string.Format(MessageManager.I.GetMessage(Message.Common_msg.HINT_START_SWEEP7),
			                                                 quest.restrict.text),
			                                   null, false);			
		}
		return !isRestrict;
	}

	/// <summary>
	/// お掃除クエスト結果先取得
	/// </summary>
	void RequestSweepResult(System.Action<QuestCompleteModel> onComplete, bool useCrystal)
	{
		// 初回の結果取得要求送信フォーム.
		QuestGenerateModel.SweepRequestSendForm
			sendParam = new QuestGenerateModel.SweepRequestSendForm();
		// The form carries a new quest token, the quest id and the saved deck number.
		sendParam.qt = QuestGenerateModel.CreateQuestToken();
		sendParam.qid = m_QuestItem.m_Quest.questId;
		sendParam.did = GlobalDataManager.I.m_CommonSaveData.deckNo;

		List<HelperInfo> currentNpc = m_QuestItem.m_Quest.npc;
		// The helper is the quest's own first npc if it has any, otherwise the area's first
		// helper, otherwise an empty HelperInfo.
		currentNpc = currentNpc.Count <= 0 ? m_AreaUI.m_FriendInfo.m_HelperInfos : currentNpc;
		HelperInfo friendInfo = currentNpc.Count <= 0 ? new HelperInfo() : currentNpc[0];
		
		sendParam.fid = friendInfo.userInfo.id;
		sendParam.fcid = friendInfo.Unit.Card.cId;
		sendParam.fwid = friendInfo.Unit.Weapon.wId;
		// Event quests always send difficulty 0. Other quests send the last chosen difficulty.
		sendParam.hard = m_AreaUI.IsEventMode ?
			0 : //イベントクエストの難易度は0
				GlobalDataManager.I.m_CommonSaveData.lastQuestDifficultyValue;

		sendParam.useCrystal = useCrystal ? 1 : 0;
		// The current crystal balance is sent only when paying with crystals.
		if (useCrystal)
		{
			sendParam.nowCrystal = GlobalDataManager.I.m_Player.status.crystal;
		}

		RequestSweepQuestGenerate(sendParam, onComplete);
	}


	void RequestSweepQuestGenerate(QuestGenerateModel.SweepRequestSendForm sendParam, System.Action<QuestCompleteModel> onComplete)
	{
		// FrontalCollider stays on until the success branch or a declined retry turns it off.
		UIManager.I.CommonUI.FrontalCollider = true;



		// Startup data is checked before the request is sent. Invalid data ends in the startup
		// download scene after a dialog.
		m_AreaUI.RequestCheckStartupData((bool isValid) =>
		{
			if (!isValid)
			{
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, MessageManager.I.GetMessage(Message.Common_msg.DETECTION_STARTUPDOWNLOADDATA_VERSIONUP),
				                               (Dialog.Result r) => { OutGameManager.I.ChangeScene(OutGameManager.Scene.StartupDownload, true); }, false);
				return;
			}
			
			string msg = string.Empty;
			
			Singleton<NetworkManager>.I.Request<QuestGenerateModel.SweepRequestSendForm, QuestCompleteModel>
			(
				"ajax/quest/auto",
				sendParam,
				(QuestCompleteModel ret) =>
				{
					// Every failure shows a dialog. The named quest errors send the player to the
					// Area or Inn scene, and unknown errors offer to resend the request.
					switch (ret.Error)
					{
					case App.Network.Error.ERR_QUEST_NOT_OPEN:  //エリア内の全てのクエスト攻略音が100%になってない
						
						UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error,
						                               (Dialog.Result sel) => { SceneManager.ChangeOutGame(OutGameManager.Scene.Area); });
						break;
					case App.Network.Error.ERR_QUEST_COST_OVER:  // 編成カードのコストがオーバー
						msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_COST_OVER);
						UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK,
						                               msg,
						                               (Dialog.Result sel) => { SceneManager.ChangeOutGame(OutGameManager.Scene.Inn); }, false);
						break;
					case App.Network.Error.ERR_QUEST_WEAPON_OVER:  // 編成武器ストック数オーバー
						msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_WEAPON_OVER);
						UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK,
						                               msg,
						                               (Dialog.Result sel) => { SceneManager.ChangeOutGame(OutGameManager.Scene.Inn); }, false);
						break;
						
					case App.Network.Error.ERR_QUEST_EMPTY_AUTO_BATTLE_TIMES: // データ持っている回数よりサバのが多い
					case App.Network.Error.ERR_QUEST_EMPTY_AUTO_BATTLE_TICKET: // お掃除券不足
					case App.Network.Error.ERR_QUEST_AUTO_BATTLE_DISABLED: // AutoBattleフラグがONでない場合

						UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error,
						                               (Dialog.Result sel) => { SceneManager.ChangeOutGame(OutGameManager.Scene.Area); });
						break;
						
						
					case App.Network.Error.NONE:  //問題なし
						{
							UIManager.I.CommonUI.FrontalCollider = false;
							GlobalDataManager.I.m_CommonSaveData.isLastQuestEvent = m_AreaUI.IsEventMode;
							SoundManager.I.Play(SoundManager.JINGLE.Missionstart,false);

							// 親密度上昇があったら村データをリロードする.
							if (ret.result.isLoveUpped())
							{
								// Removing the town path's last-loaded time means the town data is
								// no longer recorded as loaded.
								GlobalDataManager.I.urlLastLoadedDatetime.Remove(TownModel.path);
							}
							
							// 正常に完了したらPlayer情報を更新しておく.
							GlobalDataManager.I.m_Player.status = ret.result.userStatus.after;
							GlobalDataManager.I.m_Player.stockItems = ret.result.items;
							GlobalDataManager.I.m_Player.stockCards = ret.result.cards;
							GlobalDataManager.I.m_Player.stockWeapons = ret.result.weapons;
							GlobalDataManager.I.m_Player.decks = ret.result.decks;
							GlobalDataManager.I.m_Player.RefreshDecks();
							
							if (onComplete != null)
							{		
								onComplete(ret);			
							}			



							// Achievements are unlocked only after the result flow has been
							// started by onComplete.
							NetworkNative.unlockAchievements(ret.result.achievements);						
						}
						break;
					// Yes resends the same form, including its quest token. No clears
					// FrontalCollider and goes to the Fatal scene.
					default:  //不明なエラー
						UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
						                               (Dialog.Result sel) => {
							if (sel == Dialog.Result.Yes)
							{
								//もう一回APIに送信する
								RequestSweepQuestGenerate(sendParam, onComplete);
							}
							else
							{
								UIManager.I.CommonUI.FrontalCollider = false;
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						}
						);

						break;
					}
				});
			
			
		});
	}
}
