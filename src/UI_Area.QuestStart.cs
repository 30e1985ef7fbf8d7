/*
 * Starts quests from the area screen and routes its button presses. OnButton switches on the
 * pressed GameObject's name to change place, forward coop actions, or build a quest-generate
 * request. RequestQuestGenerate first checks startup data, then sends that request. On success it
 * writes the deck, the generated quest and the event flags into global data and moves to the
 * in-game scene. On each error it opens a dialog that leads to another scene or retries.
 * SendTalkReadModel reports a read talk, shows any reward, then runs the caller's callback; the
 * remaining helpers bind event banner links, show the battle-times counter and reset layout.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using App;
using App.Network;

public partial class UI_Area : UIController {

	//
	// メソッド.
	//

	protected virtual void RequestQuestGenerate(QuestGenerateModel.RequestSendForm sendParam)
	{
		// Blocks further touches while the checks and the request run. Only the success branch and
		// the No answers of the restriction and retry dialogs lower it again; the other error
		// branches change scene with it still raised.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		// The generate request is sent only when the startup-data check reports valid; otherwise
		// the callback returns at once.
		RequestCheckStartupData((bool isValid) =>
			{
				if (!isValid) return;

				// Shared by the error branches that build their dialog text from message keys.
				string msg = string.Empty;
				Singleton<NetworkManager>.I.Request<QuestGenerateModel.RequestSendForm, QuestGenerateModel>(QuestGenerateModel.addres, sendParam, (QuestGenerateModel ret) =>
					{
						switch (ret.Error)
						{
						case Error.None:
							{
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
								SetOverAll(true);

								// Copies the deck the player confirmed on the deck screen into
								// player status before leaving the scene.
								Singleton<GlobalDataManager>.I.m_Player.status.deckNo = m_DeckInfo.m_CurrentDeckNo; 

								Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest = ret.result;
								Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastQuestEvent = m_IsEventMode;
								Singleton<GlobalDataManager>.I.m_CommonSaveData.enableLastEventResume = m_IsEventMode;
								// The point-event flag is true only when guildevent is exactly 1.
								// Any other value, including the default, stores false.
								Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastPointQuestEvent = (sendParam.guildevent == 1);

								// クエスト開始Jingle.
								Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Missionstart, false);
								Singleton<SoundManager>.I.StopBGM(0.0f);

								// 協力プレイ情報クリア.
								Singleton<CoopManager>.I.Clear();

								// サーチフラグを折っておく.
								Singleton<GlobalDataManager>.I.isExploreQuest = false;

								// The scene change comes last, after every global field above has
								// been written, the jingle started and coop data cleared.
								Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.GoToInGame, true);
							} break;
						// The server error itself is shown. On close, an event area is swapped
						// back with SetCurrentAreaFromPost, then the Area scene reloads.
						case Error.ERR_QUEST_NOT_OPEN:
							{
								Singleton<UIManager>.I.CommonUI.OpenDialog(
									Dialog.Type.OK,
									ret.Error,
									(Dialog.Result sel) =>
									{
										if (Singleton<GlobalDataManager>.I.m_CurrentArea.IsEvent)
										{
											Singleton<GlobalDataManager>.I.SetCurrentAreaFromPost();
										}
										SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
									}
								);
							} break;
						// Cost, weapon and accessory overflow errors each show their own message
						// and send the player to the Inn scene.
						case Error.ERR_QUEST_COST_OVER:
							{
								msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_COST_OVER);
								Singleton<UIManager>.I.CommonUI.OpenDialog(
									Dialog.Type.OK,
									msg,
									(Dialog.Result sel) =>
									{
										SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
									}
								);

							} break;
						case Error.ERR_QUEST_WEAPON_OVER:
							{
								msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_WEAPON_OVER);
								Singleton<UIManager>.I.CommonUI.OpenDialog(
									Dialog.Type.OK,
									msg,
									(Dialog.Result sel) =>
									{
										SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
									}
								);
							} break;
						// Uses the quest's restriction text in a formatted message when it is
						// present and non-empty, otherwise the generic message, then appends the
						// deck-change prompt.
						case Error.ERR_QUEST_RESTRICT_VIOLATE:
							{
								QuestModel.Param quest = Singleton<GlobalDataManager>.I.m_CurrentQuest;
								if (quest.restrict != null && !string.IsNullOrEmpty(quest.restrict.text))
								{
									msg = string.Format(
										Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE_TEXT), quest.restrict.text);
								}
								else
								{
									msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE);
								}
								msg += "\n\n" + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONFIRM_DECK_CHANGE);
								// デッキ選択シーンへ
								Singleton<UIManager>.I.CommonUI.OpenDialog(
									Dialog.Type.YesNo,
									msg,
									(Dialog.Result sel) =>
									{
										// Yes goes to the Inn to change the deck. No only lowers
										// the collider, so the player stays on the current screen.
										if (sel == Dialog.Result.Yes)
										{
											SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
										}
										else
										{
											Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
										}
									}
								);
							} break;
						case Error.ERR_QUEST_ACCESSORY_OVER:
							{
								msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_ACCESSORY_OVER);
								Singleton<UIManager>.I.CommonUI.OpenDialog(
									Dialog.Type.OK,
									msg,
									(Dialog.Result sel) =>
									{
										SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
									}
								);
							} break;
						// Raised when the event location's daily battle count is used up; it
						// returns to the Area scene.
						case Error.ERR_QUEST_EMPTY_EVENT_LOCATION_BATTLE_TIMES:
							{
								msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EVENT_BATTLE_TIMES_ZERO);
								Singleton<UIManager>.I.CommonUI.OpenDialog(
									Dialog.Type.OK,
									msg,
									(Dialog.Result sel) =>
									{
										SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
									}
								);
							} break;
						// For any unlisted error, Yes retries recursively with the same sendParam
						// and No goes to the Fatal scene.
						default:
							{
								Singleton<UIManager>.I.CommonUI.OpenDialog(
									Dialog.Type.YesNo,
									ret.Error,
									(Dialog.Result sel) =>
									{
										if (sel == Dialog.Result.Yes)
										{
											// The retry reuses the same form, including the quest
											// token created once in OnButton.
											RequestQuestGenerate(sendParam);
										}
										else
										{
											Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

											SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
										}
									}
								);
							} break;
						}
					}
				);
			}
		);
	}

	/// <summary>
	/// 自分(ヘルパー)の情報が更新された場合のヘルパー一覧更新処理.
	/// </summary>
	private void ChangeHelperInfo()
	{
		// Returns without change when the friend panel or its item list is missing.
		if (m_FriendInfo == null) return;
		if (m_FriendInfo.m_FriendListItems == null) return;

		foreach (UI_FriendListItem item in m_FriendInfo.m_FriendListItems)
		{
			item.ChangeInfoType();
		}
	}

	/// <summary>
	/// Names must match the button GameObject names exactly. A name with no matching case does
	/// nothing.
	/// </summary>
	public virtual void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button Change Friend Info":
			{
				ChangeHelperInfo();
			} break;
		case "Location Image":
			{
				OpenLinkLocationImage();
			} break;
		case "Button (btn_back) Map":
			{
				Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.World, true);
			} break;
		case "Button (btn_back) EventExit":
			{
				// Restores the area from post data before reloading the Area scene, so leaving an
				// event does not keep the event area current.
				Singleton<GlobalDataManager>.I.SetCurrentAreaFromPost();
				Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area, true);
			} break;
		case "Button (btn_back) Location":
			{
				// 戻るボタンで帰る場所の判定.
				if (m_IsEventMode)
				{
					ChangePlace(Place.EventSelect);
				}
				else
				{
					ChangePlace(Place.Map);
				}
			} break;
		case "Button (btn_back) Friend":
			{
				ChangePlace(Place.Location);
			} break;
		case "Button (btn_back) EventSelect":
			{
				ChangePlace(Place.Map);
			} break;
		case "Button (btn_coop_no)":
			{
				bool IsBackToPrev = false;
				// OnCancel reports through the out flag whether the screen should be left. When it
				// should, a room owner returns to Friend and anyone else to Map.
				m_CoopInfo.OnCancel(out IsBackToPrev);
				if (IsBackToPrev == true)
				{
					if (Singleton<CoopManager>.I.IsRoomOwner() == true)
					{
						ChangePlace(Place.Friend);
					}
					else
					{
						ChangePlace(Place.Map);
					}
				}
			} break;
		case "Coop QuestInfo":
			{
				m_CoopInfo.ShowQuestDetail();
			} break;
		case "Coop QuestInfo Detail":
			{
				m_CoopInfo.ShowQuestInfo();
			} break;
		case "Button (btn_back) Deck":
			{
				Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
				// Saves the selected deck number first and changes to Friend only when that save
				// succeeds.
				RequestDeckNoUpdate((bool isSuccess)=>
					{
						if (isSuccess == true)
						{
							ChangePlace(Place.Friend);
						}
					}
				);
			} break;
		case "Button (btn_challenge) Deck":
			{
				// During the character-change tutorial, a deck with fewer than two hand units, so
				// 0 or 1, shows a talk window instead of starting the quest.
				if (Singleton<GlobalDataManager>.I.m_Tutorial.IsInGameCharaChangeTutorial()
					&& Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.Count < 2)
				{
					// 戦略チュートリアルの場合、デッキに１名以下の場合は出発出来ない旨を表示
					UI_SimpleTalk talk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
					UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
					UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
					pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_AREA_CHANGE_WARN);
					pageInfo.SetCharacter(10400010);
					openInfo.m_PageInfos.Add(pageInfo);
					// The talk window is destroyed when it closes.
					talk.Open(openInfo, () => DestroySimpleTalk());
				}
				else
				{
					// A quest started here is marked as offline play before the request is built.
					Singleton<NetworkManager>.I.m_IsOnlineMode = false;

					QuestGenerateModel.RequestSendForm sendParam = new QuestGenerateModel.RequestSendForm();
					// A new quest token is created on each press. Retries inside
					// RequestQuestGenerate keep this one.
					sendParam.qt = QuestGenerateModel.CreateQuestToken();
					sendParam.qid = Singleton<GlobalDataManager>.I.m_CurrentQuest.questId;
					sendParam.did = m_DeckInfo.m_CurrentDeckNo;
					// With a helper, the user id, card id and weapon id are sent. Without one, all
					// three are sent as 0.
					if (Singleton<GlobalDataManager>.I.m_HelperInfo != null)
					{
						// ヘルパー指定.
						sendParam.fid = Singleton<GlobalDataManager>.I.m_HelperInfo.userInfo.id;
						sendParam.fcid = Singleton<GlobalDataManager>.I.m_HelperInfo.Unit.Card.cId;
						sendParam.fwid = Singleton<GlobalDataManager>.I.m_HelperInfo.Unit.Weapon.wId;
					}
					else
					{
						// ヘルパー指定無し.
						sendParam.fid = 0;
						sendParam.fcid = 0;
						sendParam.fwid = 0;
					}
					// Normalの場合は通常の難易度か高難易度を指定しない場合は通常の難易度とする。
					sendParam.hard = m_IsEventMode ? 0 : Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue;
					// クエスト開始リクエスト送信.
					RequestQuestGenerate(sendParam);
				}
			} break;
		case "Button (btn_coop_yes)":
			{
				m_CoopInfo.OnButton();
			} break;
		case "Button (btn_coop_invite)":
			{
				m_CoopInfo.OpenInviteToMulti();
			} break;
		case "Button (btn_change) Coop":
			{
				m_CoopInfo.ChangeParty();
			} break;
		case "Button Normal Location":
			{
				ChangeLocationDifficult(Difficult.Normal);
			} break;
		case "Button Hard Location":
			{
				ChangeLocationDifficult(Difficult.Hard);
			} break;
		case "Button Change Location":
			{
				// Requests the next view index, for example 0 becomes 1, and stores whatever
				// ChangeQuestViewMode returns in its place.
				m_LocationInfo.m_ShowParamIndex = ChangeQuestViewMode((m_LocationInfo.m_ShowParamIndex + 1));
			} break;
		case "DeckSelect QuestInfo":
			{
				m_DeckInfo.ShowQuestDetail();
			} break;
		case "DeckSelect QuestInfo Detail":
			{
				m_DeckInfo.ShowQuestInfo();
			} break;
		case "Button Coop":
			{
				ChangePlace(Place.SearchNum);
			} break;
		case "Button Explore":
			{
				// The Town scene is chosen only when both the explore-tutorial flag and the
				// town-tutorial flag are true; otherwise the Explore scene is loaded.
				if (Singleton<GlobalDataManager>.I.exploreTutorial && Singleton<GlobalDataManager>.I.EnableExploreTutorialTown)
				{
					Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Town, true);
				}
				else
				{
					Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Explore, true);
				}
			} break;
		}
	}

	#region Getter, Setter
	/// <summary>
	/// Read-only access to the place currently shown.
	/// </summary>
	public Place CurrentPlace{ get{ return m_CurrentPlace; } }
	#endregion

	/// <summary>
	/// 表示中ロケーションPrefab削除.
	/// </summary>
	protected void CleanUpLocationPrefab()
	{
		// 表示中ロケーションPrefabクリア.
		if (null != m_LocationInfo.LocationPrefabObject)
		{
			// The reference is nulled after Destroy so a second call skips this step.
			Destroy(m_LocationInfo.LocationPrefabObject);
			m_LocationInfo.LocationPrefabObject = null;
		}
		// Prefabのロード解除.
		if (!string.IsNullOrEmpty(m_LocationPrefabPath))
		{
			// Unloads with this controller as owner. Clearing the path afterwards keeps a repeated
			// call from unloading twice.
			Singleton<ResourceManager>.I.Unload(m_LocationPrefabPath, this);
			m_LocationPrefabPath = string.Empty;
		}
	}

	private void SendTalkReadModel(UI_QuestListTalkItem item, string talkName, bool hasSkiped, System.Action onComplete)
	{
		if (Singleton<OutGameManager>.I.ExtraMenu != null)
		{
			// Hides the extra menu before the request, passing false.
			Singleton<OutGameManager>.I.ExtraMenu.HideExtraMenu(false);
		}

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		TalkReadModel.RequestSendForm talkReadSendForm = new TalkReadModel.RequestSendForm();
		talkReadSendForm.qid = item.m_Quest.questId;
		// baType is 1 only when talkName equals the quest's after-talk event name; any other name
		// sends 0.
		talkReadSendForm.baType = item.m_Quest.afterTalkEventName == talkName ? 1 : 0;	// クエストクリア前会話の場合0
		talkReadSendForm.hard = m_IsEventMode ? 0 : Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue;

		// skipFlg sends 1 when the talk was skipped, 0 otherwise.
		talkReadSendForm.skipFlg = hasSkiped ? 1 : 0;

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<TalkReadModel.RequestSendForm, TalkReadModel>(TalkReadModel.addres, talkReadSendForm, 
			(TalkReadModel talkRead) =>
			{
				// Lowered on every response, before the result is examined.
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

				if (talkRead.Error == Error.None)
				{
					// When a reward exists, the map's own frontal collider blocks input until the
					// reward setup's callback fires. Only then is onComplete run.
					if (talkRead.result.reward.rewardType != RewardRarity.None)
					{
						m_MapInfo.m_FrontalCollider.gameObject.SetActive(true);
						Singleton<OutGameManager>.I.Menu.AreaTalkReadReward.SetupReward(talkRead.result,
							() =>
							{
								m_MapInfo.m_FrontalCollider.gameObject.SetActive(false);
								onComplete();
							}
						);
					}
					else
					{
						onComplete();
					}
				}
				else if (talkRead.Error == Error.ERR_QUEST_READED)
				{
					onComplete();
				}
				else
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.YesNo, 
						talkRead.Error,
						(Dialog.Result sel) =>
						{
							if (sel == Dialog.Result.Yes)
							{
								// Yes resends with identical arguments, so onComplete still runs
								// once the talk is finally accepted.
								SendTalkReadModel(item, talkName, hasSkiped, onComplete);
							}
							else
							{
								// エラー時はタイトルへ.
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						}
					);
				}
			}
		);
	}

	/// <summary>
	/// リンクURL文字列を指定
	/// </summary>
	private void SetLinkCommonBGNews(LocationEventModel.Param eventParam)
	{
		// A null event param is treated as an empty URL, which clears the background link.
		string newsUrl = eventParam != null ? eventParam.newsUrl : string.Empty;
		UI_CommonBG commonBG = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();

		if (!string.IsNullOrEmpty(newsUrl))
		{
			// The relative news path is appended to APP_HOST, and the result passes through
			// ReplaceUrl before it is stored on the background.
			string url = Singleton<NotificationManager>.I.ReplaceUrl(NetworkManager.APP_HOST + newsUrl);
			if (commonBG != null)
			{
				// When the background has no UI_CommonBG component, the link is simply not set.
				commonBG.LinkUrl = url;
			}
		}
		else
		{
			if (commonBG != null)
			{
				commonBG.LinkUrl = string.Empty;
			}
		}
	}

	/// <summary>
	/// リンクイベント画像がタッチされた際に、指定URLを開く処理を行う
	/// </summary>
	private void OpenLinkLocationImage()
	{
		// Opens NewsUrl, which SetLinkLocationImage fills. It returns silently when the panel is
		// missing or no URL is bound.
		if (m_EventSelectInfo == null)
		{
			return;
		}

		if (string.IsNullOrEmpty(m_EventSelectInfo.NewsUrl))
		{
			return;
		}

		// リンクバナークリック.
		Singleton<NotificationManager>.I.Open(m_EventSelectInfo.NewsUrl, null, false);
	}

	/// <summary>
	/// リンク画像が表示された場合のURL紐づけ
	/// </summary>
	private void SetLinkLocationImage(int index, string url)
	{
		if (m_EventSelectInfo == null)
		{
			return;
		}
		if (m_EventSelectInfo.m_ColliderAdvertiseBG == null)
		{
			return;
		}
		// Indexes at or beyond the collider count are ignored. For example, with 2 colliders,
		// index 2 returns.
		if (m_EventSelectInfo.m_ColliderAdvertiseBG.Count <= index)
		{
			return;
		}

		BoxCollider collider = m_EventSelectInfo.m_ColliderAdvertiseBG[index];
		if (collider != null)
		{
			// An empty URL disables the touch collider and leaves NewsUrl as it was.
			if (string.IsNullOrEmpty(url))
			{
				collider.enabled = false;
			}
			else
			{
				collider.enabled = true;
				// Non-empty URLs are made absolute with APP_HOST and passed through ReplaceUrl,
				// like the background link.
				m_EventSelectInfo.NewsUrl = Singleton<NotificationManager>.I.ReplaceUrl(NetworkManager.APP_HOST + url);
			}
		}
		else
		{
			// A missing collider clears NewsUrl, so OpenLinkLocationImage then does nothing.
			m_EventSelectInfo.NewsUrl = string.Empty;
		}
	}

	/// <summary>
	/// 挑戦可能回数の表示を行う
	/// </summary>
	private void DisplayBattleTimes()
	{
		// 一日の挑戦回数が設定されているか
		bool isOpenBattleTimes = false;
		// Only event locations show the counter. Any other location type leaves the flag false and
		// hides it.
		if (Singleton<GlobalDataManager>.I.m_CurrentLocation is LocationEventModel.Param)
		{	
			// クエスト情報取得
			LocationEventModel.Param currentLocation = Singleton<GlobalDataManager>.I.m_CurrentLocation as LocationEventModel.Param;
			// A daily limit of 0 means no limit is set, so the counter stays hidden.
			if (currentLocation != null && currentLocation.dailyBattleTimes != 0)
			{
				// Passes the daily limit and the number of battles already used.
				m_BattleTimes.Times(currentLocation.dailyBattleTimes, currentLocation.userUsedBattleTimes);
				isOpenBattleTimes = true;
			}
		}
		m_BattleTimes.gameObject.SetActive(isOpenBattleTimes);
	}

	/// <summary>
	/// EventSelectInfoの配置を再設定する
	/// </summary>
	private void resetEventSelectInfoPosition()
	{
		// モーションに失敗しているので以下対応
		m_EventSelectInfo.m_BtnBack.transform.localPosition = m_EventSelectInfo.m_BtnBackPos;

		// ロケーション名の配置設定
		Vector3 pos = m_EventSelectInfo.m_LocationName.transform.localPosition;
		// Only x is reset to 0; y and z keep their current values.
		pos.x = 0f;
		m_EventSelectInfo.m_LocationName.transform.localPosition = pos;

		// Each event location list item gets the same x reset as the location name.
		foreach (var item in m_EventSelectInfo.m_EventLocationListItems)
		{
			pos = item.transform.localPosition;
			pos.x = 0;
			item.transform.localPosition = pos;
		}
	}

	/// <summary>
	/// デッキ編集に移動する
	/// </summary>
	/// <param name="unitsEditing">編集対象の全ユニット</param>
	/// <param name="allUnits">編集対象のデッキに編成されたユニット</param>
	public void GotoDeckEdit(List<UnitModel.Param> unitsEditing, List<UnitModel.Param> allUnits, UI_DeckListItem currentDeckListItem)
	{
		// The lists and the current deck item are stored in fields before
		// ChangePlace(Place.DeckEdit) is called.
		m_UnitsEditing = unitsEditing;
		m_AllUnits = allUnits;
		m_CurrentDeckListItem = currentDeckListItem;
		ChangePlace(Place.DeckEdit);
	}
}
