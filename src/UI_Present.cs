/*
 * Shows the player's presents one page at a time and lets them be received singly or all at once.
 * Open stores the close callback and runs Open_Impl, which clears old rows, creates the
 * package-box effect UI and requests page 0. Each list response replaces m_Presents and the page
 * total, then UpdateView rebuilds the rows and paging buttons. A receive request sends the chosen
 * ids, merges the returned rewards into the global player data, plays an optional package-opening
 * effect and a result dialog, then reloads the deck list and fetches the current page again.
 * Network errors open a Yes/No dialog where Yes retries and No moves to the fatal out-game scene.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 贈り物UIクラス.
/// 
/// 修正前のソースはUIPresentVDとUIPresentVHの２クラスが関与してたけど、
/// 何故かこのクラスに統合されてほぼそのまま.
/// </summary>
public class UI_Present : MonoBehaviour
{
	/// <summary>
	/// Panel whose transform parents every row built in UpdateView; its scroll position is reset
	/// before each rebuild.
	/// </summary>
	[SerializeField] 
	private UIPanel m_PresentList;
	[SerializeField]
	private UILabel m_LabelConnecting;
	[SerializeField]
	private UILabel m_LabelNotFound;
	[SerializeField]
	private UILabel m_LabelPage;
	[SerializeField]
	private UILabel m_LabelPageTotal;
	/// <summary>
	/// Enabled only while m_PageNow is below the last page index; UpdateView sets it.
	/// </summary>
	[SerializeField]
	private UIButton m_ButtonPageP;
	[SerializeField]
	private UIButton m_ButtonPageM;
	/// <summary>
	/// Enabled together with m_SpriteReceiveAll's look only while the current page holds at least
	/// one present.
	/// </summary>
	[SerializeField]
	private UIButton m_ButtonReceiveAll;
	[SerializeField]
	private UISprite m_SpriteReceiveAll;
	[SerializeField]
	private UILabel m_LabelCount;
	
	// クローズ時のコールバック
	private Action m_OnClose;
	
	// リクエストの結果から取得する（修正前はハードコードだったらしい、謎）
	private int m_PageMaxImpl;
	
	// 現在表示してるページ数
	private int m_PageNow;

	// 贈り物リスト
	private List<PresentModel.Param> m_Presents = new List<PresentModel.Param>();
	
	// 贈り物リストのアイテム
	private List<UI_PresentListItem> m_PresentListItems = new List<UI_PresentListItem>();
	
	// ボックス演出用
	private UI_PackageOpenBox m_PackageBox;
	
	/// <summary>
	/// 最大ページ数
	/// </summary>
	private int m_PageMax {
		get {
			// Never below 1, so before the first response (m_PageMaxImpl still 0) or when the
			// server reports 0 pages, RequestPresentList clamps to page 0 and the total label
			// shows 1.
			return Mathf.Max (m_PageMaxImpl, 1);
		}
	}
	
	/// <summary>
	/// 開く
	/// </summary>
	/// <param name="onClose">クローズ時のコールバック</param>
	public void Open (Action onClose)
	{
		// Stored here and not in Open_Impl, because error retries call Open_Impl directly and must
		// keep this callback.
		m_OnClose = onClose;

		Open_Impl ();
	}
	
	/// <summary>
	/// 開く。実体
	/// "Open"と"サーバーからのエラーハンドリング"のコールバック引数）で使う
	/// </summary>
	private void Open_Impl ()
	{
		// 品物リストをリセット
		foreach (UI_PresentListItem item in m_PresentListItems) {
			Destroy (item.gameObject);
		}
		m_PresentListItems.Clear ();

		// 検索中を非表示
		m_LabelConnecting.gameObject.SetActive (false);
		// なし表示を非表示
		m_LabelNotFound.gameObject.SetActive (false);
		
		// クローズ用と冒頭演出用
		// NOTE: 以前はUIButtonManager→Startで切ってたらしい…
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
		
		// Created under the system GUI parent, outside this object's hierarchy, so OnDestroy
		// destroys it explicitly.
		m_PackageBox = CNFeatureManager.I.AppendUI<UI_PackageOpenBox> ("UI_PackageOpenBox", Singleton<UIManager>.I.SystemGUIParent.transform, null);
		m_PackageBox.Init ();
		
		// 初回（ページ番号0）をリクエスト
		RequestPresentList (0);
	}

	/// <summary>
	/// 破棄
	/// </summary>
	public void OnDestroy ()
	{
		if (null != m_PackageBox) {
			Destroy (m_PackageBox.gameObject);
			m_PackageBox = null;
		}
	}

	/// <summary>
	/// 表示を更新する
	/// </summary>
	/// <param name="bReposition">ページネーションで一覧が作られた状態。すでにあるアイテムをリセットするか</param>
	private void UpdateView (bool bReposition)
	{
		// ページネーションで生成された状態
		if (bReposition) {
			// ScrollViewをリセット位臓に移動
			Util.ClearPanelScroll (m_PresentList, Vector3.zero);
		} else {
			// ScrollViewをリセット
			foreach (SpringPanel panel in new List<SpringPanel> (m_PresentList.GetComponents<SpringPanel> ())) {
				// Removing SpringPanel components stops any spring movement still running on the
				// list panel.
				Destroy (panel);
			}
		}

		// 品物リストをリセット
		foreach (UI_PresentListItem item in m_PresentListItems) {
			Destroy (item.gameObject);
		}
		m_PresentListItems.Clear ();

		// 検索中を非表示
		m_LabelConnecting.gameObject.SetActive (false);
		// なし表示の表示/非表示を切り替え
		m_LabelNotFound.gameObject.SetActive (m_Presents.Count <= 0);
		
		// [一括受取]...処理も表示も品物数で表現
		bool isEnabled = m_Presents.Count > 0;
		// Collider and isEnabled are both switched so the button neither reacts nor looks active
		// on an empty page.
		m_ButtonReceiveAll.collider.enabled = isEnabled;
		m_ButtonReceiveAll.isEnabled = isEnabled;
		m_SpriteReceiveAll.spriteName = (!isEnabled) ? "btn_common2_disable" : "btn_common_yes";

		// 品物リストをセット
		foreach (var pair in m_Presents.Select((v, i) => new { v, i })) {
			Transform parent = m_PresentList.transform;
			// Rows are stacked 160 units apart from y=270: index 0 at 270, index 1 at 110, index 2
			// at -50.
			Vector3 v = Vector3.up * 270 + Vector3.down * 160 * pair.i;
			
			// Prefabをロード（これがコストかかる気がするけど、オリジナルは前からこれ…
			GameObject obj = Instantiate (Resources.Load ("UI/Prefabs/UI_PresentListItem")) as GameObject;
			// Scale is reset to one after reparenting so the row keeps its prefab size under the
			// panel.
			obj.transform.parent = parent;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = v;
			UI_PresentListItem item = obj.GetComponent<UI_PresentListItem> ();
			
			m_PresentListItems.Add (item);
			// Each row gets its present and a RequestReceivePresent overload as the callback its
			// receive action uses.
			item.Open (pair.v, RequestReceivePresent);
		}
		
		// スコアはUpdateされるからセットしなくていいと思うのだが…
		m_LabelCount.text = string.Format ("{0:#,0}", GlobalDataManager.I.m_Player.status.presentNum);

		// 1-basedに変換して表示
		m_LabelPage.text = string.Format ("{0:#,0} ", m_PageNow + 1).Trim ();
		// The page label adds one to the 0-based index (m_PageNow 0 shows "1"); the trailing space
		// in its format is trimmed away.
		m_LabelPageTotal.text = string.Format ("{0:#,0}", m_PageMax);
		
		// 進むボタン制御：現在ページが最後より以前
		isEnabled = m_PageNow < m_PageMax - 1;
		// With m_PageMax 3, next stays enabled on pages 0 and 1 and turns off on page 2.
		m_ButtonPageP.collider.enabled = isEnabled;
		m_ButtonPageP.isEnabled = isEnabled;

		// 戻るボタン制御：現在ページが１以降
		isEnabled = m_PageNow > 0;
		m_ButtonPageM.collider.enabled = isEnabled;
		m_ButtonPageM.isEnabled = isEnabled;
	}

	/// <summary>
	/// 贈り物リスト要求
	/// </summary>
	/// <param name="page">Page.</param>
	/// <param name="onComplete">On complete.</param>
	private void RequestPresentList (int page, Action onComplete = null)
	{
		// ページ制御
		m_PageNow = Mathf.Clamp (page, 0, m_PageMax - 1);
		
		// サーバー通信中...を表示
		m_LabelConnecting.gameObject.SetActive (true);
		
		// フロントコライダー有効化
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		
		// The page sent is already clamped against the page total from the previous response, e.g.
		// a request for 5 with m_PageMax 3 sends 2.
		PresentListSendParam sendParam = new PresentListSendParam ();
		sendParam.page = m_PageNow;

		Singleton<NetworkManager>.I.Request<PresentListSendParam, PresentListModel> (
			PresentListModel.URL,
			sendParam,
			delegate (PresentListModel ret) {
				// エラー有り
				if (ret.Error != App.Network.Error.Empty) {
					// Yes runs Open_Impl, which clears the rows and requests page 0, not the page
					// that failed.
					Singleton<UIManager>.I.CommonUI.OpenDialog (
						Dialog.Type.YesNo,
						ret.Error,
						delegate(Dialog.Result sel) {
							// リトライ
							if (sel == Dialog.Result.Yes) {
								Open_Impl ();
							// キャンセル
							} else {
								SceneManager.ChangeOutGame (OutGameManager.Scene.Fatal);
							}
						}
					);
					// Returning here leaves m_Presents, the page total and the frontal collider as
					// they were before the request.
					return;
				}
				
				// データを取り込む
				m_Presents = ret.result.presents;
				// The global count is what UpdateView later shows in m_LabelCount.
				GlobalDataManager.I.m_Player.status.presentNum = ret.result.userPresentNum;
				// This total bounds the clamp on the next request and the paging buttons.
				m_PageMaxImpl = ret.result.pageNumMax;
				
				// The top menu is refreshed only when an OutGameManager instance exists.
				if (Singleton<OutGameManager>.IsValid ()) {
					Singleton<OutGameManager>.I.Menu.RefreshTopMenu ();
				}
								
				// フロントコライダー無効化
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

				// 表示を更新(ページネーションはすでにページのアイテムのみ設置）
				UpdateView(true);
				
				// コールバックがあるなら呼び出す
				if (onComplete != null) {
					// Runs after the view is rebuilt, so the callback sees the new rows.
					onComplete.Invoke ();
				}
		},
		string.Empty,
		0
		);
	}

	/// <summary>
	/// 贈り物受け取りリクエスト
	/// </summary>
	/// <param name="item">アイテム."this"ではなく、UIイベントのパラメータだった</param>
	private void RequestReceivePresent (UI_PresentListItem item)
	{
		// Reads the present stored on the row that raised the event.
		RequestReceivePresent (item.m_Present);
	}

	/// <summary>
	/// 贈り物受け取りリクエスト
	/// </summary>
	/// <param name="present">コレ</param>
	private void RequestReceivePresent (PresentModel.Param present)
	{
		// A single present is wrapped in a list so every receive path shares one request method.
		List<PresentModel.Param> presents = new List<PresentModel.Param> ();
		presents.Add (present);
		RequestReceivePresent (presents);
	}
	
	/// <summary>
	/// 贈り物受け取りリクエスト
	/// </summary>
	/// <param name="presents">複数可能</param>
	private void RequestReceivePresent (List<PresentModel.Param> presents)
	{
		PresentReceiveSendParam sendParam = new PresentReceiveSendParam ();

		foreach (var pair in presents.Select((v, i) => new { v, i })) {
			// Ids are sent in the same order as the given list.
			sendParam.ids.Add (pair.v.id);
		}

		// 受け取りリクエスト
		Action<PresentReceiveModel> action = new Action<PresentReceiveModel> (delegate(PresentReceiveModel ret) {
			// OKのコールバック
			Action ok = () => {
				// Player情報を更新
				GlobalDataManager.I.m_Player.status = ret.result.userStatus;
				// Status is replaced as a whole first; fragment_info is assigned afterwards onto
				// the new status object, so this order must be kept.
				GlobalDataManager.I.m_Player.stockCards.AddRange (ret.result.userCards);
				GlobalDataManager.I.m_Player.stockWeapons.AddRange (ret.result.userWeapons);
				GlobalDataManager.I.m_Player.status.fragment_info = ret.result.fragment_info;
				GlobalDataManager.I.m_Player.stockAccessories.AddRange (ret.result.userAccessories);
				
				foreach (DeckModel.Param deck in GlobalDataManager.I.m_Player.decks) {
					// The returned units are appended to every deck, then RefreshDecks runs on the
					// updated decks.
					deck.units.AddRange (ret.result.units);
				}
				
				GlobalDataManager.I.m_Player.RefreshDecks ();
				GlobalDataManager.I.m_Player.retinues.AddRange (ret.result.userRetinues);
				// Called after the new retinues are appended so their parameters are included.
				GlobalDataManager.I.m_Player.SetupRetinuesParam ();
				
				// TopMenu更新
				if (Singleton<OutGameManager>.IsValid ()) {
					Singleton<OutGameManager>.I.Menu.RefreshTopMenu ();
				}
				
				// タウン更新
				if (Singleton<TownManager>.IsValid () && Singleton<TownManager>.I.gameObject.activeSelf) {
					// The town is updated only when its manager exists and its GameObject is
					// active.
					Singleton<TownManager>.I.UpdateTownInfo ();
				}

				string strMessage = string.Empty;
				int presentsCount = ret.result.receivePresentNum;
				if (presentsCount <= 0) {
					// この条件は来ないはず
					strMessage = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.SYS_PRESENT_WARN_NORECEIVE);
				}
				else if (presentsCount >= 1) {
					// For example, receivePresentNum 3 fills the result message with 3.
					strMessage = string.Format (Singleton<MessageManager>.I.GetMessage (Message.Common_msg.PRESENT_RESULT_RECEIVE), presentsCount);
				}
				
				// SE再生
				Singleton<SoundManager>.I.Play (SoundManager.SE.get2);
				
				// ボタンポップアップ
				// 演出/確認ダイアログ/デッキ一覧リクエスト/品物リクエスト
				Action<Dialog.Result> dialogAction = delegate(Dialog.Result sel) {
					// Runs when the result dialog closes; by then RemovePresents has already
					// dropped the received ids from m_Presents, since it is called right after the
					// dialog or effect is opened.
					RequestDeckAllList (
						() => {
							// If the received count covers every row on this page and it is not
							// page 0, step back one page, e.g. 4 rows on page 2 and 4 received
							// loads page 1.
							if (m_PresentListItems.Count <= presentsCount && m_PageNow > 0) {
								--m_PageNow;
							}
							// The completion turns the frontal collider and its sprite back off
							// once the page is shown.
							RequestPresentList (m_PageNow, () => {
								// 冒頭演出?フロントコライダーの可視性？
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
								Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
							});
						}
					);
				};

				// Only when gift boxes are returned is the opening effect played before the result
				// dialog.
				if (ret.result.giftBoxItems.Count > 0) {
					// packageオープン演出再生
					List<UI_PackageOpenBox.RewardPackage> rewardPackageList = new List<UI_PackageOpenBox.RewardPackage> ();

					foreach (PackageModel.Param box in ret.result.giftBoxItems) {
						UI_PackageOpenBox.RewardPackage rewardPackage = new UI_PackageOpenBox.RewardPackage ();
						rewardPackage.rewards = box.rewards;
						rewardPackage.title = box.name;
						rewardPackageList.Add (rewardPackage);
					}

					// クローズ用。有効化
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
				
					// When the effect closes, the box is reset and its assets cleaned before the
					// collider returns and the result dialog opens.
					m_PackageBox.Open (rewardPackageList, () => {
						m_PackageBox.Init ();
						m_PackageBox.CleanAssets ();
						
						// クローズ用。無効化
						Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
						Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;

						Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.OK, strMessage, dialogAction, false);
					},
											true);
				// ボックス報酬がないなら何事もなかったよう※普段見ないやつ
				} else {
					Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.OK, strMessage, dialogAction, false);
				}
				// 削除
				RemovePresents(sendParam.ids);
			};
			
			// NGのコールバック
			Action ng = () => {
				// Yes resends the same list of presents; No moves to the fatal scene.
				Singleton<UIManager>.I.CommonUI.OpenDialog (
					Dialog.Type.YesNo,
					ret.Error,
					delegate(Dialog.Result sel) {
						if (sel == Dialog.Result.Yes) {
							RequestReceivePresent (presents);
						} else {
							SceneManager.ChangeOutGame (OutGameManager.Scene.Fatal);
						}
					
					}
				);
			};
			
			// OK/NG分岐（NOTE: NGの処理は共通でありそうな気がするけど…）
			if (ret.Error == App.Network.Error.Empty) {
				ok ();
			} else {
				ng ();
			}
		});

		// フロントコライダー有効化
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		// Turned on before sending; the success path turns it off again through the later page
		// reload.
		Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;
		
		Singleton<NetworkManager>.I.Request<PresentReceiveSendParam, PresentReceiveModel> (
			PresentReceiveModel.URL,
			sendParam,
			action,
			string.Empty,
			0
		);

	}
	
	/// <summary>
	/// ID指定で削除
	/// しかしIDをListで渡して使ってるけどなんで？
	/// </summary>
	/// <param name="ids">ID</param>
	void RemovePresents (List<string> ids)
	{
		foreach (string id in ids) {
			// Only the first present with a matching id is removed per id; ids not found are
			// skipped.
			var enumerable = m_Presents.Where (p => p.id == id);
			if (enumerable.Count () <= 0) {
				continue;
			}
			// 修正前後ともにFirstだった
			m_Presents.Remove (enumerable.First ());
		}
	}

	/// <summary>
	///デッキ一覧リクエスト
	/// </summary>
	/// <param name="onComplete">完了コールバック</param>
	void RequestDeckAllList (Action onComplete)
	{
		Singleton<NetworkManager>.I.Request<DeckAllListModel> (
			DeckAllListModel.URL,
			delegate(DeckAllListModel ret) {

				// OK
				if (ret.Error == App.Network.Error.Empty) {
					// Unlike the receive handler, which appends, these lists are replaced
					// wholesale with the server's copy.
					GlobalDataManager.I.m_Player.stockCards = ret.result.cards;
					GlobalDataManager.I.m_Player.stockWeapons = ret.result.weapons;
					GlobalDataManager.I.m_Player.stockAccessories = ret.result.accessories;
					GlobalDataManager.I.m_Player.stockItems = ret.result.items;
					GlobalDataManager.I.m_Player.decks = ret.result.decks;
					
					GlobalDataManager.I.m_Player.RefreshDecks ();
					
					// Started on this component, so the coroutine stops if this object is
					// destroyed.
					StartCoroutine (GAME_GLOBAL.I.CachedDebrisData.Setup (this));

					// Called only on success; a retry keeps the same callback.
					onComplete ();
				// NG
				} else {
					Singleton<UIManager>.I.CommonUI.OpenDialog (
						Dialog.Type.YesNo,
						ret.Error,
						sel => {
							if (sel == Dialog.Result.Yes) {
								RequestDeckAllList (onComplete);
							} else {
								SceneManager.ChangeOutGame (OutGameManager.Scene.Fatal);
							}
						}
					);
				}
			},
			string.Empty,
			0,
			false
		);
	}

	/// <summary>
	/// ボタン処理
	/// </summary>
	/// <param name="buttonObj">イベント発火したオブジェクト</param>
	void OnButton (GameObject buttonObj)
	{
		// Buttons are told apart by GameObject name, so renaming them in the prefab stops their
		// handling.
		switch (buttonObj.name) {
		case "Button Close":
			// クローズ時コールバック
			if (m_OnClose != null) {
				m_OnClose ();
			}
			break;
		case "Button Receive All":
			// 「一括受取」かどうかはここでは情報が分からないからメソッド引数（List）で表現してる
			List<PresentModel.Param> presents = m_Presents;
			if (presents.Count > 0) {
				// The count is the number of presents on the current page only.
				string title = string.Format (Singleton<MessageManager>.I.GetMessage (Message.Common_msg.PRESENT_CONFIRM_RECEIVE_BATCH), presents.Count);
				Singleton<UIManager>.I.CommonUI.OpenDialog (
					Dialog.Type.YesNo, 
					title, 
					delegate(Dialog.Result sel) {
						if (sel == Dialog.Result.Yes) {
							RequestReceivePresent (presents);
						}
					},
					false);
			}
			break;
		case "Button Page +":
			// 分からぬ…NextPageなのでRequestメソッドだけでOK？
			RequestPresentList (m_PageNow + 1);
			break;
		case "Button Page -":
			// 分からぬ…PreviousPageなのでRequestメソッドだけでOK？
			RequestPresentList (m_PageNow - 1);
			break;
		case "Label Warn":
			// 先方だとWarningだったけどAgreementの書き間違いっぽいから修正してる
			Singleton<NotificationManager>.I.Open (GlobalDataManager.NotificationUrl_Agreement_Present);
			break;
		}
	}
}
