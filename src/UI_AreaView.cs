/*
 * Moves the area screen between its places: map, event select, location, helper list, deck, deck
 * edit, co-op room and room-number entry. It does this by toggling panels, running slide
 * animations and rebuilding list items. ChangePlace first builds start and completion actions for
 * each destination as closures over its own locals. A switch on the requested place then picks an
 * animation path from m_CurrentPlace, the place being left, and calls those actions from animation
 * callbacks. Start steps call SetOverAll(true) and the matching completion steps call
 * SetOverAll(false). Handlers attached to list items call ChangePlace again, so one place leads
 * into the next.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public partial class UI_Area : UIController
{
	#region ChangePlace
	/// <summary>
	/// m_CurrentPlace is only overwritten at the very end of this method. The start actions that
	/// run synchronously therefore still see the place being left. Animation callbacks, which fire
	/// later, see the new place.
	/// </summary>
	protected virtual void ChangePlace(Place place)
	{
		// While autoOpenPvp is set, any request is redirected to the map. The end of the map chain
		// then reopens the arena through PVPShow.
		if (Singleton<GlobalDataManager>.I.m_Environment.autoOpenPvp)
		{
			place = Place.Map;
		}

		// Every shortcut button is hidden up front. Only the final step of the map chain decides
		// which ones reappear, so buttons stay hidden during transitions and on every non-map
		// place.
		if(m_AreaTopMenu != null)
		{
			m_AreaTopMenu.gameObject.SetActive(false);
		}
		if (m_BattleTimes != null)
		{
			m_BattleTimes.gameObject.SetActive(false);
		}
		m_MapInfo.m_ButtonWorld.gameObject.SetActive(false);
		m_MapInfo.m_ButtonEventExit.gameObject.SetActive(false);
		m_MapInfo.m_ButtonCoop.gameObject.SetActive(false);
		m_MapInfo.m_ButtonExplore.gameObject.SetActive(false);
		m_MapInfo.m_ButtonTownMission.gameObject.SetActive(false);
		// The difficulty button's pending change is cancelled before it is hidden. It is shown
		// again only when the map chain finishes and the area is cleared.
		difficultButton.CancelChangeOutGame();
		difficultButton.gameObject.SetActive(false);

		// Puts the map layer on top, with the shared background and every other place panel off.
		// The Map case runs this before any exit animation, so the map is active underneath while
		// the old panel slides away.
		Action AreaNameChange = delegate ()
		{
			SetOverAll(true);
			m_CommonBG.SetActive(false);
			m_PlaceMap.SetActive(true);
			m_PlaceEventSelect.SetActive(false);
			m_PlaceLocation.SetActive(false);
			m_PlaceFriend.SetActive(false);
			m_PlaceDeck.SetActive(false);
			m_PlaceCoop.SetActive(false);
			m_PlaceSearchNum.SetActive(false);
			
			m_MapInfo.m_FrontalCollider.gameObject.SetActive(false);
			
			if(m_AreaTopMenu != null)
			{
				m_AreaTopMenu.gameObject.SetActive(true);
			}
		};
		
		//マップ遷移完了時のアクション
		Action onCompleteToMap = delegate ()
		{
			// Runs once the map is on screen. It destroys the location's quest rows and the
			// event-select rows, since both lists are rebuilt the next time those places open. It
			// also hides the banners until the popup chain below has finished.
			ForceRefresh();
			
			foreach(UI_QuestListItem item in m_LocationInfo.m_QuestListItems)
			{
				Destroy(item.gameObject);
			}
			m_LocationInfo.m_QuestListItems.Clear();
			
			CleanUpLocationPrefab();
			
			foreach(UI_EventLocationListItem item in m_EventSelectInfo.m_EventLocationListItems)
			{
				Destroy(item.gameObject);
			}
			m_EventSelectInfo.m_EventLocationListItems.Clear();

			if(null != m_MapInfo.m_EventBanner)
			{
				m_MapInfo.m_EventBanner.SetEnable(false);
			}

			if(null != m_MapInfo.m_rechargeBanner )
			{
				m_MapInfo.m_rechargeBanner.SetEnable(false);
			}

			// Paired with SetEnterMapProcess(false) in the innermost callback. Everything between
			// the two is a chain in which each step starts the next one from its completion
			// callback.
			SetEnterMapProcess(true);
			OccurChapterTitle(() =>
			{
				ShowDailyBobus(() =>
				{
					ShowRecommendGraphicsSetting(() =>
					{
						ShowLoginStamp(() =>
						{
							ShowVipLvUp(()=>
							{
								ShowAreaTalkEvent(()=>
								{
									// Camera scale and position for the map intro. These defaults
									// are used the first time a given area and difficulty is
									// entered; later entries use the smaller pair set below.
									float aScale = 1.2f;
									float aPos = 0.4f;

									string difficulty = string.Empty;

									// A stored difficulty value that matches none of the three
									// cases leaves the suffix empty. For example, area 7 on Hard
									// builds "area_in_camera_7_hard", but an unmatched value
									// builds "area_in_camera_7_".
									switch ((AreaModel.Param.Difficulty)Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue)
									{
									case AreaModel.Param.Difficulty.Normal:
										difficulty = "norm";
										break;
									case AreaModel.Param.Difficulty.Hard:
										difficulty = "hard";
										break;
									case AreaModel.Param.Difficulty.Nightmare:
										difficulty = "nitm";
										break;
									}

									int areaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId;
									
									string key =  string.Format("area_in_camera_{0}_{1}", areaId, difficulty);
									// The first time the key is seen, it is recorded and the
									// 1.2/0.4 intro plays. On every later visit with the same key,
									// the 0.72/0.2 values are used instead.
									if(Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk(key))
									{
										aScale = 0.72f;
										aPos = 0.2f;
									}
									else
									{
										Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk(key);
									}


									MapInAnimationFirst(aScale, aPos, () =>
									{
										ShowNotification(() =>
										{
											ShowRecommendUpdateVersion(() =>
											{
												Singleton<UIManager>.I.ShowRecommendAdvancedRegister(() =>
												{

													// This is the last link of the chain. Overlays are
													// released here, and the button states, tutorials,
													// banners and arena reopening are applied only after
													// every popup and the location spawn have completed.
													AreaLocationSpawnStart(() =>
													{
														SetOverAll(false);
														SetEnterMapProcess(false);
														//ワールドマップ画面_エリアマップ画面共通
														//ボタン表示
														if (Singleton<GlobalDataManager>.I.m_CurrentArea.IsEvent)
														{
															m_MapInfo.m_ButtonWorld.gameObject.SetActive(false);
															m_MapInfo.m_ButtonEventExit.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableWorld());
														}
														else
														{
															m_MapInfo.m_ButtonWorld.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableWorld());
															m_MapInfo.m_ButtonEventExit.gameObject.SetActive(false);
														}

														bool isCoop = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.IsEnableCoop;
														m_MapInfo.m_ButtonCoop.gameObject.SetActive(isCoop);

														// During the PVP tutorial a talk bubble is created
														// and any existing PVP finger is destroyed.
														if (Singleton<GlobalDataManager>.I.m_Tutorial.IsPvpTutorial())
														{
															CreatePvpSimpleTalk(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PVPTUTOONE), -80);
															if (m_FingerUIPvp != null)
															{
																Destroy(m_FingerUIPvp);
															}
														}
														//拡張メニュー
														if (Singleton<GlobalDataManager>.I.m_Tutorial.IsExtraMenuTutorial()
															&& !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk("TASK_TUTO_EXTRA_MENU"))
														{
															if (Singleton<OutGameManager>.I.ExtraMenu != null)
															{
																Singleton<OutGameManager>.I.ExtraMenu.DisplayGuideArrow();
															}
															Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk("TASK_TUTO_EXTRA_MENU");
															CreateExtraMenuSimpleTalk(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TASK_TUTO_EXTRA_MENU));
														}
														//拡張メニュー終了
														bool isExtraMenuTutorial = Singleton<GlobalDataManager>.I.m_Tutorial.IsExtraMenuTutorial();
														bool isExtraMenuTutoDone = Singleton<GlobalDataManager>.I.m_Tutorial.EXTRA_MENU_DONE;
														bool isExtraMenuTutorialDone = Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk("TASK_TUTO_EXTRA_MENU_DONE");
														// The completion message needs three things: the
														// extra-menu tutorial is active, the tutorial
														// reports EXTRA_MENU_DONE, and the separate done
														// flag has not been saved yet. It also sets that
														// flag, so it shows once.
														if (isExtraMenuTutorial)
														{
															if(isExtraMenuTutoDone && !isExtraMenuTutorialDone)
															{
																if (Singleton<OutGameManager>.I.ExtraMenu != null)
																{
																	Singleton<OutGameManager>.I.ExtraMenu.DisplayGuideArrow();
																}
																Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk("TASK_TUTO_EXTRA_MENU_DONE");
																CreateExtraMenuSimpleTalk(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TASK_TUTO_EXTRA_MENU_DONE));
															}
														}

														bool isExploreOpen = Singleton<GlobalDataManager>.I.isExploreOpen;
														bool isExploreOpenConfig = Singleton<GlobalDataManager>.I.m_Config.isShowExploreShortCut;
														// The explore shortcut needs both the global open
														// state and the user config. If either is false, the
														// button is hidden.
														m_MapInfo.m_ButtonExplore.gameObject.SetActive(isExploreOpen ? isExploreOpenConfig : false);

														//町ミッション
														bool isDisplayTownMisssionAPI = Singleton<GlobalDataManager>.I.isShowTownMissionShortCut;
														bool isDisplayTownMissionConfig = Singleton<GlobalDataManager>.I.m_Config.isShowTownMissionShortCut;

														// The town-mission shortcut needs the global flag
														// and the config flag, and it never appears while
														// any tutorial is running.
														bool isDisplayTownMission
															= isDisplayTownMisssionAPI 
															&& isDisplayTownMissionConfig
															&& (Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() == false);
														m_MapInfo.m_ButtonTownMission.SetActive(isDisplayTownMission);

														// The difficulty button appears only when the
														// current area's status is Cleared.
														difficultButton.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_CurrentArea.AreaStatus == AreaModel.Param.Status.Cleared);

														if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGoToWorldTutorial())
														{
															// In the go-to-world tutorial, a finger is pointed
															// at the world button once the last entry of
															// m_AreaLocations is completed. Any earlier finger
															// is destroyed first so only one exists.
															if(IsLocationCompleted(m_AreaLocations[m_AreaLocations.Count-1].m_Location.locationId))
															{
																if(m_FingerWorld != null)
																{
																	Destroy(m_FingerWorld);
																	m_FingerWorld = null;
																}
																m_FingerWorld = CreateFinger(m_MapInfo.m_ButtonWorld.gameObject);
															}
														}

														TutorialMapTalkEvent();
														TutorialMapFinger();

														if(null != m_MapInfo.m_EventBanner)
														{
															//イベントバナー表示
															m_MapInfo.m_EventBanner.SetEnable(true);
														}

														if(null != m_MapInfo.m_rechargeBanner )
														{
															//レジャーランドバナー表示
															m_MapInfo.m_rechargeBanner.SetEnable(true);
														}

														// The arena asked for (its icon, or a return from its party or fight) opens on the map.
														if (Singleton<GlobalDataManager>.I.m_Environment.autoOpenPvp || Challenge_List.isEnterPvpDeck || Challenge_List.isEnterPvpFight || PVP_Charts.isEnterPvpchartsdeck)
														{
															// Setting the flag here keeps later ChangePlace
															// calls routed to the map while the arena flow is in
															// progress. Any of the four sources is enough to
															// trigger this.
															Singleton<GlobalDataManager>.I.m_Environment.autoOpenPvp = true;
															PVPShow(true);
														}
													});
												});
											});
										});
									});
								});
							});
						});
					});
				});
			});
		};
		
		//イベント選択画面へ遷移開始した時に呼ば慣れるアクション
		Action RefreshEventSelect = null;
		// Rebuilds the event-select list from m_CurrentEvent.events, colours each row by its
		// quests, and starts watching purchases so a VIP change can refresh the screen.
		Action onStartToEventSelect = delegate ()
		{
			SetOverAll(true);
			CleanUpLocationPrefab();
			
			m_CommonBG.SetActive(true);
			m_PlaceEventSelect.SetActive(true);
			m_PlaceLocation.SetActive(false);
			m_PlaceFriend.SetActive(false);
			m_PlaceDeck.SetActive(false);
			m_PlaceCoop.SetActive(false);
			m_PlaceSearchNum.SetActive(false);
			
			Util.ClearPanelScroll(m_EventSelectInfo.m_EventLocationList, Vector3.zero);

			//何かイベント情報があれば
			LocationEventModel.Param senderEventParam;

			// Only the first event drives the news link on the shared background.
			if (Singleton<GlobalDataManager>.I.m_CurrentEvent.events.Count > 0)
			{
				senderEventParam = Singleton<GlobalDataManager>.I.m_CurrentEvent.events[0];

				SetLinkCommonBGNews(senderEventParam);
			}


			// When there are events, the old rows are detached and destroyed so the block below
			// rebuilds them. With no events, the rows are left as they are, and the not-found
			// image is loaded only if the list is already empty.
			if (Singleton<GlobalDataManager>.I.m_CurrentEvent.events.Count > 0)
			{
				foreach(UI_EventLocationListItem item in m_EventSelectInfo.m_EventLocationListItems)
				{
					item.gameObject.SetActive(false);
					// Unity's Destroy takes effect later in the frame. Detaching first removes the
					// row from the list's hierarchy immediately.
					item.transform.parent = null;

					Destroy(item.gameObject);
				}
				m_EventSelectInfo.m_EventLocationListItems.Clear();
			}

			if (m_EventSelectInfo.m_EventLocationListItems.Count <= 0)
			{
				if (Singleton<GlobalDataManager>.I.m_CurrentEvent.events.Count > 0)
				{
					// Pairs each event with its index, which sets the row position and picks the
					// first row. Rows are spaced 190 units apart from y=160: index 0 at 160, index
					// 2 at -220.
					foreach (var data in Singleton<GlobalDataManager>.I.m_CurrentEvent.events.Select((v, i) => new { v, i }))
					{
						var itemObj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_EventLocationListItem")) as GameObject;
						itemObj.transform.parent = m_EventSelectInfo.m_EventLocationList.transform;
						itemObj.transform.localScale = Vector3.one;
						itemObj.transform.localPosition = Vector3.up * 160f + Vector3.down * 190f * data.i;

						UI_EventLocationListItem item = itemObj.GetComponent<UI_EventLocationListItem>();
						// Locked events get no tap handler. Area-change events switch the scene to
						// the target area only when its id is positive.
						if (data.v.IsLockedEvent)
						{
							item.Open(data.v, null);
							//ロックイベントタップ時の挙動
						}
						else if (data.v.IsAreaChange)
						{
							item.Open(data.v, ret =>
							{
								if (ret.GetAreaId > 0)
								{
									Singleton<GlobalDataManager>.I.m_ChangeAreaId = ret.GetAreaId;
									Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area, true);
								}
							});
							//エリア遷移イベント
						}
						else
						{
							item.Open(data.v, (ret) =>
							{
								LocationEventModel.Param param = ret;
								// A VIP-locked quest shows the required level and stays put. When
								// the daily limit is nonzero and fully used, for example 3 of 3, a
								// no-battles dialog is shown. A limit of 0 skips this check.
								if(param.openedVipLevel > 0 && param.vipLocked){
									Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
									                                           string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIP_QUEST_NOT_OPEN),param.openedVipLevel),
									                                           (ret2) =>
									{
										return;
									});
								}else if (param.dailyBattleTimes != 0 && param.userUsedBattleTimes == param.dailyBattleTimes)
								{
									Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
										Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIP_QUEST_NO_BATTLE_TIMES),
										new Action<Dialog.Result>((ret2) =>
										{
											return;
										}));
								}
								else
								{
									// Before moving on, the chosen event location becomes the
									// current location and the event's quests become the quest
									// list. The news link is cleared because location mode sets
									// its own.
									Singleton<GlobalDataManager>.I.m_CurrentLocation = ret;
									m_LocationInfo.m_Quests = Singleton<GlobalDataManager>.I.m_CurrentEvent.quests;
									SetLinkCommonBGNews(null);
									ChangePlace(Place.Location);
								}
								
							});
						}
						m_EventSelectInfo.m_EventLocationListItems.Add(item);

						// Only the first event's advertise image is loaded, into the first texture
						// slot. The texture is hidden until the asynchronous load returns, and the
						// callback re-checks its targets because the panel may be gone by then.
						if (data.i == 0)
						{
							var targetTexture = m_EventSelectInfo.m_TextureAdvertiseBG[0];
							if (targetTexture != null)
							{
								targetTexture.gameObject.SetActive(false);
								Singleton<ResourceManager>.I.LoadAsyncRequest(data.v.GetAdvertiseImgPath(),
								                                              this,
								                                              asset =>
								                                              {
									if (m_EventSelectInfo != null && targetTexture != null)
									{
										targetTexture.gameObject.SetActive(true);
										targetTexture.mainTexture = asset.asset as Texture2D;
									}
								}, true, false, true);

							}
						}
					}
				}
				else
				{
					Singleton<ResourceManager>.I.LoadAsyncRequest(LocationEventModel.Param.GetAdvertiseNotFoundImgPath(),
					                                              this,
					                                              asset =>
					                                              {
						if (m_EventSelectInfo != null && m_EventSelectInfo.m_TextureAdvertiseBG[0] != null)
						{
							m_EventSelectInfo.m_TextureAdvertiseBG[0].mainTexture = asset.asset as Texture2D;
						}
					}, true, false, true);
				}
			}
			
			//属性色付け
			foreach (UI_EventLocationListItem item in m_EventSelectInfo.m_EventLocationListItems) {
				bool isLock = false;
				QuestModel.Param.Status status = QuestModel.Param.Status.Normal;
				List<QuestModel.Param> aAllQuests = Singleton<GlobalDataManager>.I.m_CurrentEvent.quests.FindAll(q => q.locationId == item.EventLocation.locationId);
				List<QuestModel.Param> aNewQuests = aAllQuests.FindAll(q => q.QuestStatus == QuestModel.Param.Status.New);
				List<QuestModel.Param> aHalfwayQuests = aAllQuests.FindAll(q => q.QuestStatus == QuestModel.Param.Status.ClearedHalfway);
				List<QuestModel.Param> aClearedQuests = aAllQuests.FindAll(q => q.IsCleared);
				List<QuestModel.Param> aNormalQuests = aAllQuests.FindAll(q => !q.IsComplete);
				
				if (aAllQuests.Count <= 0)
				{
					status = QuestModel.Param.Status.Lock;
				}
				else if (aNewQuests.Count > 0)
				{
					status = QuestModel.Param.Status.New;
				}
				else if (aClearedQuests.Count < aAllQuests.Count || aNormalQuests.Count > 0)
				{
					status = QuestModel.Param.Status.Normal;
				}
				else if(aHalfwayQuests.Count > 0)
				{
					status = QuestModel.Param.Status.ClearedHalfway;
				}
				else if(aAllQuests.Count == aClearedQuests.Count)
				{
					status = QuestModel.Param.Status.ClearedComplete;
				}

				// isLock is true when every quest has its sub-missions complete. For a location
				// with no quests this is true as well, because 0 equals 0.
				isLock = aAllQuests.FindAll(q => q.IsSubMissionComplete).Count == aAllQuests.Count;

				
				item.SetQuestStatus(status, isLock);
			}
			
			// The not-found label is visible exactly when the list has no rows.
			m_EventSelectInfo.m_LabelNotFound.gameObject.SetActive(m_EventSelectInfo.m_EventLocationListItems.Count <= 0);

			// The VIP level is recorded so RefreshEventSelect can tell whether a purchase changed
			// it. Old watchers are removed before this one is added, so only one refresh handler
			// is active.
			vipLevelBeforeRefresh = Singleton<GlobalDataManager>.I.m_Player.status.vipLevel;
			removeAllPurchaseWatch();
			addPurchaseWatch(RefreshEventSelect);

		};
		
		//イベント選択画面への遷移が完了した時に呼ばれるアクション
		Action onCompleteToEventSelect = delegate ()
		{
			ForceRefresh();
			SetOverAll(false);
		};

		// Location画面用 プリロードボーダー背景画像
		Texture preloadedEventBg = null;
		
		//ロケーション選択画面へ遷移開始した時に呼ばれるアクション
		Action onStartToLocation = delegate ()
		{
			SetOverAll(true);
			
			m_CommonBG.SetActive(true);
			m_PlaceEventSelect.SetActive(false);
			m_PlaceLocation.SetActive(true);
			m_PlaceFriend.SetActive(false);
			
			Singleton<GlobalDataManager>.I.m_CommonSaveData.lastLocationId = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;
			m_LocationInfo.SetLocationName(Singleton<GlobalDataManager>.I.m_CurrentLocation.name);
			m_DeckInfo.m_LocationNameLabel.text = Singleton<GlobalDataManager>.I.m_CurrentLocation.name;
			
			CleanUpLocationPrefab();
			// The previous image and shader are cleared so the old location does not show while
			// the new background loads.
			m_LocationInfo.m_TextureImage.mainTexture = null;
			m_LocationInfo.m_TextureImage.shader = null;

			// Instantiates the location prefab under OutGameManager and points its BGCamera at
			// m_RenderTexture. m_TextureImage then displays that render texture with
			// m_RenderShader. The callback checks m_LocationInfo because the load completes
			// asynchronously.
			Action loadLocationBg = () =>
			{
				Singleton<ResourceManager>.I.LoadAsyncRequest(Singleton<GlobalDataManager>.I.m_CurrentLocation.GetPrefabAssetPath(),
				                                              this,
				                                              asset =>
				                                              {
					if(m_LocationInfo != null)
					{
						m_LocationInfo.LocationPrefabObject = UnityEngine.Object.Instantiate(asset.asset as GameObject) as GameObject;
						m_LocationInfo.LocationPrefabObject.transform.parent = Singleton<OutGameManager>.I.transform;
						m_LocationInfo.LocationPrefabObject.transform.localPosition = Vector3.zero;
						m_LocationInfo.LocationPrefabObject.transform.localScale = Vector3.one;

						Camera bgCamera = m_LocationInfo.LocationPrefabObject.transform.FindChild("BGCamera").GetComponent<Camera>();
						if (bgCamera != null)
						{
							Rect reserveRect = bgCamera.rect;
							bgCamera.targetTexture = m_LocationInfo.m_RenderTexture;
							// targetTexture change reset viewport, set again
							bgCamera.rect = reserveRect;
						}

						m_LocationInfo.m_TextureImage.mainTexture = m_LocationInfo.m_RenderTexture;
						m_LocationInfo.m_TextureImage.shader = m_LocationInfo.m_RenderShader;
					}
				
				},
				true, false, true);
			};

			// In event mode, a location with an event background image uses the preloaded texture
			// when there is one, and otherwise loads it. Either way LocationPrefabObject is
			// cleared, so no prefab is linked. Event locations without an image fall back to the
			// prefab.
			if(m_IsEventMode)
			{
				if(Singleton<GlobalDataManager>.I.m_CurrentLocation.IsEventBgImage())
				{
					if(preloadedEventBg != null)
					{
						m_LocationInfo.LocationPrefabObject = null;
						m_LocationInfo.m_TextureImage.mainTexture = preloadedEventBg;
					}
					else
					{
						Singleton<ResourceManager>.I.LoadAsyncRequest(Singleton<GlobalDataManager>.I.m_CurrentLocation.GetImageAssetPath(),
						                                              this,
						                                              asset =>
						                                              {
							if(m_LocationInfo != null && m_LocationInfo.m_TextureImage != null)
							{
								m_LocationInfo.LocationPrefabObject = null;
								m_LocationInfo.m_TextureImage.mainTexture = asset.asset as Texture2D;
							}
						},
						true, false, true);
					}

				}
				else
				{
					loadLocationBg();
				}

				// The multi-battle button is shown only for event locations whose coop flag is
				// set. It is always hidden in regular mode.
				if (Singleton<GlobalDataManager>.I.m_CurrentLocation.IsHasCoopFlag())
				{
					m_LocationInfo.m_BtnMultibattle.SetActive(true);
				}
				else
				{
					m_LocationInfo.m_BtnMultibattle.SetActive(false);
				}
				SetLinkCommonBGNews((LocationEventModel.Param)Singleton<GlobalDataManager>.I.m_CurrentLocation);
			}
			else
			{
				loadLocationBg();
				m_LocationInfo.m_BtnMultibattle.SetActive(false);
				SetLinkCommonBGNews(null);
			}

			// Every entry resets the difficulty to Normal before the quest list is rebuilt, and
			// the view mode starts at index 0.
			ChangeLocationDifficult(Difficult.Normal);
			UpdateQuestList();
			m_LocationInfo.m_ShowParamIndex = ChangeQuestViewMode(0);
		};
		
		//ロケーション選択画面への遷移が完了した時に呼ばれるアクション
		Action onCompleteToLocation = delegate ()
		{
			ForceRefresh();
			TutorialLocationTalkEvent();
			TutorialLocationFinger();
			SetOverAll(false);
		};
		
		//クエスト詳細画面へ遷移開始した時に呼ばれるアクション
		Action onStartToFriend = delegate ()
		{
			SetOverAll(true);
			
			m_CommonBG.SetActive(true);
			m_PlaceLocation.SetActive(false);
			m_PlaceFriend.SetActive(true);
			m_PlaceDeck.SetActive(false);
			m_PlaceCoop.SetActive(false);
			m_PlaceSearchNum.SetActive(false);

			//プレイヤー選択フレンドの消去
			foreach(UI_FriendListItem item in m_FriendInfo.m_FriendListItems)
			{
				Destroy(item.gameObject);
			}
			m_FriendInfo.m_FriendListItems.Clear();
			
			
			Util.ClearPanelScroll(m_FriendInfo.m_FriendList, Vector3.zero);

			if (m_FingerObjFriend != null)
			{
				Destroy(m_FingerObjFriend);
				m_FingerObjFriend = null;
			}
			
			List<HelperInfo> Helpers;
			List<HelperInfo> npcs = Singleton<GlobalDataManager>.I.m_CurrentQuest.npc;
			// Quest NPCs take priority. The saved helper infos are used only when the quest has no
			// NPCs.
			Helpers = npcs.Count <= 0 ? m_FriendInfo.m_HelperInfos : npcs;

			// The first entry whose nobodyState is 1 is moved to the front when the config says
			// Up, and to the end otherwise. The break matters: changing a List during its own
			// foreach makes the next iteration throw.
			if(Singleton<GlobalDataManager>.I.m_Config.noHelperLocation == ConfigModel.Param.NoHelperLocation.Up) {
				
				foreach(HelperInfo info in Helpers)
				{
					if(info.nobodyState == 1)
					{
						Helpers.Remove(info);
						Helpers.Insert(0,info);
						break;
					}
				}
			}else{
				foreach(HelperInfo info in Helpers)
				{
					if(info.nobodyState == 1)
					{
						Helpers.Remove(info);
						Helpers.Add(info);
						break;
					}
				}
			}


			// A blank HelperInfo carrying the quest's multiFlag is placed ahead of every helper,
			// so the co-op row is always first.
			if (Singleton<GlobalDataManager>.I.m_CurrentQuest.IsShowCoop)
			{
				var ci = new List<HelperInfo>();
				var fd = new HelperInfo();
				fd.coopType = Singleton<GlobalDataManager>.I.m_CurrentQuest.multiFlag;
				ci.Add(fd);
				ci.AddRange(Helpers);
				Helpers = ci;
			}
			
			// Counts skipped no-helper entries so later rows close the gap. Rows are 160 apart
			// from y=255; if index 1 is skipped, index 2 lands at 255 - 160 = 95, the slot index 1
			// would have used.
			int skipNobodyCnt = 0;
			foreach (var data in Helpers.Select((v, i) => new { v, i }))
			{
				FriendInfo friendInfo = data.v;
				if(friendInfo.IsNobody && !Singleton<GlobalDataManager>.I.m_CurrentQuest.IsEnableNoHelper )
				{
					++skipNobodyCnt;
					continue;
				}
				var itemObj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_FriendListItemQuest")) as GameObject;
				itemObj.transform.parent = m_FriendInfo.m_FriendList.transform;
				itemObj.transform.localScale = Vector3.one;
				itemObj.transform.localPosition = Vector3.up * 255f + Vector3.down * 160f * (data.i - skipNobodyCnt);
				var friendListItem = itemObj.GetComponent<UI_FriendListItem>();
				
				if (data.v.IsCoop)
				{
					var aDispType = UI_FriendListItem.DispType.COOP;
					// A coopType of 2 shows the co-op row disabled, and tapping it only opens a
					// deny dialog. Any other type creates a room and, on success, marks the game
					// as co-op and moves to Coop.
					if(data.v.coopType == 2) {
						aDispType = UI_FriendListItem.DispType.DISABLE_COOP;
					}
					
					friendListItem.CreateItem(null,aDispType);
					
					if(data.v.coopType == 2) {
						friendListItem.m_OnButton = (Item) =>
						{
							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
							                                           Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CAMP_COOP_DENY_BODY)
							                                           , null, false);
						};
					}else{
						friendListItem.m_OnButton = (item) =>
						{
							Singleton<GlobalDataManager>.I.m_HelperInfo = item.m_FriendInfo as HelperInfo;
							m_CoopInfo.CreateRoom(ret =>
							{
								if (ret == true)
								{
									Singleton<CoopManager>.I.IsCoop = true;
									ChangePlace(Place.Coop);
								}
								else
								{
									Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
									                                           Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_CREATE_PARTY)
									                                           , null, false);
								}
							});
						};
					}
				
				}
				else if(!friendInfo.IsNobody)
				{
					// Helpers coming from the quest's NPC list are flagged as NPCs. Their row type
					// is four-star voting when the quest allows it, and plain NPC otherwise.
					friendInfo.Unit.isNpc = npcs.Count > 0;
					var aDispType = UI_FriendListItem.DispType.SELECT;
					if(npcs.Count > 0) {
						if(Singleton<GlobalDataManager>.I.m_CurrentQuest.IsEnableToVoteFourStarProject()){
							aDispType = UI_FriendListItem.DispType.SELECT_FOURSTAR;
						}else{
							aDispType = UI_FriendListItem.DispType.SELECT_NPC;
						}
					}
				
					friendListItem.CreateItem(friendInfo,aDispType);
					friendListItem.m_OnButton = (item) =>
					{
						int eventCode = Singleton<GlobalDataManager>.I.m_CurrentQuest.eventCode;
						
						// When eventCode is 1, the helper card's event voice is loaded and then
						// played. ChangePlace(Deck) runs immediately and does not wait for the
						// voice.
						if (eventCode == 1)
						{
							SoundManager.VoiceType vt = SoundManager.VoiceType.EventVoice;
							StartCoroutine(
								Singleton<SoundManager>.I.LoadAsyncVoice(
									friendInfo.card.cardId,
									vt,
									(a) =>
									{
									Singleton<SoundManager>.I.PlayVoice(friendInfo.card.cardId, vt);
									}
								)
							);						
						}
						
						Singleton<GlobalDataManager>.I.m_HelperInfo = item.m_FriendInfo as HelperInfo;
						ChangePlace(Place.Deck);
					};
				
			
				}else if(Singleton<GlobalDataManager>.I.m_CurrentQuest.IsEnableNoHelper)
				{
					var aDispType = UI_FriendListItem.DispType.NOBODY;
					friendListItem.CreateItem(null,aDispType);
					friendListItem.m_OnButton = (item) =>
					{
						Singleton<GlobalDataManager>.I.m_HelperInfo = null;
						ChangePlace(Place.Deck);
					};
				}
				
				// The row background triggers the same handler as its button.
				friendListItem.m_OnButtonBG = friendListItem.m_OnButton;
				
				if(friendListItem.Icon != null)
				{
					friendListItem.Icon.m_OnClick = (icon) =>
					{
						friendListItem.OnShowDetail(icon);
					};
				}

				m_FriendInfo.m_FriendListItems.Add(friendListItem);	
			}
		};
		
		//クエスト詳細画面への遷移が完了した時に呼ばれるアクション
		Action onCompleteToFriend = delegate ()
		{
			foreach(UI_QuestListItem item in m_LocationInfo.m_QuestListItems)
			{
				Destroy(item.gameObject);
			}
			m_LocationInfo.m_QuestListItems.Clear();
			
			TutorialFriendTalkEvent();
			TutorialFriendFinger();
			SetOverAll(false);
			ForceRefresh();
		};
		
		//アイテム画面へ遷移開始した時に呼ばれるアクション
		Action onStartToDeck = delegate ()
		{
			SetOverAll(true);
			
			m_CommonBG.SetActive(true);
			m_PlaceFriend.SetActive(false);
			m_PlaceDeck.SetActive(true);
			
			m_DeckInfo.ShowQuestInfo();
			m_DeckInfo.SetQuestInfo(m_CurrentQuestCode);
			
			//前回所持ユニットの消去
			if(m_DeckInfo.m_DeckListItems.Count > 0)
			{
				foreach(UI_DeckListItem item in m_DeckInfo.m_DeckListItems)
				{
					item.gameObject.SetActive(false);
					item.transform.parent = null;
					
					Destroy(item.gameObject);
				}
				m_DeckInfo.m_DeckListItems.Clear();

				// Returning from deck edit, the scroll view is shifted by minus its current x
				// offset so the list returns to x=0. This relies on m_CurrentPlace still holding
				// DeckEdit here.
				if (m_CurrentPlace == Place.DeckEdit)
				{
					Vector3 position = m_DeckInfo.m_DeckList.transform.localPosition;
					position.x = -position.x;
					position.y = 0;
					position.z = 0;

					m_DeckInfo.m_DeckList.GetComponent<UIScrollView>().MoveRelative(position);
				}
			}
			
			//所持ユニット追加
			foreach (var data in Singleton<GlobalDataManager>.I.m_Player.decks.Select((v, i) => new { v, i }))
			{
				UI_DeckListItem item = null;

				if (data.i >= m_DeckInfo.m_DeckListItems.Count) {
					GameObject itemObj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_DeckListItem")) as GameObject;
					itemObj.name = "UI_DeckListItem" + data.i;
					itemObj.transform.parent = m_DeckInfo.m_DeckList.transform;
					itemObj.transform.localScale = Vector3.one;
					// Example: with deckNo 2, deck 0 sits at x=-1440, deck 1 at -720, and deck 2
					// at 0. That deck is then also centred through OnCenterOfChild.
					itemObj.transform.localPosition = Vector3.right * 720f * (data.i - Singleton<GlobalDataManager>.I.m_Player.status.deckNo);

					item = itemObj.GetComponent<UI_DeckListItem>();
					m_DeckInfo.m_DeckListItems.Add(item);
				}else{
					item = m_DeckInfo.m_DeckListItems[data.i];
				}
				
				item.Open(data.i, data.v, Singleton<GlobalDataManager>.I.m_HelperInfo, m_PlaceDeck);
				item.m_ClickToEditDeck = true;

				if (data.i == Singleton<GlobalDataManager>.I.m_Player.status.deckNo)
				{
					OnCenterOfChild(item.gameObject);
				}
			}
		};
		
		//アイテム画面への遷移が完了した時に呼ばれるアクション
		Action onCompleteToDeck = delegate ()
		{
			TutorialDeckTalkEvent();
			TutorialDeckFinger();
			SetOverAll(false);
			ForceRefresh();
		};
		
		//コープ画面へ遷移開始した時に呼ばれるアクション
		Action onStartToCoop = delegate ()
		{
			SetOverAll(true);
			
			m_CommonBG.SetActive(true);
			m_PlaceEventSelect.SetActive(false);
			m_PlaceFriend.SetActive(false);
			m_PlaceSearchNum.SetActive(false);
			m_PlaceCoop.SetActive(true);
			
			m_CoopInfo.ShowQuestInfo();
			m_CoopInfo.SetQuestInfo(m_CurrentQuestCode);
			
			m_CoopInfo.OnLeaveRoom = () =>
			{
				if(Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.PointEvent) {
					Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area, true);
				}else{
					ChangePlace(Place.Map);
				}
			};
		};
		
		//コープ画面への遷移が完了した時に呼ばれるアクション
		Action onCompleteToCoop = delegate ()
		{
			SetOverAll(false);
			// m_CoopInfo.Open() runs only after the overlay is released and the view is refreshed.
			ForceRefresh();
			m_CoopInfo.Open();
		};
		
		//三桁招待画面へ遷移開始した時に呼ばれるアクション
		Action onStartToSearchNum = delegate ()
		{
			if(null != m_MapInfo.m_EventBanner)
			{
				m_MapInfo.m_EventBanner.SetEnable(false);
			}

			if(null != m_MapInfo.m_rechargeBanner )
			{
				m_MapInfo.m_rechargeBanner.SetEnable(false);
			}

			m_PlaceSearchNum.SetActive(true);
			
			Singleton<CoopManager>.I.Clear();
			Singleton<CoopManager>.I.gameType = CoopManager.GameType.Single2p;
			
			var message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CAMP_COOP_APPLY);
			var coopCode = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CAMP_COOP_QUESTCODE);
			
			m_SearchNumInfo.m_SearchNum.Owner = null;
			m_SearchNumInfo.m_SearchNum.Open(5, -1, message,
			                                 () =>
			                                 {
				m_SearchNumInfo.OnJoin();
				m_CurrentQuestCode = coopCode;
				
				// The joined room's location is applied before it becomes the current quest and
				// location.
				SetCoopLocation(Singleton<CoopManager>.I.RoomInfo.locationInfo);
				
				Singleton<GlobalDataManager>.I.m_CurrentQuest = Singleton<CoopManager>.I.RoomInfo.questInfo;
				Singleton<GlobalDataManager>.I.m_CurrentLocation = Singleton<CoopManager>.I.RoomInfo.locationInfo;
				
				ChangePlace(Place.Coop);
			},
			                                 () =>
			                                 {
				m_SearchNumInfo.OnBack();
				ChangePlace(Place.Map);
			});
			
			// The overlay is set after Open here, and it is released by onCompleteToSearchNum.
			SetOverAll(true);
		};
		
		//三桁招待画面への遷移が完了した時に呼ばれるアクション
		Action onCompleteToSearchNum = delegate ()
		{
			SetOverAll(false);
			ForceRefresh();
			
			m_PlaceLocation.SetActive(false);
		};
		
		//区切り線移動Vector
		Vector3 commonBG = m_CommonBG.transform.localPosition;
		Vector3 deckBG = m_PlaceDeck.transform.localPosition;
		Action onStartToDeckEdit = delegate ()
		{
			SetOverAll(true);
		};
		
		Action onCompleteToDeckEdit = delegate ()
		{
			TutorialDeckTalkEvent();
			TutorialDeckFinger();
			SetOverAll(false);
			ForceRefresh();
		};

		// Acts only when the player's VIP level differs from the level recorded when event select
		// opened. It then slides the list away and, outside the PointEvent scene, requests the
		// event quest list again. Updating the stored level makes repeat notifications at the same
		// level do nothing.
		RefreshEventSelect = delegate ()
		{
			if (Singleton<GlobalDataManager>.I.m_Player.status.vipLevel != vipLevelBeforeRefresh)
			{
				m_EventSelectInfo.AnimateToBackward(delegate ()
				{
					m_PlaceEventSelect.SetActive(false);
					m_CommonBG.SetActive(false);

					if (Singleton<OutGameManager>.I.GetCurrentScene() != OutGameManager.Scene.PointEvent)
					{
						RequestEventQuestList();
					}
				});

				vipLevelBeforeRefresh = Singleton<GlobalDataManager>.I.m_Player.status.vipLevel;
			}
		};

		//指定場所へ遷移
		switch(place) {
			// The exit animation depends on the place being left. Each path slides the old panel
			// out, slides the map in, re-enables the location tutorial fingers and then runs
			// onCompleteToMap. From any other place, the map completes at once.
			case Place.Map:
				{
					AreaNameChange();
					if(m_CurrentPlace == Place.Location)
					{
						m_CommonBG.SetActive(true);
						m_PlaceLocation.SetActive(true);
						
						m_LocationInfo.AnimateToBackward(delegate()
						                                 {
							m_PlaceLocation.SetActive(false);
							m_CommonBG.SetActive(false);
							
							m_MapInfo.AnimateFromForWard(delegate()
							                             {
								
								m_AreaLocations.ForEach(x => x.SetTutorialFingerEnable(true));
								
								
								onCompleteToMap();
							});
						});
					}
					else if(m_CurrentPlace == Place.EventSelect)
					{
						// Purchase watching belongs to event select, so it stops as soon as that
						// screen is left.
						removePurchaseWatch(RefreshEventSelect);

						m_CommonBG.SetActive(true);
						
						//animation reset
						UI_CommonBG bg = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
						// The shared background is reset to non-event mode with no link before the
						// slide, so it does not carry the event look back to the map.
						bg.Init();
						bg.SetCommonBGMode(false);
						bg.LinkUrl = string.Empty;

						m_PlaceEventSelect.SetActive(true);							
						m_EventSelectInfo.AnimateToBackward(delegate()
						                                    {
							m_PlaceEventSelect.SetActive(false);
							m_CommonBG.SetActive(false);
							
							m_MapInfo.AnimateFromForWard(delegate()
							                             {
								
								m_AreaLocations.ForEach(x => x.SetTutorialFingerEnable(true));
								
								
								onCompleteToMap();
							});
						});
					}
					else if(m_CurrentPlace == Place.SearchNum)
					{
						m_PlaceSearchNum.SetActive(true);
						m_SearchNumInfo.AnimateToForward(delegate ()
						                                 {
							m_PlaceSearchNum.SetActive(false);
							
							m_MapInfo.AnimateFromForWard(delegate()
							                             {
								
								m_AreaLocations.ForEach(x => x.SetTutorialFingerEnable(true));
								
								
								onCompleteToMap();
							});
						});
					}
					else if(m_CurrentPlace == Place.Coop)
					{
						m_PlaceCoop.SetActive(true);
						m_CoopInfo.AnimateToBackward(delegate ()
						                             {
							m_CoopInfo.Close();
							m_PlaceCoop.SetActive(false);
							m_CommonBG.SetActive(false);
							
							m_MapInfo.AnimateFromForWard(delegate()
							                             {
								
								m_AreaLocations.ForEach(x => x.SetTutorialFingerEnable(true));
								
								
								onCompleteToMap();
							});
						});
					}
					else
					{
						onCompleteToMap();
					}
					
					// The map is the only place that subscribes to pinch; every other case in this
					// switch unsubscribes.
					Gesture.onPinchE += OnPinch;
				}
				break;
				#region Event Select
			case Place.EventSelect:
				{
					// From the map, the banners and location fingers are hidden and the map slides
					// forward. Inside that callback the background is switched to event mode, the
					// list is rebuilt, and it slides in from behind.
					if (m_CurrentPlace == Place.Map)
					{
						if(null != m_MapInfo.m_EventBanner)
						{
							m_MapInfo.m_EventBanner.SetEnable(false);
						}

						if(null != m_MapInfo.m_rechargeBanner )
						{
							m_MapInfo.m_rechargeBanner.SetEnable(false);
						}

						SetOverAll(true);
						m_PlaceEventSelect.SetActive(false);
						m_CommonBG.SetActive(false);
						
						m_AreaLocations.ForEach(x => x.SetTutorialFingerEnable(false));
						
						m_MapInfo.AnimateToForWard(delegate ()
						                           {
							m_CommonBG.SetActive(true);
							
							UI_CommonBG bg = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
							bg.Init();
							bg.SetCommonBGMode(true);

							onStartToEventSelect();
							
							m_EventSelectInfo.AnimateFromBackWard(delegate ()
							                                      {
								resetEventSelectInfoPosition();
								
								onCompleteToEventSelect();
								SetOverAll(false);
							});
						});
					}
					else if (m_CurrentPlace == Place.Location)
					{
						// From a location, the list is rebuilt first, then the location slides
						// back. After a one-frame wait the background is re-initialised and the
						// event list slides in from the front.
						onStartToEventSelect();
						m_LocationInfo.AnimateToBackward(delegate ()
						                                 {
							StartCoroutine(WaitOneFrame(delegate ()
							                            {
								
								
								UI_CommonBG bg = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
								bg.Init();
								bg.SetCommonBGMode(true);
								
								m_EventSelectInfo.AnimateFromForward(delegate ()
								                                     {
									resetEventSelectInfoPosition();
									
									onCompleteToEventSelect();
								});
							}));
						});
					}
					else
					{
						// From any other place, event select is built and completed with no
						// animation.
						onStartToEventSelect();
						onCompleteToEventSelect();
					}
					
					Gesture.onPinchE -= OnPinch;
				}
				break;
				#endregion
				#region Location
			case Place.Location:
				{
					// From the map, the location panel stays hidden until the
					// WaitLocationTextureLoad coroutine calls back. Only then are the panel,
					// background and window shown, and the panel animates in.
					if (m_CurrentPlace == Place.Map)
					{
						if(null != m_MapInfo.m_EventBanner)
						{
							m_MapInfo.m_EventBanner.SetEnable(false);
						}
						
						if(null != m_MapInfo.m_rechargeBanner )
						{
							m_MapInfo.m_rechargeBanner.SetEnable(false);
						}

						SetOverAll(true);
						m_PlaceLocation.SetActive(false);
						m_CommonBG.SetActive(false);
						m_LocationInfo.m_WindowImage.SetActive(false);
						
						m_AreaLocations.ForEach(x => x.SetTutorialFingerEnable(false));
						
						if(null != m_FingerObjLocation)
						{
							Destroy(m_FingerObjLocation);
							m_FingerObjLocation = null;
						}
						
						m_MapInfo.AnimateToForWard(delegate ()
						                           {
							onStartToLocation();
							m_PlaceLocation.SetActive(false);
							
							StartCoroutine(WaitLocationTextureLoad(delegate ()
							                                       {
								
								m_PlaceLocation.SetActive(true);
								m_CommonBG.SetActive(true);
								m_LocationInfo.m_WindowImage.SetActive(true);

								UI_CommonBG bg = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
								bg.Init();
								// Height is zeroed and the link cleared before
								// AnimateFromBackWard, which receives true on this path and false
								// on the event-select path.
								bg.Height = 0;
								bg.LinkUrl = string.Empty;

								m_LocationInfo.AnimateFromBackWard(delegate ()
								                                   {
									//ロケーション画面への遷移が完了した時に呼ばれるアクション
									onCompleteToLocation();
								}, true);
							}));
						});
					}
					else if (m_CurrentPlace == Place.EventSelect)
					{
						// イベント選択タブ
						removePurchaseWatch(RefreshEventSelect);

						// Run either at once or after the event background has loaded. This way
						// onStartToLocation sees preloadedEventBg already set and uses it instead
						// of starting a second load.
						Action onCompletePreloadEventBg = delegate() {
							m_PlaceLocation.SetActive(false);


							m_AreaLocations.ForEach(x => x.SetTutorialFingerEnable(false));

							m_EventSelectInfo.AnimateToForward(delegate()
							{
								StartCoroutine(WaitOneFrame(delegate ()
								{
									// 生成前にリバースアニメ用画像設定更新
									UI_CommonBG bg = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
									bg.Init();
									bg.SetCommonBGMode(false);

									onStartToLocation();

									StartCoroutine(WaitLocationTextureLoad(delegate ()
									{
										bool showBattleTimes = false;
										// The battle counter is shown only for event locations
										// with a nonzero daily limit. For example, a limit of 5
										// with 2 used displays Times(5, 2); any other location
										// hides the counter.
										if (Singleton<GlobalDataManager>.I.m_CurrentLocation is LocationEventModel.Param)
										{
											LocationEventModel.Param param
												= Singleton<GlobalDataManager>.I.m_CurrentLocation as LocationEventModel.Param;
											if (param != null
												&& param.dailyBattleTimes != 0)
											{
												m_BattleTimes.Times(param.dailyBattleTimes, param.userUsedBattleTimes);
												showBattleTimes = true;
											}
										}
										m_BattleTimes.gameObject.SetActive(showBattleTimes);

										m_PlaceLocation.SetActive(true);
										m_CommonBG.SetActive(true);
										m_LocationInfo.m_WindowImage.SetActive(true);

										m_LocationInfo.AnimateFromBackWard(delegate ()
										{
											//ロケーション画面への遷移が完了した時に呼ばれるアクション
											onCompleteToLocation();
										}, false);
									}));
								}));
							});
						};

						SetOverAll(true);

						// Event images are loaded before the event list slides away.
						// preloadedEventBg is assigned before the callback runs, because
						// onStartToLocation reads it.
						if(Singleton<GlobalDataManager>.I.m_CurrentLocation.IsEventBgImage())
						{							
							Singleton<ResourceManager>.I.LoadAsyncRequest(
												Singleton<GlobalDataManager>.I.m_CurrentLocation.GetImageAssetPath(),
												this, 
												asset => {
													// [ジムの特仕様]
													// ジムのトップは現在表示中の画像をクエスト側リバースで使用するので
													// 生成前に画像を差し替える
													// クエスト用背景画像差し替え前にプリロード背景画像が破棄されないようにしている
													preloadedEventBg = asset.asset as Texture;

													onCompletePreloadEventBg();
											},
											true, false, true);
						}
						else
						{
							onCompletePreloadEventBg();
						}

					}
					else if (m_CurrentPlace == Place.Friend)
					{
						// サポート選択タブ

						onStartToLocation();
												
						m_PlaceFriend.SetActive(true);
						m_PlaceLocation.SetActive(false);
						
						DisplayBattleTimes();
						
						m_FriendInfo.AnimateToBackward(delegate ()
						                               {
							m_PlaceFriend.SetActive(false);
							m_PlaceLocation.SetActive(true);
							
							m_LocationInfo.AnimateFromForward(delegate ()
							                                  {
								// After sliding in from the front, the back and detail buttons
								// return to their stored positions. The name and every quest row
								// have their x reset to 0, and both background heights return to
								// CommonBGHeight.
								m_LocationInfo.m_BtnBack.transform.localPosition = m_LocationInfo.m_BtnBackPos;
								m_LocationInfo.m_BtnDetail.transform.localPosition = m_LocationInfo.m_BtnDetailPos;
								
								Vector3 td = m_LocationInfo.m_LocationName.transform.localPosition;
								td.x = 0f;
								m_LocationInfo.m_LocationName.transform.localPosition = td;
								
								foreach(UI_QuestListItem item in m_LocationInfo.m_QuestListItems)
								{
									Vector3 itemMove = item.transform.localPosition;
									itemMove.x = 0f;
									item.transform.localPosition = itemMove;
								}
								
								UI_CommonBG bg = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
								bg.Height = m_LocationInfo.CommonBGHeight;
								bg.HeightLocationImg = m_LocationInfo.CommonBGHeight;
								
								//ロケーション画面への遷移が完了した時に呼ばれるアクション
								onCompleteToLocation();
							});
						});
					
					}else {
						// From any other place, the background is re-initialised and the location
						// is built and completed with no animation.
						UI_CommonBG bg = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
						bg.Init();
						onStartToLocation();
						onCompleteToLocation();
					}
					Gesture.onPinchE -= OnPinch;
				}
				break;
				#endregion
				#region Friend
			case Place.Friend:
				{
					// The helper list is rebuilt before the branch runs, so every path below
					// animates the new rows.
					onStartToFriend();
					if (m_CurrentPlace == Place.Location)
					{
						m_PlaceLocation.SetActive(true);
						m_PlaceFriend.SetActive(false);
						if(null != m_FingerObjFriend)
						{
							Destroy(m_FingerObjFriend);
							m_FingerObjFriend = null;
						}
						
						m_LocationInfo.AnimateToForward(delegate ()
						                                {
							m_PlaceFriend.SetActive(true);
							m_PlaceLocation.SetActive(false);
							
							m_FriendInfo.AnimateFromBackWard(delegate ()
							                                 {
								onCompleteToFriend();
							});
						});
					}
					else if (m_CurrentPlace == Place.Deck)
					{
						m_PlaceDeck.SetActive(true);
						m_PlaceFriend.SetActive(false);
						
						m_DeckInfo.AnimateToBackward(delegate ()
						                             {
							m_PlaceDeck.SetActive(false);
							m_PlaceFriend.SetActive(true);
							
							m_FriendInfo.AnimateFromForward(delegate ()
							                                {
								// As on the location path, the stored back-button position, an x
								// of 0 for the name and each row, and the background heights are
								// restored after the panel slides in.
								m_FriendInfo.m_BtnBack.transform.localPosition = m_FriendInfo.m_BtnBackPos;
								
								Vector3 td = m_FriendInfo.m_LocationName.transform.localPosition;
								td.x = 0f;
								m_FriendInfo.m_LocationName.transform.localPosition = td;
								
								foreach(UI_FriendListItem item in m_FriendInfo.m_FriendListItems)
								{
									Vector3 itemMove = item.transform.localPosition;
									itemMove.x = 0f;
									item.transform.localPosition = itemMove;
								}
								
								UI_CommonBG bg = m_FriendInfo.CommonBG.GetComponent<UI_CommonBG>();
								bg.Height = m_FriendInfo.CommonBGHeight;
								bg.HeightLocationImg = m_FriendInfo.CommonBGHeight;
								
								onCompleteToFriend();
							});
						});
					}
					else if (m_CurrentPlace == Place.Coop)
					{
						m_PlaceCoop.SetActive(true);
						m_PlaceFriend.SetActive(false);
						
						m_CoopInfo.AnimateToBackward(delegate ()
						                             {
							m_CoopInfo.Close();
							m_PlaceCoop.SetActive(false);
							m_PlaceFriend.SetActive(true);
							
							m_FriendInfo.AnimateFromForward(delegate ()
							                                {
								m_FriendInfo.m_BtnBack.transform.localPosition = m_FriendInfo.m_BtnBackPos;
								
								Vector3 td = m_FriendInfo.m_LocationName.transform.localPosition;
								td.x = 0f;
								m_FriendInfo.m_LocationName.transform.localPosition = td;
								
								foreach(UI_FriendListItem item in m_FriendInfo.m_FriendListItems)
								{
									Vector3 itemMove = item.transform.localPosition;
									itemMove.x = 0f;
									item.transform.localPosition = itemMove;
								}
								
								UI_CommonBG bg = m_FriendInfo.CommonBG.GetComponent<UI_CommonBG>();
								bg.Height = m_FriendInfo.CommonBGHeight;
								bg.HeightLocationImg = m_FriendInfo.CommonBGHeight;
								onCompleteToFriend();
							});
						});
					}
					else
					{
						onCompleteToFriend();
					}
					Gesture.onPinchE -= OnPinch;
				}
				break;
				#endregion
				#region Deck
			case Place.Deck:
				{
					// The deck rows are built before any animation. From deck edit, the reuse path
					// inside onStartToDeck sees DeckEdit as the current place.
					onStartToDeck();
					if (m_CurrentPlace == Place.Friend)
					{
						m_PlaceFriend.SetActive(true);
						m_PlaceDeck.SetActive(false);
						
						m_FriendInfo.AnimateToForward(delegate ()
						                              {
							m_PlaceFriend.SetActive(false);
							m_PlaceDeck.SetActive(true);
							
							m_DeckInfo.AnimateFromBackWard(delegate ()
							                               {
								onCompleteToDeck();
							});
						});
					}
					else if (m_CurrentPlace == Place.DeckEdit)
					{
						// Leaving deck edit, the menu is shown again and the background and deck
						// tween back to y=0 over 0.4 × m_EaseTimeTitleOut. onCompleteToDeck is
						// fired by the deck tween.
						Singleton<OutGameManager>.I.Menu.gameObject.SetActive(true);
						m_CommonBG.SetActive(true);
						Action PlaceMoveEndAction = delegate ()
						{
							m_CommonBG.SetActive(true);
						};
						iTween.MoveTo(m_CommonBG, iTween.Hash("y", 0,
						                                      "islocal",true,
						                                      "time",m_LocationInfo.m_EaseTimeTitleOut * 0.4f,
						                                      "easetype",m_LocationInfo.m_EaseTypeTitleIn,
						                                      "oncomplete",PlaceMoveEndAction));
						
						m_PlaceDeck.SetActive(true);
						iTween.MoveTo(m_PlaceDeck, iTween.Hash("y", 0,
						                                       "islocal",true,
						                                       "time",m_LocationInfo.m_EaseTimeTitleOut * 0.4f,
						                                       "easetype",m_LocationInfo.m_EaseTypeTitleIn,
						                                       "oncomplete",onCompleteToDeck));
					}
					else
					{
						onCompleteToDeck();
					}
					
					Gesture.onPinchE -= OnPinch;
				}
				break;
				#endregion
				#region DeckEdit
			case Place.DeckEdit:
				{
					onStartToDeckEdit();
					if (m_CurrentPlace == Place.Deck)
					{						
						m_PlaceDeck.SetActive(true);
						
						Action DeckMoveSlideAway = delegate ()
						{
							m_CommonBG.SetActive(false);
						};
						
						// Entering deck edit, the background tweens up to y=700 and is then
						// hidden. At the same time the deck tweens down to y=-1900, and the edit
						// list opens only once that tween finishes.
						iTween.MoveTo(m_CommonBG, iTween.Hash("y", 700,
						                                      "islocal",true,
						                                      "time",m_LocationInfo.m_EaseTimeTitleOut * 0.4f,
						                                      "easetype",m_LocationInfo.m_EaseTypeTitleOut,
						                                      "oncomplete",DeckMoveSlideAway));
						
						Action PlaceMoveEndAction = delegate ()
						{
							// The deck back-button key binding is disabled while the edit list is
							// open. It is enabled again when the list reports its result, just
							// before RequestDeckUpdate.
							UIKeyBinding aReturnPlace = null;
							
							Transform aTransform = transform.Find("Anchor (Deck)/Window List/WindowListBG/Panel Front/Button (btn_back) Deck");
							if(aTransform != null)
							{
								aReturnPlace = aTransform.gameObject.GetComponent<UIKeyBinding>();
								if(aReturnPlace != null)
								{
									aReturnPlace.enabled = false;
								}
							}
							
							GameObject UnitEditListObj = Instantiate(Resources.Load("Resources_CN/UI/Prefabs/UI_UnitEditListWithAnime")) as GameObject;
							UnitEditListObj.transform.parent = current_ui_area.gameObject.transform;
							// The edit list is given a depth one above the map's BlurRT texture,
							// so it draws over the blurred map.
							int newDepth = current_ui_area.GetPlaceMap().transform.FindChild("Anchor (2D)/BlurRT").GetComponent<UITexture>().depth;
							UI_Common.RecursivelyDepth(UnitEditListObj.gameObject, newDepth+1);
							UnitEditListObj.transform.localScale = Vector3.one;
							UnitEditListObj.transform.localPosition = Vector3.zero;
							
							UI_UnitEditListWithAnime editList = UnitEditListObj.GetComponent<UI_UnitEditListWithAnime>();
							editList.Open(m_UnitsEditing, m_AllUnits, delegate (UnitModel.Param based, UnitModel.Param[] units)
							              {
								if(aReturnPlace != null)
								{
									aReturnPlace.enabled = true;
								}
								
								RequestDeckUpdate(UnitEditListObj, units);
							});
							
							onCompleteToDeckEdit();
						};

						iTween.MoveTo(m_PlaceDeck, iTween.Hash("y", -1900,
						                                       "islocal", true,
						                                       "time",m_LocationInfo.m_EaseTimeTitleOut * 0.4f,
						                                       "easetype",m_LocationInfo.m_EaseTypeTitleOut,
						                                       "oncomplete",PlaceMoveEndAction));
					}
					else
					{
						
						onCompleteToDeckEdit();
					}
					
					Gesture.onPinchE -= OnPinch;
				}
				break;
				#endregion
				#region Coop
			case Place.Coop:
				// Co-op settings come from this screen's event mode and the saved difficulty when
				// arriving from the helper list. When arriving from room-number entry, they come
				// from the joined room's lobby. From any other place the previous values are kept.
				if (m_CurrentPlace == Place.Friend)
				{
					m_CoopInfo.isEventQuests = m_IsEventMode;
					m_CoopInfo.questDifficultyValue = Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue;
				}
				else if(m_CurrentPlace == Place.SearchNum)
				{
					m_CoopInfo.isEventQuests = Singleton<CoopManager>.I.RoomInfo.userLobby.isEvent;
					m_CoopInfo.questDifficultyValue = Singleton<CoopManager>.I.RoomInfo.userLobby.hard;
				}
				
				onStartToCoop();
				if (m_CurrentPlace == Place.Friend)
				{
					m_PlaceFriend.SetActive(true);
					m_PlaceCoop.SetActive(false);
					
					m_FriendInfo.AnimateToForward(delegate ()
					                              {
						m_PlaceFriend.SetActive(false);
						m_PlaceCoop.SetActive(true);
						
						m_CoopInfo.AnimateFromBackWard(delegate ()
						                               {
							onCompleteToCoop();
						});
					});
				}
				else
				{
					onCompleteToCoop();
				}
				
				Gesture.onPinchE -= OnPinch;
				break;
				#endregion
				#region SearchNum
			case Place.SearchNum:
				
				// The event list and background are hidden before the map slides forward.
				// Room-number entry is then built inside that callback and animated in.
				m_PlaceEventSelect.SetActive(false);
				m_CommonBG.SetActive(false);
				
				m_MapInfo.AnimateToForWard(delegate ()
				                           {
					
					onStartToSearchNum();
					m_SearchNumInfo.AnimateToBackWard(delegate ()
					                                  {
						onCompleteToSearchNum();
					});
				});
				
				Gesture.onPinchE -= OnPinch;
				break;
				#endregion
		}
		
		// Stored only after all the synchronous start work. Callbacks still running from this or
		// an earlier transition read the new value.
		m_CurrentPlace = place;
	}
	#endregion ChangePlace
}
