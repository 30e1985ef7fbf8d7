/*
 * Shows the town quest list page by page, in either the unclaimed mode or the claimed-log mode,
 * and lets the player claim rewards. Open and the mode buttons go through SetupMissionList, which
 * resets the title and buttons and requests page 0. The list response stores the page's missions,
 * counts and page total, copies the quest flags into player status and saves them, then UpdateView
 * rebuilds the rows. Claims from a row or the Get All button reach the list-based
 * RequestGetTownMission; on success it reloads deck data, takes the new page state from the
 * response and rebuilds. On network errors a Yes/No dialog offers a retry, and No goes to the
 * Fatal scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Network;
using Message;
using App;

/// <summary>
/// 街クエストUI
/// </summary>
public class UI_TownMission : MonoBehaviour
{
	/// <summary>台紙</summary>
	[SerializeField] private GameObject dialogObject = null;

	/// <summary>未受け取り街クエストオブジェクト</summary>
	[SerializeField] private cTownMissionList m_MissionListNow = null;

	/// <summary>受け取り済み街クエストオブジェクト</summary>
	[SerializeField] private cTownMissionList m_MissionListLog = null;

	/// <summary>フッターオブジェクト</summary>
	[SerializeField] private GameObject m_ObjectFooter = null;
	
	/// <summary>受け取りタイトルスプライト</summary>
	[SerializeField] private UISprite titleSprite = null;
	/// <summary>受け取りタイトル文字</summary>
	[SerializeField] private UILabel titleLabel = null;
	/// <summary>受け取り件数</summary>
	[SerializeField] private UILabel countLabel = null;
	
	/// <summary>通信中ラベル</summary>
	[SerializeField] private UILabel m_LabelConnecting = null;
	/// <summary>該当なしラベル</summary>
	[SerializeField] private UILabel m_LabelNotFound = null;
	
	/// <summary>ページャ数ラベル</summary>
	[SerializeField] private UILabel m_LabelPage = null;
	/// <summary>ページャ全体数ラベル</summary>
	[SerializeField] private UILabel m_LabelPageTotal = null;
	
	/// <summary>受け取り済みログ警告ラベル</summary>
	[SerializeField] private UILabel m_LabelLogWorn = null;
	
	/// <summary>未受け取り一覧ボタン</summary>
	[SerializeField] private UIButton nowButton = null;
	/// <summary>受け取り済み一覧ボタン</summary>
	[SerializeField] private UIButton logButton = null;

	/// <summary>ページャボタン(次)</summary>
	[SerializeField] private UIButton m_ButtonPageP = null;
	/// <summary>ページャボタン(前)</summary>
	[SerializeField] private UIButton m_ButtonPageM = null;

	/// <summary>一括受け取りボタン</summary>
	[SerializeField] private UIButton m_ButtonGetAll = null;

	/// <summary>クローズ時に呼ばれます</summary>
	System.Action<bool> completeCallback = null;
	
	/// <summary>受け取りログ操作の場合はtrue</summary>
    bool m_isAchievedLog = false;
	
	/// <summary>ミッション総数</summary>
	int m_MissionNum = 0;
	
	/// <summary>ページ数</summary>
	int m_PageMaxImpl = 0;
	/// <summary>
	/// Never below 1, so a reply with pageNumMax 0 still shows a total of 1 and lets
	/// RequestTownMissionList clamp into the valid range 0..0.
	/// </summary>
	private int m_PageMax { get { return Mathf.Max(m_PageMaxImpl,1); } }
	
	/// <summary>現在ページ</summary>
	int m_PageNow = 0;
	
	/// <summary>一括受け取りが有効かどうか</summary>
	bool m_isEnableGetAll = false;

	/// <summary>
	/// Missions of the current page only; replaced by each successful list or claim response, and
	/// read by UpdateView and the Get All count.
	/// </summary>
	List<TownMissionModel.Param> m_Missions = new List<TownMissionModel.Param>();
	/// <summary>
	/// Rows made from m_Missions; they are destroyed and the list cleared before each rebuild and
	/// on each setup.
	/// </summary>
	List<UI_TownMissionListItem> m_MissionListItems = new List<UI_TownMissionListItem>(); // アイテムリスト

	/// <summary>
	/// オープンします
	/// </summary>
	/// <param name="onComplete">終了コールバック</param>
	public void Open(System.Action<bool> onComplete)
	{
		// Close calls this with false and then drops it.
		completeCallback = onComplete;
		
		// Every Open starts in unclaimed mode, with Get All off until a list response turns it on.
		m_isAchievedLog = false;
		m_isEnableGetAll = false;

		this.gameObject.SetActive(true);

		SetupMissionList();
	}

	void SetupMissionList()
	{
		// Old rows are removed before the request so stale entries are not shown while the
		// connecting state is up.
		foreach (var item in m_MissionListItems)
			Destroy(item.gameObject);
		m_MissionListItems.Clear();
		
		m_MissionListNow.Root.SetActive(!m_isAchievedLog);
		m_MissionListLog.Root.SetActive(m_isAchievedLog);

		m_LabelConnecting.gameObject.SetActive(false);
		m_LabelNotFound.gameObject.SetActive(false);
		
		// Cleared here so a retry after an error starts from a released collider;
		// RequestTownMissionList sets it again.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

		m_ButtonGetAll.gameObject.SetActive(false);
		Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
		m_isEnableGetAll = false;
		
		// The button of the current mode is disabled and the other is enabled, so only a switch to
		// the other mode can be clicked.
		if (!m_isAchievedLog)
		{
			titleLabel.text = Singleton<MessageManager>.I.GetMessage(Common_msg.TOWN_MISSION_TITLE_NORMAL);
			
			nowButton.gameObject.SetActive(true);
			nowButton.collider.enabled = nowButton.isEnabled = false;					
			logButton.gameObject.SetActive(true);
			logButton.collider.enabled = logButton.isEnabled = true;
			
			// The footer sits 135 units lower in unclaimed mode (-1150) than in log mode (-1015).
			m_ObjectFooter.transform.localPosition = new Vector3(-2f, -1150f, 0f);
		}
		else
		{
			titleLabel.text = Singleton<MessageManager>.I.GetMessage(Common_msg.TOWN_MISSION_TITLE_ACHIEVED);

			nowButton.gameObject.SetActive(true);
			nowButton.collider.enabled = nowButton.isEnabled = true;					
			logButton.gameObject.SetActive(true);
			logButton.collider.enabled = logButton.isEnabled = false;
			
			m_ObjectFooter.transform.localPosition = new Vector3(-2f, -1015f, 0f);
		}

		// リストを取得してアイテムリストを作成
		RequestTownMissionList(0);
	}
	
	/// <summary>
	/// クローズします
	/// </summary>
	public void Close()
	{
		// Scale is reset to one before hiding, so the dialog is at full size when it is shown
		// again.
		dialogObject.transform.localScale = Vector3.one;
		this.gameObject.SetActive(false);
		
		// Cleared after the call, so a second Close does not call the callback again.
		if (completeCallback != null)
			completeCallback(false);
		
		completeCallback = null;
	}
	
	void Update()
	{
	}

	/// <summary>
	/// ビューの更新処理を行います
	/// </summary>
	/// <param name="bReposition">スクロールバーのリポジション初期化を行う場合はtrue</param>
	void UpdateView(bool bReposition)
	{
		// ミッションリスト初期化処理
		if (bReposition)
		{
			// A full reset of both scroll panels, used after each list or claim response.
			Util.ClearPanelScroll(m_MissionListNow.MissionList, Vector3.zero);
			Util.ClearPanelScroll(m_MissionListLog.MissionList, Vector3.zero);
		}
		else
		{
			// Without a reset, only the SpringPanel components are removed from both panels, which
			// ends any spring scroll they are running.
			foreach (var panel in new List<SpringPanel>(m_MissionListNow.MissionList.GetComponents<SpringPanel>()))
				Destroy(panel);

			foreach (var panel in new List<SpringPanel>(m_MissionListLog.MissionList.GetComponents<SpringPanel>()))
				Destroy(panel);
		}		

		m_MissionListNow.Root.SetActive(!m_isAchievedLog);
		m_MissionListLog.Root.SetActive(m_isAchievedLog);

		// ミッションリスト生成(古くなったもの削除)
		foreach (var item in m_MissionListItems)
			Destroy(item.gameObject);
		m_MissionListItems.Clear();

		// ミッションリスト生成処理
		m_LabelConnecting.gameObject.SetActive(false);
		// The not-found label shows only when the current page has no missions.
		m_LabelNotFound.gameObject.SetActive(m_Missions.Count <= 0);
		foreach (var m in m_Missions.Select((v, i) => new { v, i }))
		{
			// プレファブをロードして親にする。
			var _gameObject = Instantiate(Resources.Load("UI/Prefabs/UI_TownMissionListItem")) as GameObject;
			_gameObject.transform.parent = m_isAchievedLog ? m_MissionListLog.MissionList.transform : m_MissionListNow.MissionList.transform;
			_gameObject.transform.localScale = Vector3.one;
			// Rows are stacked downward from -334 in steps of 175; for example the third row (i =
			// 2) sits at y = -334 - 350 = -684.
			_gameObject.transform.localPosition = Vector3.down * 334f + Vector3.down * 175f * m.i;
			
			var item = _gameObject.GetComponent<UI_TownMissionListItem>();
			m_MissionListItems.Add(item);
			// RequestGetTownMission is passed as the row's claim callback; which overload binds
			// depends on the delegate type item.Open takes.
			item.Open(m.v, RequestGetTownMission);
		}
		
		// The total uses a thousands separator, e.g. 1234 becomes "1,234", followed by the suffix
		// for the current mode.
		countLabel.text = string.Format("{0:#,0}", m_MissionNum) + (m_isAchievedLog ? Singleton<MessageManager>.I.GetMessage(Common_msg.TOWN_MISSION_NUM_ACHIEVED) : Singleton<MessageManager>.I.GetMessage(Common_msg.TOWN_MISSION_NUM_NORMAL));
		
		// The page is shown 1-based; the format leaves a trailing space that Trim removes.
		m_LabelPage.text = string.Format("{0:#,0} ", m_PageNow + 1).Trim();
		m_LabelPageTotal.text = string.Format("{0:#,0}", m_PageMax);
		
		// Next is enabled only before the last page; with m_PageMax 3 and m_PageNow 2, 2 < 2 is
		// false, so it is disabled.
		m_ButtonPageP.collider.enabled = m_ButtonPageP.isEnabled = m_PageNow < (m_PageMax - 1);
		m_ButtonPageM.collider.enabled = m_ButtonPageM.isEnabled = m_PageNow > 0;
		
		if (m_isEnableGetAll)
		{
			m_ButtonGetAll.gameObject.SetActive(true);
            // Get All is shown when the server allows it, but it can only be clicked if this page
            // has at least one cleared mission.
            var missions = m_Missions.FindAll(m => m.IsCleared);
            var hasCleard = missions.Count > 0;
            m_ButtonGetAll.collider.enabled = m_ButtonGetAll.isEnabled = hasCleard;
		}
		else
		{
			m_ButtonGetAll.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// 受け取り済みミッション一覧と未受け取りミッション一覧を切り替えます
	/// </summary>
	void OnClickChange()
	{
	}

	/// <summary>
	/// ボタンイベントを受信する
	/// </summary>
	/// <param name="buttonObj">ボタンオブジェクト</param>
	void OnButton(GameObject buttonObj)
	{
		string _bname = buttonObj.name;
		switch (_bname) {
		// Close shares its case with default, so any unmatched button name also closes the panel.
		case "Button Close" :
		default :
			Close();
			break;
		case "Button Page +" :
			// An out-of-range page is clamped inside RequestTownMissionList.
			RequestTownMissionList(m_PageNow + 1);
			break;
		case "Button Page -" :
			RequestTownMissionList(m_PageNow - 1);
			break;
		case "Button Now" :
			m_isAchievedLog = false;
			// Changing mode resets the view and reloads from page 0.
			SetupMissionList();
			break;
		case "Button Log" :
			m_isAchievedLog = true;
			SetupMissionList();
			break;
		
		case "Button Get All" :		// 一括受け取り
            // The server flag and the cleared count are checked again; the lambda captures this
            // list, so Yes claims exactly the missions counted here.
            var missions = m_Missions.FindAll(m => m.IsCleared);
            if (m_isEnableGetAll && missions.Count > 0)
			{
				// The message format takes the number of cleared missions as its argument.
				string str = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.TOWN_MISSION_CONFIRM_GET_BATCH), missions.Count);

				// メッセージ表示
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, str, (Dialog.Result sel) =>
				{
					// OKが選択された
					if (sel == Dialog.Result.Yes)
					{
						RequestGetTownMission(missions);
					}
				});
			}
			break;
		}
	}
	
	/// <summary>
	/// ミッションリストを取得する
	/// </summary>
	void RequestTownMissionList(int page)
	{
		// Clamped against the page total from the last response; before any response m_PageMax is
		// 1, so only page 0 is possible.
		m_PageNow = Mathf.Clamp(page, 0, m_PageMax - 1);

		m_LabelConnecting.gameObject.SetActive(true);
		// Blocks input while the request is pending; the success path clears it before rebuilding.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		var param = new TownMissionListSendParam();
		param.page = m_PageNow;
		param.isLog = m_isAchievedLog;

		// The reply replaces the page state only when there is no error; otherwise the dialog
		// below decides between retry and the Fatal scene.
		Singleton<NetworkManager>.I.Request<TownMissionListSendParam, TownMissionListModel>(TownMissionListModel.URL, param, (TownMissionListModel ret) =>
		{
			App.Network.Error err = ret.Error;
			switch (err)
			{
				case App.Network.Error.None:
				{
					// ユーザーミッション
					m_Missions = ret.result.townMissions;

					m_MissionNum = ret.result.userTownMissionNum;
					m_PageMaxImpl = ret.result.pageNumMax;

					// 受け取りログ警告メッセージ
					m_LabelLogWorn.text = m_isAchievedLog ? ret.result.logWarn : string.Empty;
					
					// 一括受け取り
					m_isEnableGetAll = false;
					// Get All is only ever enabled in unclaimed mode; in log mode it stays false.
					if (!m_isAchievedLog)
					{
						// 一括受け取りが有効かどうか
						m_isEnableGetAll = ret.result.isEnableGetAll > 0;
					}
					
					// 街クエストステータス
					Singleton<GlobalDataManager>.I.m_Player.status.hasTownMission			 = ret.result.hasTownMission;
					Singleton<GlobalDataManager>.I.m_Player.status.hasTownMissionNew		 = ret.result.hasTownMissionNew;
					Singleton<GlobalDataManager>.I.m_Player.status.hasTownMissionClear		 = ret.result.hasTownMissionClear;
					Singleton<GlobalDataManager>.I.m_Player.status.townMissionAccessToken	 = ret.result.townMissionAccessToken;
					Singleton<GlobalDataManager>.I.m_Player.status.townMissionClearExpire.date = ret.result.townMissionClearExpire.date;
					Singleton<GlobalDataManager>.I.m_Player.status.townMissionNewExpire.date 	 = ret.result.townMissionNewExpire.date;
					
					// ステータス保存
					Singleton<GlobalDataManager>.I.ClearTownMissionSave();
					// Called after ClearTownMissionSave, the same order used after a successful
					// claim.
					Singleton<GlobalDataManager>.I.SaveTownMissionAccessToken();

					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

					UpdateView(true);
					break;
				}
				default:
				{
					// Yes reruns SetupMissionList, which releases the collider, clears the rows
					// and requests page 0 of the current mode again.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
					{
						if (sel == Dialog.Result.Yes)
						{
							SetupMissionList();
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
				}
			}
		});
	}
	
	/// <summary>
	/// ミッションを報酬受け取りリクエストします
	/// </summary>
	/// <param name="item"></param>
	void RequestGetTownMission(UI_TownMissionListItem item)
	{
		// The row overload forwards the row's mission, so every claim path ends in the list
		// overload.
		RequestGetTownMission(item.m_TownMission);
	}
	
	void RequestGetTownMission(TownMissionModel.Param townMission)
	{
		// A single mission is wrapped in a list of one.
		var h = new List<TownMissionModel.Param>();
		h.Add(townMission);
		RequestGetTownMission(h);
	}
	
	void RequestGetTownMission(List<TownMissionModel.Param> townMissions)
	{
		var param = new TownMissionCompleteSendParam();
		foreach (var m in townMissions.Select((v, i) => new { v, i }))
		{
			// Only the ids are sent; the current page is sent as well, and the success path reads
			// the page back from ret.result.page.
			param.ids.Add(m.v.id);
		}
		param.page = m_PageNow;

		System.Action<TownMissionCompleteModel> ret_action = (ret) =>
		{
			// 失敗したら再リクエスト
			System.Action failed = () =>
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
				{
					if (sel == Dialog.Result.Yes)
					{
						// Yes resends the same missions with the page as it is at that time.
						RequestGetTownMission(townMissions);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			};			
			
			System.Action received = () =>
			{
				// Used for ERR_TOWN_MISSION_COMPLETE_RECEIVED: Yes reloads decks and then resets
				// the list to page 0 instead of resending the claim.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
				{
					if (sel == Dialog.Result.Yes)
					{
						RequestDeckAllList(()=>
						{
							SetupMissionList();
						});
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			};
			
			switch (ret.Error)
			{
				case App.Network.Error.None:
					// 成功したら表示を更新
					System.Action success = () =>
					{
						// The whole player status object is replaced by the one from the response
						// before the town quest save is refreshed.
						Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
						Singleton<GlobalDataManager>.I.ClearTownMissionSave();
						Singleton<GlobalDataManager>.I.SaveTownMissionAccessToken();
						Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

						string str = string.Empty;
						
						// 成功したけど残念ながらアイテムが一つも受け取れなかった
						int num = ret.result.completeTownMissionNum;
						// Zero or fewer completed gives the no-receive warning; one or more gives
						// the received message, so exactly one of the two is chosen.
						if (num <= 0)
						{
							str = Singleton<MessageManager>.I.GetMessage(Common_msg.SYS_PRESENT_WARN_NORECEIVE);
						}
						else if (num >= 1)
						{
							str = Singleton<MessageManager>.I.GetMessage(Common_msg.TOWN_MISSION_RESULT_RECEIVE);
						}
						
						// 受け取りジングル
						Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget, false);
						
						// 完了報告ダイアログの後にデッキを再取得して表示を更新
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, str, (Dialog.Result sel) =>
						{
							// Decks are reloaded before the list is rebuilt, and the page state
							// from the response is applied only after that reload succeeds.
							RequestDeckAllList (()=>
                                {
    							m_Missions = ret.result.townMissions;

    					        m_MissionNum = ret.result.userTownMissionNum;
    					        m_PageMaxImpl = ret.result.pageNumMax;
                                    // Taken from the response and not clamped here.
                                    m_PageNow = ret.result.page;

                                // 一括受け取りが有効かどうか
                                    m_isEnableGetAll = ret.result.isEnableGetAll > 0;

					        // Releases the collider and its sprite set before the claim request.
					        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					        Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;

					        UpdateView(true);
							    });						
						    });
					    };
					
					success();
					
					break;
                case App.Network.Error.ERR_TOWN_MISSION_COMPLETE_RECEIVED:
					received();
					break;
				default:
					// 失敗したら再び報酬受け取りリクエスト
					failed();
					break;
			}
		};

		// Set before the request; the success path clears both only after the OK dialog and the
		// deck reload.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;
		
		Singleton<NetworkManager>.I.Request<TownMissionCompleteSendParam, TownMissionCompleteModel>(
			TownMissionCompleteModel.URL, param,
			ret_action);
	}

	/// <summary>
	/// ミッションリストから指定のIDのものを消去する
	/// </summary>
	/// <param name="ids">IDリスト</param>
	void RemoveTownMissions(List<string> ids)
	{
		foreach (var id in ids)
		{
			var query = from p in m_Missions where p.id == id select p;
			if (query.Count() <= 0)
				continue;
			
			// Only the first mission with each id is removed; ids with no match are skipped.
			m_Missions.Remove(query.First());
		}
	}

	/// <summary>
	/// デッキ編成をサーバから取ってくる
	/// </summary>
	void RequestDeckAllList(System.Action onComplete)
	{
		// Used after claims so owned cards, weapons, accessories, items and decks match the
		// server.
		Singleton<NetworkManager>.I.Request<DeckAllListModel>(DeckAllListModel.URL, (DeckAllListModel ret) =>
			{
				App.Network.Error err = ret.Error;
				switch (err)
				{
					case App.Network.Error.None:
						{
							Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
							Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
							Singleton<GlobalDataManager>.I.m_Player.stockAccessories = ret.result.accessories;
							Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
							Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
							// Decks are refreshed after all stock lists are replaced and before
							// onComplete runs.
							Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

							onComplete();
							break;
						}
					default:
						{
							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
								{
									if (sel == Dialog.Result.Yes)
									{
										// Retries keep the same onComplete, so the caller's
										// follow-up runs once the reload succeeds.
										RequestDeckAllList(onComplete);
									}
									else
									{
										SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
									}
								});
							break;
						}
				}
			});
	}
	
	
	/// <summary>
	/// Holds a mode's root object, which is toggled by mode, and the panel that parents its rows
	/// and has its scroll reset.
	/// </summary>
	[Serializable]
	public class cTownMissionList
	{
		public GameObject Root = null;
		public UIPanel MissionList = null;
    }
}
