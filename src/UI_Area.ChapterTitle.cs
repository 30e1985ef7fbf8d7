/*
 * Runs the area screen's popups and transitions: an opening cut scene for talks, server requests
 * for growth foundation, login stamp and VIP data, the login stamp and VIP level-up popups, the
 * unit edit list with deck updates, the coop location background, resource release, and a one-time
 * chapter title fade. Every server call handles errors the same way: on Yes a Yes/No dialog
 * retries the call with the same callback, and on No it moves to the Fatal scene. Success
 * callbacks run only after a successful response. ScreenOut and ScreenIn form a pair, as do
 * PrepareChapterTitle and PickupChapterTitle. Each one reverses what the other does.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class UI_Area : UIController
{
	#region ChapterTitle
	[System.Serializable]
	public partial class ChapterTitleInfo
	{
		/// <summary>
		/// Root object of the chapter title display; PrepareChapterTitle shows it,
		/// PickupChapterTitle hides it, and the fade tweens in ChapterTitleCoroutine are attached
		/// to it.
		/// </summary>
		public GameObject m_ChapterTitle;

		/// <summary>
		/// Background sprite whose alpha is faded from 1 to 0 last, after the title has faded out.
		/// </summary>
		public UISprite m_SpriteBG;

		/// <summary>
		/// Title widget; it receives the loaded chapter image and its alpha is tweened from 0 to 1
		/// and back to 0.
		/// </summary>
		public UITexture m_TexTitle;

		/// <summary>
		/// Optional; hidden while the chapter title plays and shown again afterwards, with null
		/// checked at each use.
		/// </summary>
		public GameObject m_EventIcon;
	}
	#endregion

	#region オープニング

	/// <summary>
	/// Starts a cut scene for a talk request: applies the BGM choice, hides the talk and both UI
	/// cameras, and instantiates the cut scene asset for CutSceneManager. The onComplete handler
	/// set here undoes those steps and resumes the talk with Next.
	/// </summary>
	private void OpenCutScene(UI_Talk.OpenCutSceneRequest request)
	{
		// BGM処理.
		var bgmIndex = request.bgmIndex;
		// BGM.None stops the current music; any other index is played with the second argument
		// true.
		if (SoundManager.BGM.None == bgmIndex)
		{
			// BGM停止.
			Singleton<SoundManager>.I.StopBGM();
		}
		else
		{
			// BGM再生.
			Singleton<SoundManager>.I.Play(bgmIndex, true, null, false);
		}

        var path = request.pathCutScene;
		var talk = request.talk;
		// Without a talk only the BGM change is applied, and no cut scene is loaded.
		if (null == talk)
		{
			return;
		}
		talk.gameObject.SetActive(false);

		// Both UI cameras stay off for the whole cut scene and are turned back on only in
		// onComplete.
		Singleton<UIManager>.I.UICamera.gameObject.SetActive(false);
		Singleton<UIManager>.I.SystemGUICamera.gameObject.SetActive(false);

		// SE再生.
		Singleton<SoundManager>.I.Play(request.seIndex, true);

		Object asset = Singleton<ResourceManager>.I.Load(path);
		GameObject cutscene = GameObject.Instantiate(asset) as GameObject;
		Singleton<CutSceneManager>.I.Play(cutscene);
		// The instance is placed at local position (0, -2000, 0) after Play has been called on it.
		cutscene.transform.localPosition = Vector3.down * 2000.0f;

		// Sleep timeout is disabled while the cut scene runs and re-enabled with 30 in onComplete.
		Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable(false);

		// Assigned after Play; the handler uses the path and talk captured from this call and
		// reattaches the area character's animation before the talk continues.
		Singleton<CutSceneManager>.I.onComplete = () =>
		{
			// SEストップ.
			Singleton<SoundManager>.I.StopSELoop();

			Singleton<UIManager>.I.UICamera.gameObject.SetActive(true);
			Singleton<UIManager>.I.SystemGUICamera.gameObject.SetActive(true);
			Singleton<CharacterManager>.I.AttachPlayerAnimationArea(m_MapInfo.m_Character);
			m_MapInfo.m_Character.PlayCurrentMotion();

			Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable(true, 30f);

			// Releases the cut scene asset loaded above, using the same path and owner.
			Singleton<ResourceManager>.I.Unload(path,this);

			talk.gameObject.SetActive(true);
			talk.Next();    // 開始.

		};
	}

	#endregion

	/// <summary>
	/// Fetches the growth foundation list. A caller that yields on this coroutine resumes as soon
	/// as an error dialog opens, so the result must come through onComplete, which a retry also
	/// calls.
	/// </summary>
	IEnumerator RequestGrowthFoundation(System.Action<GrowthFoundationListModel> onComplete)
	{
		GrowthFoundationListModel ret = null;
		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<GrowthFoundationListModel>(GrowthFoundationListModel.URL, r => ret = r));

		App.Network.Error error = ret.Error;
		if (error != App.Network.Error.None)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel => {
				if (sel == Dialog.Result.Yes)
				{
					StartCoroutine(RequestGrowthFoundation(onComplete));
				}
				else
				{
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				}
			});
			yield break;
		}

		if (onComplete != null)
		{
			onComplete(ret);
		}
		yield break;
	}

	/// <summary>
	/// Uses the same request, retry and fatal pattern as RequestGrowthFoundation, for the login
	/// stamp data.
	/// </summary>
	IEnumerator RequestLoginStamp(System.Action<LoginStampModel> onComplete)
	{
		LoginStampModel ret = null;
		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<LoginStampModel>(LoginStampModel.URL, r => ret = r));

		App.Network.Error error = ret.Error;
		if (error != App.Network.Error.None)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel => {
				if (sel == Dialog.Result.Yes)
				{
					StartCoroutine(RequestLoginStamp(onComplete));
				}
				else
				{
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				}
			});
			yield break;
		}

		if (onComplete != null)
		{
			onComplete(ret);
		}
		yield break;
	}

    /// <summary>
    /// Shows the login stamp popup when stamp data is held and check-in is possible; otherwise it
    /// calls onComplete at once.
    /// </summary>
    void ShowLoginStamp(System.Action onComplete)
    {
        // 離職票チュートリアルを発生させる場合は再生を抑制.
        if ((null != Singleton<GlobalDataManager>.I.m_Tutorial)
        && (Singleton<GlobalDataManager>.I.m_Tutorial.CurrentStep < Tutorual.Step.OpenQuestPage)
        && (Tutorual.Step.NotTutorial != Singleton<GlobalDataManager>.I.m_Tutorial.CurrentStep)) {
            // During a tutorial step before OpenQuestPage the popup is skipped; NotTutorial is
            // excluded so players outside the tutorial still see it.
            onComplete();
            return;
        }


        if (null != m_LoginStamp && m_LoginStamp.result.canCheckin) {
			// OpenLoginStamp reports whether check-in happened; only true clears the daily sign-in
			// notice flag.
			StartCoroutine(UI_LoginStamp.OpenLoginStamp(m_LoginStamp, bCheckin => {
				if(bCheckin == true){
					//プレイヤーデータの保存
					Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.isDailySigninNotCheckin = false;
				}
				// Cleared so that a later call on this screen fails the null check and does not
				// show the popup again.
				m_LoginStamp = null;
				onComplete();
			}));
		}else{
			onComplete();
		}
    }

    // VIPレベルアップ演出出力.
	void ShowVipLvUp(System.Action onComplete)
	{
		// Skips the animation when there was no level-up, when the view or cache is missing, or
		// when ShowVipLvUpAfterDailyBonus has already shown it. Example: after the daily-bonus
		// variant closes the flag is true, so this call resets it to false and only calls
		// onComplete.
		if(m_CheckVipInfo == null || m_CheckVipInfo.isVipLevelup == false || m_bShowAfterDailyBonus == true || m_VipDetail == null || Singleton<GlobalDataManager>.I.m_VipInfoCache == null)
		{
			m_bShowAfterDailyBonus = false;
			if(onComplete != null)
			{
				onComplete();
			}
			return;
		}

        // クエストボタン表示対象外.
        difficultButton.gameObject.SetActive(false);

        // VIP情報表示.
		m_VipDetail.gameObject.SetActive(true);
		// The close callback is registered before the level-up coroutine starts. On close the
		// detail view is destroyed and nulled, so later calls to either ShowVipLvUp method take
		// the early exit. The difficulty button returns only when the current area is Cleared.
		m_VipDetail.Open(Singleton<GlobalDataManager>.I.m_VipInfoCache, null, (b)=>{
   			GameObject.Destroy(m_VipDetail.gameObject);
			m_VipDetail = null;
            if (Singleton<GlobalDataManager>.I.m_CurrentArea.AreaStatus == AreaModel.Param.Status.Cleared)
            {
                difficultButton.gameObject.SetActive(true);
            }

                if (onComplete != null)
				{
					onComplete();
				}

			});
        // レベルアップ演出する.
        StartCoroutine(m_VipDetail.ShowVipLvUp(m_CheckVipInfo) );
	}

	/// <summary>
	/// Variant of ShowVipLvUp that ignores m_bShowAfterDailyBonus and leaves the difficulty button
	/// alone; on close it sets that flag to true, so the next ShowVipLvUp call skips.
	/// </summary>
	void ShowVipLvUpAfterDailyBonus(System.Action onComplete)
	{
		if(m_CheckVipInfo == null || m_CheckVipInfo.isVipLevelup == false  || m_VipDetail == null || Singleton<GlobalDataManager>.I.m_VipInfoCache == null)
		{
			if(onComplete != null)
			{
				onComplete();
			}
			return;
		}

		// VIP情報表示.
		m_VipDetail.gameObject.SetActive(true);
		m_VipDetail.Open(Singleton<GlobalDataManager>.I.m_VipInfoCache, null, (b)=>{
			GameObject.Destroy(m_VipDetail.gameObject);
			m_VipDetail = null;
            m_bShowAfterDailyBonus = true;
			if(onComplete != null)
			{
				onComplete();
			}
		});

		// レベルアップ演出する.
		StartCoroutine(m_VipDetail.ShowVipLvUp(m_CheckVipInfo) );
	}

	// 日次報酬から確認前の最新のVIP情報を取得.
	void RequestVipInfo(System.Action onComplete = null)
	{
		// Stores the latest VIP info in the global cache that both ShowVipLvUp methods require;
		// onComplete runs only after the cache is set.
		Singleton<NetworkManager>.I.Request<VipInfoModel>(VipInfoModel.URL, ret =>
		{
			App.Network.Error error = ret.Error;
			if (error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel => {
					if (sel == Dialog.Result.Yes)
				{
						RequestVipInfo(onComplete);
				}
				else
				{
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				}
			});
				return;
			}

			Singleton<GlobalDataManager>.I.m_VipInfoCache = ret;

			if (onComplete != null)
			{
				onComplete();
			}
		});
	}

	/// <summary>
	/// Fetches VIP check data with the shared retry pattern; on success it also copies the PvP rest
	/// count and cooldown into the notice save data before passing the result on.
	/// </summary>
	IEnumerator RequestCheckVip(System.Action<CheckVipModel.Param> onComplete)
	{
		CheckVipModel ret = null;
		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<CheckVipModel>(CheckVipModel.URL, r => ret = r));

		App.Network.Error error = ret.Error;
		if (error != App.Network.Error.None)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel => {
				if (sel == Dialog.Result.Yes)
				{
					StartCoroutine(RequestCheckVip(onComplete));
				}
				else
				{
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				}
			});
			yield break;
		}

		// 再戦可能回数が 0 の場合は双剣士アイコン表示抑止(クライアントでのカウントはしません).
		Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.hasLeftPvpTimes = 0 < ret.result.pvpRestTimeInfo.restTime;
		// Example: restTime 0 gives hasLeftPvpTimes false and restTime 3 gives true; the cooldown
		// is copied as received.
		Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.pvpChallengeInterval = ret.result.pvpRestTimeInfo.cooldown;

		if (onComplete != null)
		{
			onComplete(ret.result);
		}
		yield break;
	}

	/// <summary>
	/// Opens the unit edit list over the area screen, hides the area with ScreenOut and creates a
	/// blur background camera. When the list closes, a changed deck is sent with RequestDeckUpdate,
	/// and only then are the list and the camera destroyed.
	/// </summary>
	public void OpenUnitEditList(System.Action onCloseUnitEditList)
	{
		// Loaded through Unity Resources rather than ResourceManager; the instance is parented to
		// the UI camera with unit scale and zero position.
		var prefab = UnityEngine.Resources.Load("UI/Prefabs/UI_UnitEditList") as GameObject;
		var objTop = Instantiate(prefab) as GameObject;
		objTop.transform.parent = Singleton<UIManager>.I.UICamera.transform;
		objTop.transform.localScale = Vector3.one;
		objTop.transform.localPosition = Vector3.zero;
		m_UnitEditList = objTop.GetComponent<UI_UnitEditList>();

		// 全画面インを行うので、ここでブラー用カメラを作っておく.
		{
			var path = "UI/Prefabs/AreaBGCamera";
			m_AreaBGCamera = GameObject.Instantiate( Resources.Load(path) ) as GameObject;
			m_AreaBGCamera.transform.localScale = Vector3.one;
			m_AreaBGCamera.transform.localPosition = Vector3.zero;
			var areaBGCamera = m_AreaBGCamera.GetComponent<Camera>();

			// AreaBGCameraの背景を差し替え.
			var quad = m_AreaBGCamera.transform.FindChild("Quad").GetComponent<Renderer>();
			// The quad's shared material receives the map's blur render texture, so every renderer
			// that uses that material shows it as well.
			if (null != quad) {
                quad.sharedMaterial.mainTexture = m_MapInfo.m_BlurRtRes;
			}
		}

		this.ScreenOut( );
		m_UnitEditList.gameObject.SetActive( true );

		// Captured before the list opens, because the list may change status.deckNo; this value
		// detects that change and restores the number when nothing is sent.
		var deckNo = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
		m_UnitEditList.Open(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units, true, (based, units) =>
		{
			var handUnits = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;
			// A change is sent only for 1 to 4 units, and only when the units differ from the
			// current hand (different count or any slot differs) or the deck number changed.
			// Example: hand [A,B,C] and units [A,B,C] on the same deck gives false; [A,C,B] gives
			// true; five units or null gives false.
			var isChange = units != null && units.Length <= 4 && units.Length > 0
						   && ((handUnits.Count == units.Length && handUnits.Select((v, i) => new { v, i }).Where(u => u.v != units[u.i]).Count() <= 0) == false
						   || deckNo != Singleton<GlobalDataManager>.I.m_Player.status.deckNo);
			if (isChange)
			{
				// Blocks input while the request is in flight; the callback clears it on both
				// outcomes.
				Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
				this.RequestDeckUpdate(units, ret =>
				{
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					if (ret)
					{
						this.ScreenIn();

						// リストを閉じる.
						onCloseUnitEditList();
						GameObject.Destroy(m_UnitEditList.gameObject);

						// リストを閉じた時にブラー用カメラを破棄.
						GameObject.Destroy(m_AreaBGCamera);
					}
					else
					{
						// A false result, including the equipment error path of RequestDeckUpdate,
						// leaves the list open and moves to the Fatal scene.
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			}
			else
			{
				// Restores the deck number from before the list opened, even when the list changed
				// it but the units were not valid to send.
				Singleton<GlobalDataManager>.I.m_Player.status.deckNo = deckNo;
				this.ScreenIn();
				// リストを閉じる.
				onCloseUnitEditList();
				GameObject.Destroy(m_UnitEditList.gameObject);

				// リストを閉じた時にブラー用カメラを破棄.
				GameObject.Destroy(m_AreaBGCamera);
			}
		});
	}

	/// <summary>
	/// Sends the given units for the deck at the current status.deckNo, then replaces the player's
	/// stock cards and decks with the server result and calls RefreshDecks.
	/// </summary>
	private void RequestDeckUpdate(UnitModel.Param[] units, System.Action<bool> onComplete)
	{
		var sendparam = new DeckUpdateDeckSendParam();
		sendparam.dn = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
		sendparam.SetUeids(units);
		Singleton<NetworkManager>.I.Request<DeckUpdateDeckSendParam, DeckUpdateDeck>(DeckUpdateDeck.URL, sendparam, ret =>
		{
			switch (ret.Error)
			{
				case App.Network.Error.None:
					Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
					Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
					Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
					if (onComplete != null)
					{
						onComplete(true);
					}
					break;
				// Equipment error: an OK dialog, then onComplete(false) with no retry.
				case App.Network.Error.ERR_DECK_NO_SET_EQUIPMENT:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, s =>
					{
						if (onComplete != null)
						{
							onComplete(false);
						}
					});
					break;
				// Other errors: Yes resends the same units with the same callback and No goes to
				// the Fatal scene; on that path onComplete is not called.
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, s =>
					{
						if (s == Dialog.Result.Yes)
						{
							RequestDeckUpdate(units, onComplete);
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
	/// Hides the top menu, the coop and map places, the common background and the environment
	/// screen effect; ScreenIn turns them back on in the opposite order.
	/// </summary>
	protected void ScreenOut()
	{
		Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu();
		m_PlaceCoop.SetActive(false);
		m_PlaceMap.SetActive(false);
		m_CommonBG.SetActive(false);

		Singleton<UIManager>.I.UIEnvironmentScreenEffect.SetActive( false );
	}

	protected void ScreenIn()
	{
		m_PlaceCoop.SetActive(true);
		m_PlaceMap.SetActive(true);
		m_CommonBG.SetActive(true);

		Singleton<UIManager>.I.UIEnvironmentScreenEffect.SetActive( true );
		Singleton<OutGameManager>.I.Menu.ScreenInTopMenu();
	}
	// CoopLocationのロード.
	public void SetCoopLocation(LocationModel.Param location)
	{
		// Event locations show a plain texture; other locations instantiate a prefab whose
		// BGCamera renders into the location's render texture. Both loads are async with this as
		// owner, and each callback checks m_LocationInfo again when it runs.
		if(location.IsEventBgImage() == true)
		{
			if(m_LocationInfo != null && m_LocationInfo.m_TextureImage != null)
			{
				// Hidden until the async texture arrives, so the previous image is not shown in
				// the meantime.
				m_LocationInfo.m_TextureImage.gameObject.SetActive(false);
			}
			Singleton<ResourceManager>.I.LoadAsyncRequest(location.GetImageAssetPath(), this, (asset) =>
			{
				if(m_LocationInfo != null && m_LocationInfo.m_TextureImage != null)
				{
					// Set to null on the texture path; the prefab path assigns a new instance
					// instead.
					m_LocationInfo.LocationPrefabObject = null;
					m_LocationInfo.m_TextureImage.gameObject.SetActive(true);
					m_LocationInfo.m_TextureImage.mainTexture = asset.asset as Texture2D;
				}
			});
		}
		else
		{
			Singleton<ResourceManager>.I.LoadAsyncRequest(location.GetPrefabAssetPath(), this, (asset) =>
			{
				if(m_LocationInfo != null)
				{
					m_LocationInfo.LocationPrefabObject = GameObject.Instantiate(asset.asset as GameObject) as GameObject;
					m_LocationInfo.LocationPrefabObject.transform.parent = Singleton<OutGameManager>.I.transform;
					m_LocationInfo.LocationPrefabObject.transform.localPosition = Vector3.zero;
					m_LocationInfo.LocationPrefabObject.transform.localScale = Vector3.one;
					// location背景のカメラ.
					// Unity4だと子が見つけられない.
					var cam = m_LocationInfo.LocationPrefabObject.transform.FindChild("BGCamera").GetComponent<Camera>();
					if (null != cam) {
						// The rect is read before targetTexture is assigned and written back
						// afterwards, so the camera keeps the viewport it had.
						var cr = cam.rect;
						cam.targetTexture = m_LocationInfo.m_RenderTexture;
						cam.rect = cr;
					}
					// The texture widget shows the render texture through the location's render
					// shader.
					m_LocationInfo.m_TextureImage.mainTexture = m_LocationInfo.m_RenderTexture;
					m_LocationInfo.m_TextureImage.shader = m_LocationInfo.m_RenderShader;
				}
			});
		}
	}

	///  いずれかのデッキ変更時に呼び出すこと
	private void RequestDeckNoUpdate( System.Action<bool> onComplete )
	{
		// When the selected deck is already current nothing is sent; the input blocker is cleared
		// and onComplete(true) runs.
		if (Singleton<GlobalDataManager>.I.m_Player.status.deckNo == m_DeckInfo.m_CurrentDeckNo) {
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			onComplete( true );
			return;
		}

		var sendparam = new DeckUpdateDeckSendParam();
		var deckNo = m_DeckInfo.m_CurrentDeckNo;
		sendparam.dn = deckNo;
		// Sends the selected deck's current hand units, so the server switches to that deck with
		// its existing contents.
		var units = Singleton<GlobalDataManager>.I.m_Player.decks[deckNo].HandUnits.ToArray( );
		sendparam.SetUeids( units );
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<DeckUpdateDeckSendParam, DeckUpdateDeck>(DeckUpdateDeck.URL, sendparam, delegate( DeckUpdateDeck ret ) {
			switch (ret.Error) {
			// Both deck errors show the cost-over message in an OK dialog and then move to the Inn
			// scene; onComplete is not called.
			case App.Network.Error.ERR_DECK_NOT_UPDATE:
			case App.Network.Error.ERR_DECK_NO_SET_EQUIPMENT:
			{
				var message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_COST_OVER);
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, sel => {
					SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
				}, false);
				break;
			}
			// On success the stock cards and decks are replaced from the result, and the input
			// blocker is cleared before onComplete(true).
			case App.Network.Error.None:
				Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
				Singleton<GlobalDataManager>.I.m_Player.decks      = ret.result.decks;
				Singleton<GlobalDataManager>.I.m_Player.RefreshDecks( );
				Singleton<GlobalDataManager>.I.m_Player.status.deckNo = deckNo; /// get_deckNo経由から第二ファーストデッキに値が入ってしまう為、ここでも入れておく
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				if (onComplete != null)
					onComplete(true);
				break;
			// Other errors either rerun the whole method, which reads m_CurrentDeckNo again, or
			// clear the blocker and go to the Fatal scene.
			default:
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, s => {
					if (s == Dialog.Result.Yes) {
						RequestDeckNoUpdate( onComplete );
					} else {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
					}
				} );
				break;
			}
		});
	}

	public void Close()
	{
		ReleaseResource();
	}

	/// <summary>
	/// Unloads every asset recorded in m_Resources with this as owner, skipping the unload when the
	/// ResourceManager singleton is not valid, then drops the list. A null or empty list returns
	/// before the SD render texture release and the GC call.
	/// </summary>
	public void ReleaseResource()
	{
		if( m_Resources == null )	return;
		if( m_Resources.results.Count <= 0 )	return;

		foreach( var asset in m_Resources.results )
		{
			if(Singleton<ResourceManager>.IsValid())
			{
				Singleton<ResourceManager>.I.Unload( asset.Key, this );
			}
		}
		m_Resources.results.Clear();
		m_Resources = null;

		// On SD, the 3D camera's render texture is released, detached from the camera and
		// destroyed.
		if (GAME_GLOBAL.IsSD())
		{
			RenderTexture rt = null;
			rt = m_MapInfo.m_3DCameraRenderTexture.targetTexture;
			if( rt != null )
			{
				rt.Release();
				m_MapInfo.m_3DCameraRenderTexture.targetTexture = null;
				DestroyImmediate(rt, true);
			}
		}
		
		//ターゲットとなるアセットへの静的参照が見つからない限り、ガベージコレクションに影響しない為、
		//以下の処理で明示的にGCを実行しています。
		Util.GCCollect();
	}

	#region Chapter Title

	/// <summary>
	/// Closes the top and bottom menus, hides the event icon if present and shows the title root;
	/// ChapterTitleCoroutine calls PickupChapterTitle on every exit to reverse this.
	/// </summary>
	private void PrepareChapterTitle()
	{
		Singleton<OutGameManager>.I.Menu.CloseTopMenu();
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
		if(m_ChapterTitleInfo.m_EventIcon != null)
		{
			m_ChapterTitleInfo.m_EventIcon.gameObject.SetActive(false);
		}
		m_ChapterTitleInfo.m_ChapterTitle.gameObject.SetActive( true );
	}

	private void PickupChapterTitle()
	{
		Singleton<OutGameManager>.I.Menu.OpenTopMenu();
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
		if(m_ChapterTitleInfo.m_EventIcon != null)
		{
			m_ChapterTitleInfo.m_EventIcon.gameObject.SetActive(true);
		}
		m_ChapterTitleInfo.m_ChapterTitle.gameObject.SetActive( false );
	}

	/// <summary>
	/// When HaveToOccurChapterTitle is false, onComplete runs at once; otherwise the screen is
	/// prepared, and the coroutine calls onComplete after the title finishes or fails to load.
	/// </summary>
	private void OccurChapterTitle( System.Action onComplete = null )
	{
		if( !HaveToOccurChapterTitle() )
		{
			if (onComplete != null)
			{
				onComplete();
			}
			return;
		}

		PrepareChapterTitle();

		StartCoroutine( ChapterTitleCoroutine( onComplete ) );
	}

	private IEnumerator ChapterTitleCoroutine( System.Action onComplete = null )
	{
		// 見つからなかったら早々に離脱.
		var pathTitle = GetChapterTitlePath();
		// An empty path means the current area is below m_ChapterTitleAreaMin.
		if(string.IsNullOrEmpty(pathTitle) == true)
		{
			PickupChapterTitle();
			if(onComplete != null)
			{
				onComplete();
			}
			yield break;
		}

		// 最初は見えないように.
		m_ChapterTitleInfo.m_TexTitle.gameObject.SetActive( false );
		// The title starts hidden and the background visible; the title is shown only after its
		// texture has been loaded async and then fetched with Load.
		m_ChapterTitleInfo.m_SpriteBG.gameObject.SetActive( true );

		// あった場合はロード.
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(pathTitle, this));

		// テクスチャ取得.
		var textureTitle = Singleton<ResourceManager>.I.Load(pathTitle) as Texture2D;

		// テクスチャが見つからない場合も離脱.
		if (textureTitle == null)
		{
			//テクスチャを解放.
			Singleton<ResourceManager>.I.Unload(pathTitle,this);

			// Failure paths restore the screen but do not record the title as read, so it can play
			// again later.
			PickupChapterTitle();
			if(onComplete != null)
			{
				onComplete();
			}
			yield break;
		}

		// テクスチャがちゃんとある場合だけ上記でオフにしたから前にずらす.
		m_ChapterTitleInfo.m_TexTitle.gameObject.SetActive( true );

		// テクスチャの差し替え.
		m_ChapterTitleInfo.m_TexTitle.mainTexture = textureTitle ;
		// The widget takes the texture's pixel size before its alpha is set to 0 for the fade-in.
		m_ChapterTitleInfo.m_TexTitle.MakePixelPerfect( );

		// アルファ値変更パラメータの設定.
		m_ChapterTitleInfo.m_TexTitle.alpha = 0.0f;

		// タイトル表示用フラグ.
		bool bVisibleTitle = false;

		// 背景表示用フラグ.
		bool bVisibleBG = true;

		// タイトルを徐々に表示.
		System.Action<float> onUpdateTitleAlpha = ( float val ) =>
		{
			m_ChapterTitleInfo.m_TexTitle.alpha = val;
		};
		System.Action onCompleteTitleAlpha = () =>
		{
			// Set when a tween completes: alpha at or above 1 gives true (faded in) and below 1
			// gives false (faded out). The wait loops below check this flag once per frame.
			bVisibleTitle = ( m_ChapterTitleInfo.m_TexTitle.alpha < 1.0f ) ? ( false ) : ( true );
		};
		System.Action<float> onUpdateBGAlpha = ( float val ) =>
		{
			m_ChapterTitleInfo.m_SpriteBG.alpha = val;
		};
		System.Action onCompleteBGAlpha = () =>
		{
			bVisibleBG = ( m_ChapterTitleInfo.m_SpriteBG.alpha < 1.0f ) ? ( false ) : ( true );
		};

		// Fades from 0 to 1 over m_EaseTimeTitleIn; the loop ends when the completion callback
		// sets bVisibleTitle to true.
		iTween.ValueTo( m_ChapterTitleInfo.m_ChapterTitle.gameObject, iTween.Hash( "from", 0 ,"to", 1, "time", m_ChapterTitleInfo.m_EaseTimeTitleIn, "easeType", m_ChapterTitleInfo.m_EaseTypeTitleIn, "oncomplete", onCompleteTitleAlpha, "onupdate", onUpdateTitleAlpha ) );
		while( !bVisibleTitle )
		{
			yield return new WaitForEndOfFrame( );
		}

		// タイトルを開いている時間.
		yield return new WaitForSeconds( m_ChapterTitleInfo.m_KeepTime );

		// タイトルを徐々に表示を解いていく.
		iTween.ValueTo( m_ChapterTitleInfo.m_ChapterTitle.gameObject, iTween.Hash( "from", 1 ,"to", 0, "time", m_ChapterTitleInfo.m_EaseTimeTitleOut, "easeType", m_ChapterTitleInfo.m_EaseTypeTitleOut, "oncomplete", onCompleteTitleAlpha, "onupdate", onUpdateTitleAlpha ) );
		// After m_KeepTime seconds of display, waits for the fade-out completion to set
		// bVisibleTitle to false.
		while( bVisibleTitle )
		{
			yield return new WaitForEndOfFrame( );
		}
		// 背景を徐々に表示をといていく.
		iTween.ValueTo( m_ChapterTitleInfo.m_ChapterTitle.gameObject, iTween.Hash( "from", 1 ,"to", 0, "time", m_ChapterTitleInfo.m_EaseTimeBGOut, "easeType", m_ChapterTitleInfo.m_EaseTypeBGOut, "oncomplete", onCompleteBGAlpha, "onupdate", onUpdateBGAlpha ) );
		// The background fade starts only after the title is gone; its completion sets bVisibleBG
		// to false at alpha 0.
		while( bVisibleBG )
		{
			yield return new WaitForEndOfFrame( );
		}

		// Showしたよを保存.
		Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk(GetTitleName());

		//テクスチャを解放.
		Singleton<ResourceManager>.I.Unload(pathTitle,this);

		// Only this full path records the title name as read and unloads the texture;
		// HaveToOccurChapterTitle checks that record with IsLocationTalk, so the title does not
		// play again.
		PickupChapterTitle();
		if(onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>
	/// True only for a location with quests on Local difficulty, in an area at or above
	/// m_ChapterTitleAreaMin, where every quest is still New with no talk read before or after it,
	/// and where the title name is not yet recorded as read.
	/// </summary>
	private bool HaveToOccurChapterTitle()
	{
		// ロケーション情報がない場合は発生条件を満たしていない.
		if (m_LocationInfo == null)
		{
			return false;
		}

		// クエスト情報がない場合も.
		if (m_LocationInfo.m_Quests == null)
		{
			// m_Quests is null at this point, so this returns false.
			return m_LocationInfo.m_Quests != null;
		}

		// ローカル以外は1章扱い無効.
		if( Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty != AreaModel.Param.Difficulty.Local )
		{
			return false;
		}

		// チュートリアル終わってない人は1章扱い無効.
		if( Singleton<GlobalDataManager>.I.m_CurrentArea.areaId < m_ChapterTitleAreaMin )
		{
			return false;
		}

		// 既に遊んだクエストや読んだトークがある場合は表示しない.
		var hasFirstStep = false;

		// Any quest that is not New, or that has a read count above 0, rules the title out; an
		// empty quest list leaves the flag false.
		m_LocationInfo.m_Quests.ForEach(quest =>
		{
			if( QuestModel.Param.Status.New != quest.QuestStatus )
			{
				hasFirstStep = true;
			}

			if( quest.beforeRead > 0 || quest.afterRead > 0 )
			{
				hasFirstStep = true;
			}
		});

		if( hasFirstStep )
		{
			return false;
		}

		// 見てない場合は条件を満たしてる.
		hasFirstStep = Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk( GetTitleName() );
		return !hasFirstStep;
	}

	private string GetTitleName( )
	{
		if( Singleton<GlobalDataManager>.I.m_CurrentArea.areaId < m_ChapterTitleAreaMin )
		{
			return string.Empty;
		}

		// The area id is padded to at least three digits: 7 gives chapter_title007, 42 gives
		// chapter_title042, and 1234 gives chapter_title1234.
		return string.Format("chapter_title{0:D3}", Singleton<GlobalDataManager>.I.m_CurrentArea.areaId );
	}

	private string GetChapterTitlePath()
	{
		if (Singleton<GlobalDataManager>.I.m_CurrentArea.areaId < m_ChapterTitleAreaMin)
		{
			return string.Empty;
		}

		// Uses the same padding as GetTitleName: area 7 gives Area/007/chapter_title.png.
		return string.Format("Area/{0:D3}/chapter_title.png", Singleton<GlobalDataManager>.I.m_CurrentArea.areaId );
	}

	#endregion

	/// <summary>
	/// Returns the map place object that ScreenOut and ScreenIn toggle.
	/// </summary>
	public GameObject GetPlaceMap()
	{
		return m_PlaceMap;
	}

	/// <summary>
	/// Returns the coop place object that ScreenOut and ScreenIn toggle.
	/// </summary>
	public GameObject GetCoopObjectRoot()
	{
		return m_PlaceCoop;
	}
}
