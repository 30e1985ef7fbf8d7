/*
 * Runs the menu side of the game as a state machine plus a scene switcher. Start enters
 * State_Init, which hands off through State_ServerSelect to State_Exec; State_Exec builds the
 * persistent menu, extra menu and IM board once, then opens m_DefaultScene. ChangeScene fades to
 * black and starts ChangeScene_Impl. ChangeScene_Impl runs the previous scene's CloseGroup
 * teardown, frees caches, checks asset bundle versions, builds the new scene's UI and fades back
 * in once that UI reports it opened. Update re-evaluates the extra menu's visibility every frame,
 * and a separate coroutine checks the startup download bundles, sending failures to Fatal or
 * StartupDownload.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class OutGameManager : Singleton<OutGameManager>
{
	/// <summary>
	/// Built once in State_Exec and kept across scene changes; ChangeScene's fade-out callback
	/// slides its screens in and closes all its panels before each new scene loads.
	/// </summary>
	public UI_Menu Menu
	{
		get;
		private set;
	}
	public UI_ExtraMenu ExtraMenu
	{
		get;
		private set;
	}

	public UI_IMBoard IMBoard
	{
		get;
		private set;
	}

	/// <summary>
	/// Every value except Inn, Pvpdeck, Pvp_charts_Deck, Pvpai, GoToInGame, Town and CoffeeBar is
	/// turned into a prefab path by appending its name to "UI/Prefabs/UI_" in ChangeScene_Impl, so
	/// a new value needs a matching prefab or its own case. None in m_NextScene means no change is
	/// pending.
	/// </summary>
	public enum Scene
	{
		None,
		Dream,
		Intro,
		Title,
		World,
		Area,
		Inn,
		Portal,
		Gacha,
		Friend,
		GoToInGame,
		Town,
		CharaEvolu,
		CharaSecondEvolu,
		Explore,
		Fatal,
		StartupDownload,
		Pvpdeck,
		Pvp_charts_Deck,
		Pvpai,
		Reset,	
		CoffeeBar,
		Debris,	//デブリ
        Guild,  //ギルドイベント入り口
        Point,  //ポイントイベント
        PointEvent,
        Result, //結果発表
        Quest,
    }

	public abstract class State_Base : StateBase<OutGameManager>
	{
		public State_Base( OutGameManager owner ) : base( owner ) {}
	}

	public class State_Init : State_Base
	{
		public State_Init( OutGameManager owner ) : base( owner ) {}
		/// <summary>
		/// Runs once at startup. The old cache is cleared only when the old directory exists and
		/// the global flag is still unset.
		/// </summary>
		public override void OnEnter(IState prevState)
		{
            Native.CheckReferrerSendToAppBrowser();
			Singleton<UIManager>.I.CommonUI.OpenTouchEffect();
			Singleton<NetworkManager>.I.LeaveSession();
			RenderSettings.fog = false;

            if (NetworkManager.HasOldCacheDirectory && !GlobalDataManager.IsOldCacheRemoved)
            {
                // The flag is raised before the clear, so a later State_Init does not repeat the
                // clear.
                GlobalDataManager.IsOldCacheRemoved = true;
                Singleton<GlobalDataManager>.I.ClearOldCache();
            }
		}
		public override IState Update()
		{
			// Hands back State_ServerSelect as the next state after the first update.
			return new State_ServerSelect( owner );
		}
	}
	/// <summary>
	/// サーバー接続
	/// 旧　TitleManagerを参照
	/// </summary>
	public class State_ServerSelect : State_Base
	{
		public State_ServerSelect( OutGameManager owner ) : base( owner ) {}
		public override void OnEnter(IState prevState)
		{
			// Moves straight on to State_Exec from OnEnter. No server is chosen in this state.
			owner.m_StateContext.SetState( new State_Exec( owner ) );
		}
	}

	public class State_Exec : State_Base
	{
		public State_Exec( OutGameManager owner ) : base( owner ) {}
		public override void OnEnter(IState prevState)
		{
			// Guards on Menu so that re-entering this state does not create duplicate menus. The
			// extra menu is built only together with Menu and is parented under the slot Menu
			// provides.
			if( owner.Menu == null )
			{
				GameObject menu = (GameObject)GameObject.Instantiate( Resources.Load("UI/Prefabs/UI_Menu"));
				menu.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
				menu.transform.localScale = Vector3.one;
				owner.Menu = menu.GetComponent<UI_Menu>();

				owner.ExtraMenu = null;

				GameObject extraMenuParentObject = owner.Menu.GetExtraMenuParentObject();

				GameObject extraMenuObject = (GameObject)GameObject.Instantiate(Resources.Load("Resources_CN/UI/Prefabs/UI_ExtraMenu"));
				extraMenuObject.transform.parent = extraMenuParentObject.transform;
				extraMenuObject.transform.localScale = Vector3.one;
				// Puts the extra menu 1000 units below its parent's origin, i.e. local position
				// (0, -1000, 0).
				extraMenuObject.transform.localPosition = Vector3.down * 1000.0f;

				owner.ExtraMenu = extraMenuObject.GetComponent<UI_ExtraMenu>();
				owner.ExtraMenu.Open();
			}
			if( owner.IMBoard == null )
			{
					GameObject go = (GameObject)GameObject.Instantiate( Resources.Load("Resources_CN/UI/Prefabs/IM/UI_IMBoard" ) );
					go.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
					go.transform.localScale = Vector3.one;
					go.transform.localPosition = Vector3.zero;
					owner.IMBoard = go.GetComponent<UI_IMBoard>();
					// Starts hidden. While it is active, Update keeps the extra menu hidden.
					owner.IMBoard.gameObject.SetActive( false );
			}
			// forceChange defaults to true, so the default scene opens even if it equals
			// m_CurrentScene.
			owner.ChangeScene( OutGameManager.m_DefaultScene );
		}
	}

	/// <summary>
	/// Between the action run in ChangeScene and the swap in ChangeScene_Impl, m_NextScene holds
	/// the target and ChangeScene ignores every other request.
	/// </summary>
	private OutGameManager.Scene m_CurrentScene = OutGameManager.Scene.None;
	private OutGameManager.Scene m_NextScene = OutGameManager.Scene.None;
	/// <summary>
	/// Static, so other code can change which scene State_Exec opens first, as long as it does so
	/// before State_Exec runs.
	/// </summary>
	public static OutGameManager.Scene m_DefaultScene = OutGameManager.Scene.Title;
	/// <summary>
	/// When set, ChangeScene passes its switch action here instead of running it. The action clears
	/// this field, so a hook covers one change only. A hook that never calls the action leaves the
	/// change undone.
	/// </summary>
	public System.Action<System.Action> m_OnChangeScene = null;

	/// <summary>
	/// Cached Inn UI shared by the Inn, Pvpdeck and Pvp_charts_Deck scenes. The Inn refresh methods
	/// and the Inn loading cases in ChangeScene_Impl read it.
	/// </summary>
	private UIController m_GroupInn = null;
	private UIController m_CurrentGroup = null;

	/// <summary>
	/// Used as the duration of both the fade to black in ChangeScene and the fade back in after the
	/// new UI opens.
	/// </summary>
	[SerializeField]
	private float m_FadeTimeSec;
	public float FadeTimeSec
	{
		get { return m_FadeTimeSec; }
	}

	private TownManager m_TownManager;

	private UIStateContext<State_Base> m_StateContext = new UIStateContext<State_Base>();

	protected override void Awake()
	{
		base.Awake();

		if( Singleton<TransitionManager>.IsValid() )
		{
			// A zero-length fade-out makes the screen start black before the first state runs.
			Singleton<TransitionManager>.I.FadeOut( 0.0f, 0.0f );
		}
		camera.backgroundColor = Color.black;

		if (GAME_GLOBAL.OpenSoundSEPackage()) {
			ResourceManager.I.LoadSoundSEForSD();
		}
	}

	private void Start()
	{
		m_StateContext.SetState( new State_Init( this ) );
	}

	void Update()
	{
		// The state machine advances first; after that the extra menu visibility is decided by the
		// first rule that matches: co-op, then an open IM board, then a tutorial before the
		// EXTRA_MENU step, then the scene rules.
		m_StateContext.Update();

		if (ExtraMenu != null)
		{
			// CO-OP内 [AT] ALL
			if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
			{
				if (ExtraMenu.gameObject.activeSelf) {
					ExtraMenu.gameObject.SetActive(false);
				}
			}
			else if( IMBoard != null && IMBoard.gameObject.activeSelf )
			{
				if( ExtraMenu.gameObject.activeSelf )
				{
					ExtraMenu.gameObject.SetActive(false);
				}

			}
			else if (Singleton<GlobalDataManager>.I.m_Tutorial != null && Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial()
				&& Singleton<GlobalDataManager>.I.m_Tutorial.CurrentStep < Tutorual.Step.EXTRA_MENU)
			{
				if (ExtraMenu.gameObject.activeSelf)
				{
					ExtraMenu.gameObject.SetActive(false);
				}
			}

			else
			{
				// 募集中、フレンドリクエスト、珠金剛交換申請保持メニュー表示処理
				if( GetCurrentScene() == Scene.Area )
				{
					Transform trans;
					// Looks for the instantiated name "UI_Area(Clone)" first and falls back to the
					// plain name.
					trans = Singleton<UIManager>.I.UIParent.transform.FindChild( "UI_Area(Clone)" );
					if( trans == null )
						trans = Singleton<UIManager>.I.UIParent.transform.FindChild( "UI_Area" );
					if( trans != null )
					{
						UI_Area ui_Area = trans.GetComponent<UI_Area>();
						if( ui_Area != null && UI_Area.current_ui_area.isInPVP() == false )
						{
							// Outside PvP the menu should be visible exactly when
							// GetEnterMapProcess is false. Example: the menu is active and the
							// process returns true; the two match, so SetActive(false) hides it.
							// When they differ, nothing is changed.
							if( ExtraMenu.gameObject.activeSelf == ui_Area.GetEnterMapProcess() )
							{
								ExtraMenu.gameObject.SetActive( !ui_Area.GetEnterMapProcess() );
							}
						}
						else if( ui_Area != null && UI_Area.current_ui_area.isInPVP() == true )
						{//エリア内でPvP戦闘中は必ず表示するように変更
							if( ExtraMenu.gameObject.activeSelf == false )
							{
								ExtraMenu.gameObject.SetActive( true );
							}
						}
					}
				}
				else if( !ExtraMenu.gameObject.activeSelf )
				{
					ExtraMenu.gameObject.SetActive( true );
				}
			}
		}
	}

	protected override void OnDestroy()
	{
		if (m_TownManager != null)
		{
			// Destroys the TownManager component that ChangeScene_Impl created and parented under
			// this object.
			DestroyImmediate(m_TownManager);
			m_TownManager = null;
		}

		base.OnDestroy();
	}

	// 現在のシーン
	public OutGameManager.Scene GetCurrentScene()
	{
		return m_CurrentScene;
	}

	// 次のシーン
	public OutGameManager.Scene GetNextScene()
	{
		return m_NextScene;
	}

	// 宿屋の武器ソート[AT] All　送信結果クリア処理後
	public void RefreshInnWeaponUI()
	{
		// Does nothing when the Inn UI was never built or has been closed, because RM_CreateInn's
		// teardown sets m_GroupInn to null.
		if (m_GroupInn == null) return;
		((UI_Inn)m_GroupInn).InitWeaponUI();
	}

	// 宿屋のアクセサリーソート
	public void RefreshInnAccessoryUI()
	{
		if( m_GroupInn == null ) return;
		((UI_Inn)m_GroupInn).InitAccessoryUI();
	}
	

	/// <summary>
	/// Ignored while another change is pending. With forceChange false, a request for the current
	/// scene is also dropped: if current is Town, ChangeScene(Town, false) returns, while
	/// ChangeScene(Town) reloads Town.
	/// </summary>
	public void ChangeScene( Scene scene, bool forceChange = true )
	{
		if( m_NextScene != Scene.None ) return;
		if( forceChange == false && m_CurrentScene == scene ) return;

		System.Action ChangeScene = () => {
			// Checked when the action runs, not when ChangeScene is called. During the first-quest
			// tutorial this rewrites the captured scene, so a request for Area opens Intro
			// instead.
			if( Singleton<GlobalDataManager>.I.m_Tutorial.IsInGameFirstQuestTutorial()
				&& scene == OutGameManager.Scene.Area )
			{
				scene = OutGameManager.Scene.Intro;
			}

			m_OnChangeScene = null;
			// m_NextScene is set only here. If m_OnChangeScene holds the action back, repeated
			// ChangeScene calls still reach the hook.
			m_NextScene = scene;

			if (ExtraMenu != null) ExtraMenu.HideExtraMenu(false);

			TransitionManager.TransitionInfo info = new TransitionManager.TransitionInfo();
			info.time = m_FadeTimeSec;
			info.isShowHint = true;
			// Because m_NextScene was just set to scene, this holds only when Scene.None was
			// requested and SceneManager has no old scene.
			if( m_NextScene == Scene.None && SceneManager.OldScene == SceneManager.Scene.None )
			{
				info.isShowHint = false;
			}
			if( m_NextScene == Scene.GoToInGame )
			{
				info.isShowHint = false;
			}
			if( m_CurrentScene == Scene.CoffeeBar || m_NextScene == Scene.CoffeeBar )
			{
				info.isShowHint = false;
			}
			//完全にゲーム終了するときはローディングバナー表記非表示
			if( Singleton<GlobalDataManager>.I.DL_DownloadScene )
			{
				info.isShowHint = false;
			}
			// Runs once the screen is fully black: it drops the frontal collider, resets the menu,
			// and then starts the swap coroutine.
			info.onComplete = () => {
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

				if( Menu != null )
				{
					Menu.ScreenInTopMenu(0.0f);
					Menu.ScreenInItemAndMenu(0.0f);
					Menu.ScreenInBottomMenu(0.0f);
					Menu.CloseAll();
				}
				// フェードで真っ暗
				StartCoroutine(ChangeScene_Impl());

				return;
			};

			Singleton<TransitionManager>.I.ColorOut(info);
			return;
		};

		if (m_OnChangeScene != null) m_OnChangeScene(ChangeScene);
		else ChangeScene();
	}

	/// <summary>
	/// Teardown for the current scene, set by whichever branch built it and run at the start of the
	/// next change. Town and CoffeeBar close asynchronously and raise isCloseWait, which holds the
	/// coroutine until their close finishes.
	/// </summary>
	private System.Action CloseGroup = null;
	private bool isCloseWait = false;
	private IEnumerator ChangeScene_Impl()
	{
		if (CloseGroup != null)
		{
			CloseGroup();
			while (isCloseWait) { yield return new WaitForEndOfFrame(); }
			CloseGroup = null;
			isCloseWait = false;
		}

		// Clearing m_NextScene here opens ChangeScene to new requests while the rest of this
		// coroutine is still loading.
		OutGameManager.Scene lastScene = m_CurrentScene;
		m_CurrentScene = m_NextScene;
		m_NextScene = Scene.None;

		// Groups of three end-of-frame waits come before and after each cleanup and garbage
		// collection.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		// 後で宿屋を使わないためすぐdestroyして良い
		if ( m_GroupInn != null) {
			ResourceManager.I.Unload(m_GroupInn);
		}

		if ( CharacterManager.IsValid() ) {
			ResourceManager.I.Unload(CharacterManager.I);
		}

		if (SoundManager.IsValid())
		{
			SoundManager.I.ClearAudioCache();
			SoundManager.I.UnloadImmediate();
		}

		EffectManager.I.ClearEffectCache();
		ResourceManager.I.CheckRemoveAllAsset( false );

		// クエスト突入時のアウトゲームリソースはFalse時もEffectManager以外を開放する
		EffectManager.I.CleanUpQuestEffects();

		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		Util.GCCollect();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		// Reset, CoffeeBar, Title, GoToInGame and Fatal skip the server version check. A failed
		// request only skips UpdateAssetBundleVersionRequest; the scene still loads.
		switch( m_CurrentScene )
		{
		case Scene.Reset:
		case Scene.CoffeeBar:
		case Scene.Title: //タイトルはインストール直後にチェックするので不要
		case Scene.GoToInGame:
		case Scene.Fatal:
			break;
		default:
			{
				bool isSuccess = false;
				bool isExec = true;
				
				Singleton<NetworkManager>.I.Request<AssetBundleVersionModel>( AssetBundleVersionModel.URL,
					(AssetBundleVersionModel ret) =>
					{
						isSuccess = ret.Error == App.Network.Error.None;
						isExec = false;

						Singleton<GlobalDataManager>.I.UseSplitBundle = ret.useSplitBundle;
					},
					string.Empty );
		
				// Spins frame by frame until the response callback clears isExec.
				while ( isExec )
				{
					yield return new WaitForEndOfFrame();
				}
	
				if ( isSuccess )
				{
					isExec = true;
					Singleton<GlobalDataManager>.I.UpdateAssetBundleVersionRequest(() =>
						{
							isExec = false;
						});
					while ( isExec )
					{
						yield return new WaitForEndOfFrame();
					}
				}
			}
			break;
		}

		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		Util.GCCollect();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		switch( m_CurrentScene )
		{
		// Intro and CoffeeBar wait until effects are ready before their UI is built.
		case Scene.Intro:
		case Scene.CoffeeBar:
			if( EffectManager.I.IsReady == false ) {
				EffectManager.I.LoadRequest();
			}

			while( EffectManager.I.IsReady == false ) {
				yield return new WaitForEndOfFrame();
			}
			break;
		}

		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		Util.GCCollect();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		// 宿屋遷移前はBG等の非同期読み込みを行う
		switch( m_CurrentScene )
		{
		// The Inn background starts loading before RM_CreateInn activates the UI. Entering the
		// game cancels that load.
		case Scene.Inn:
			if( m_GroupInn != null ) ((UI_Inn)m_GroupInn).LoadAsyncBG();
			break;
		case Scene.GoToInGame:
			//宿屋の非同期BG読み込みキャンセル
			if( m_GroupInn != null ) ((UI_Inn)m_GroupInn).Cleanup();
			break;
		}

		// Resetシーンでは事前にコード削除
		switch( m_CurrentScene )
		{
		// Reset and Fatal clear the temporary token and destroy GAME_GLOBAL before their UI is
		// created.
		case Scene.Reset:
			Singleton<NetworkManager>.I.m_TokenTemp = null;

			GAME_GLOBAL.I.Destroy();

			break;
		case Scene.Fatal:
			Singleton<NetworkManager>.I.m_TokenTemp = null;

			GAME_GLOBAL.I.Destroy();

			break;
		}

		switch( m_CurrentScene )
		{
		default:
//---------!!!INGAMEやダイアログリザルトの通信エラー時にここにきてしまう!
			GameObject go;
			// Example: Scene.Portal loads "UI/Prefabs/UI_Portal". Reset and Fatal also take this
			// path.
			go = (GameObject)Instantiate( Resources.Load( "UI/Prefabs/UI_" + m_CurrentScene.ToString() ) );
			m_CurrentGroup = go.GetComponent<UIController>();
			m_CurrentGroup.transform.parent = Singleton<UIManager>.I.UIParent.transform;
			m_CurrentGroup.transform.localScale = Vector3.one;

			CloseGroup = () => {
				m_CurrentGroup.Close();
				Destroy(m_CurrentGroup.gameObject);
				m_CurrentGroup = null;
			};

			break;
		// These three scenes share the cached Inn UI.
		case Scene.Inn:
			RM_CreateInn();
			break;
		case Scene.Pvpdeck:
			RM_CreateInn();
			break;
		case Scene.Pvp_charts_Deck:		//編成
			RM_CreateInn();
			break;
		case Scene.Pvpai:	//Pvpai は リリース用仮作成
			SceneManager.ChangeScene(SceneManager.Scene.Pvpai);
			break;
		case Scene.GoToInGame:
			SceneManager.ChangeScene(SceneManager.Scene.InGame);
			// Leaves without opening a group or fading back in, so the new scene owns the
			// transition.
			yield break;//CoroutineならReturn
		case Scene.Town:
		{
			// TownManager is built once and later resumed. It is never put into m_CurrentGroup, so
			// the Open and fade-in step after the switch does not run for Town.
			if (m_TownManager == null)
			{
				GameObject townManagerObject = (GameObject)Instantiate(Resources.Load("Town/Prefabs/TownManager"));
				m_TownManager = townManagerObject.GetComponent<TownManager>();
				m_TownManager.transform.parent = this.transform;
			}
			else
			{
				m_TownManager.Resume();
			}

			CloseGroup = () => {
				isCloseWait = true;
				// Suspend's return value replaces m_TownManager, and the close wait ends only when
				// its callback fires.
				m_TownManager = m_TownManager.Suspend(() => { isCloseWait = false; });
			};
			yield break;
		}
		case Scene.CoffeeBar:
			go = (GameObject)Instantiate( Resources.Load( "Resources_CN/UI/Prefabs" + UI_CoffeeBar.UI_PATH ) );
			m_CurrentGroup = go.GetComponent<UIController>();
			m_CurrentGroup.transform.parent = Singleton<UIManager>.I.UIParent.transform;
			m_CurrentGroup.transform.localScale = Vector3.one;
			((UI_CoffeeBar) m_CurrentGroup).m_OnClose = ( UnitModel.Param[] units ) => {
				isCloseWait = false;
				Destroy(m_CurrentGroup.gameObject);
				m_CurrentGroup = null;
			};

			CloseGroup = () => {
				if( null != m_CurrentGroup ) {
					isCloseWait = true;
					m_CurrentGroup.Close();
				}
			};

			break;
		case Scene.Explore:
			// Destroys the cached Inn object and the TownManager component before building the
			// Explore UI.
			if( m_GroupInn != null ) { DestroyImmediate(m_GroupInn.gameObject); }
			if( m_TownManager != null) { DestroyImmediate(m_TownManager); }
			go = (GameObject)Instantiate( Resources.Load("UI/Prefabs/UI_" + m_CurrentScene.ToString() ) );
			m_CurrentGroup = go.GetComponent<UIController>();
			m_CurrentGroup.transform.parent = Singleton<UIManager>.I.UIParent.transform;
			m_CurrentGroup.transform.localScale = Vector3.one;

			CloseGroup = () => {
				m_CurrentGroup.Close();
				Destroy(m_CurrentGroup.gameObject);
				m_CurrentGroup = null;
			};
			break;
		}

		if (m_CurrentGroup != null) {

			// When Open reports true the screen fades in; when it reports false the game switches
			// to Fatal, which is accepted because m_NextScene is already None.
			m_CurrentGroup.Open( (ret) => {
				if( ret == true )
				{
					TransitionManager.TransitionInfo info = new TransitionManager.TransitionInfo();
					info.time = m_FadeTimeSec;

					// ショップリンクバナー表示のための調整用
					info.onComplete = () => {
						// Checks the condition again after the fade-in. For Inn, Portal and Gacha
						// it sets the one-time flag, shows the registration prompt and lowers the
						// collider raised before the fade.
						if ( !Singleton<UIManager>.IsValid() || !Singleton<UIManager>.I.popAdcancedCondition()) {
							return;
						}
						Singleton<UIManager>.I.m_IsCheckRecommendRegistOnetime = true;

						switch(m_CurrentScene) {
						case Scene.Inn:
						case Scene.Portal:
						case Scene.Gacha:
							Singleton<UIManager>.I.ShowRecommendAdvancedRegister(delegate () {
							});
							// ダイアログで二重ドロップが出来てしまうようにダイアログ表示に
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
							break;
						}
					};

					// For the same three scenes, raises the visible frontal collider before the
					// fade-in so touches are blocked until the prompt is shown.
					if(Singleton<UIManager>.IsValid() && Singleton<UIManager>.I.popAdcancedCondition()) {
						switch(m_CurrentScene) {
						case Scene.Inn:
						case Scene.Portal:
						case Scene.Gacha:
							Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
							Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;
							break;
						}
					}
					// 終了

					Singleton<TransitionManager>.I.ColorIn(info);
				}
				else
				{
					ChangeScene( Scene.Fatal );
				}
			} );
		}

		switch(m_CurrentScene) {
		case Scene.Point:
			// Point records where it was entered from only when it came from Area or Guild; the
			// cast expects the Point group to be a UI_Point.
			if(lastScene == Scene.Area || lastScene == Scene.Guild)
			{
				((UI_Point) m_CurrentGroup).BackScene = lastScene;
			}
			break;
		}
	}

	private void RM_CreateInn()
	{
		// Builds the Inn UI inactive and only once. Its teardown destroys it, sets m_GroupInn to
		// null so the next visit rebuilds it, and runs a garbage collection.
		if(m_GroupInn == null) {
				GameObject go;
				go = (GameObject)Instantiate( Resources.Load("UI/Prefabs/UI_Inn") );
				go.transform.parent = Singleton<UIManager>.I.UIParent.transform;
				go.transform.localScale = Vector3.one;
				m_GroupInn = go.GetComponent<UIController>();
				m_GroupInn.gameObject.SetActive(false);
		}

		// UI生成は非アクティブで行われるため戻す
		m_GroupInn.gameObject.SetActive(true);

		m_CurrentGroup = m_GroupInn;

		CloseGroup = () => {
			m_CurrentGroup.Close();
			Destroy(m_CurrentGroup.gameObject);
			m_CurrentGroup = null;
			m_GroupInn = null;
		
			Util.GCCollect();
		};
	}

	#region バージョンチェック
	/// <summary>
	/// On error the user gets a Yes/No dialog: Yes retries the request by calling itself, and No
	/// reports false. Success stores the split-bundle flag and reports true.
	/// </summary>
	private void RequestAssetBundleVersionList(System.Action<bool> onComplete)
	{
		Singleton<NetworkManager>.I.Request<AssetBundleVersionModel>(AssetBundleVersionModel.URL,
			delegate (AssetBundleVersionModel ret)
			{
				App.Network.Error error = ret.Error;
				if ( error == App.Network.Error.None ) {
					Singleton<GlobalDataManager>.I.UseSplitBundle = ret.useSplitBundle;
					onComplete.Invoke(true);
				}
				else
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (result) =>
						{
							if( result == Dialog.Result.Yes )
							{
								RequestAssetBundleVersionList(onComplete);
							}
							else
							{
								onComplete.Invoke(false);
							}
						});
				}
			}, string.Empty);
	}

	/// <summary>
	/// Fetches the version list, updates the bundle versions, then reads the startup asset list. A
	/// failed fetch or a failed load goes to Fatal without calling onComplete. onComplete gets
	/// false when a bundle needs downloading or a reboot is pending, and true otherwise.
	/// </summary>
	public IEnumerator CheckVersionStartupDownloadBundles(UnityEngine.Object owner, System.Action<bool> onComplete)
	{
		bool isSuccess = false;
		bool isExec = true;
		RequestAssetBundleVersionList((ret) =>
			{
				isSuccess = ret;
				isExec = false;
			});

		while (isExec) { yield return new WaitForEndOfFrame(); }

		if (isSuccess == false)
		{
			Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Fatal);
			yield break;
		}

		isExec = true;
		Singleton<GlobalDataManager>.I.UpdateAssetBundleVersionRequest(() =>
			{
				isExec = false;
			});

		while (isExec) { yield return new WaitForEndOfFrame(); }

		string listPath = AssetModel.List.BulkDownload.GetStartupAssetPath();

		yield return StartCoroutine(ResourceManager.I.LoadAsync(listPath, owner,
			(AssetModel asset) =>
			{
				if ( asset.error != 0 )
				{
					Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Fatal);
					return;
				}

				List<string> list = new List<string>();

				// Lines are split on '\n' and empty entries skipped. With the effect package open,
				// any path containing "Effect" is skipped, otherwise only those containing
				// "Effect_". Example: "Effect_Fire" is skipped either way, and "Effect" is kept
				// only when the package is closed and split bundles are off.
				string[] paths = ( asset.asset as TextAsset ).text.Split('\n');

				foreach( string path in paths )
				{
					// 空文字スキップ
					if( string.IsNullOrEmpty(path) ) continue;

					if ( GAME_GLOBAL.OpenEffectPackage() ) {
						if ( path.Contains("Effect")) continue;
					} else {
						if ( path.Contains("Effect_")) continue;
					}

					//エフェクトとSplitBundle有効フラグが立っているとき
					//エフェクト以外をDL
					//通常構成でファイル名がEffectのものがあると不具合を起こす
					if ( path == "Effect" && Singleton<GlobalDataManager>.I.UseSplitBundle ) continue;

					list.Add( path );
				}

				// パッケージ内のAssetBundleのバージョンをチェックして必要なデータがダウンロードされているか判定
				if( 0 < list.Count )
				{
					foreach( string path in list )
					{
						// The first path not yet cached shows the dialog and reports false; the
						// rest are not checked.
						if( IsChangeVersionAssetBundle(path) )
						{
							ShowAssetBundleVersionUpDialog();
							onComplete.Invoke(false);
							return;
						}
					}
				}
				if ( Singleton<GlobalDataManager>.I.NeedReboot ) {
					ShowAssetBundleVersionUpDialog();
					onComplete.Invoke(false);
					return;
				}
				onComplete.Invoke(true);
			}, true, false, true));

		yield break;
	}

	private void ShowAssetBundleVersionUpDialog()
	{
		// Clears the reboot and split-bundle flags before the dialog, whose close moves to the
		// StartupDownload scene.
		Singleton<GlobalDataManager>.I.NeedReboot = false;
		Singleton<GlobalDataManager>.I.ResetSplitBundleFlag();
		Singleton<UIManager>.I.CommonUI.OpenDialog(
			Dialog.Type.Static,
			Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DETECTION_STARTUPDOWNLOADDATA_VERSIONUP),
			(r) =>
			{
				Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.StartupDownload);
			}, false);
	}

	// アセットバンドル初回キャッシュやバージョンアップが必要かどうかの判定
	private bool IsChangeVersionAssetBundle(string path)
	{
		// Returns true only when asset bundles are in use and the path's version is not in the
		// cache.
		string url = NetworkManager.GetRequestURL(path, false);

		int version = NetworkManager.GetAssetVersion(path);
		
		return NetworkManager.UseAssetBundle && !NetworkManager.IsVersionCached(url, version, false);
	}
	#endregion

	public enum WorldMapPage
	{
		Page1=0,
		Page2=1,
		PageMax,
	}
	public WorldMapPage getWorldMapPageFromAreaID(int areaId)
	{
		// Areas 1..8 map to Page1 and 9..999999 to Page2. Zero, negative or larger ids map to
		// PageMax; for example 8 gives Page1 and 9 gives Page2.
		if(areaId>0 && areaId<=WORLD_MAP_AREA_MAX_PAGE_1) return WorldMapPage.Page1;
		if(areaId>WORLD_MAP_AREA_MAX_PAGE_1 && areaId<=WORLD_MAP_AREA_MAX_PAGE_2) return WorldMapPage.Page2;
		else
		{
			return OutGameManager.WorldMapPage.PageMax;
		}
	}
	public const int WORLD_MAP_AREA_MAX_PAGE_1 = 8;
	public const int WORLD_MAP_AREA_MAX_PAGE_2 = 999999;
	/// <summary>
	/// True only when the current area and areaId fall on the same real page; if either maps to
	/// PageMax, the result is false.
	/// </summary>
	public bool isAreaInCurrentWorldMapPage(int areaId)
	{
		WorldMapPage currentPage = getWorldMapPageFromAreaID(Singleton<GlobalDataManager>.I.m_CurrentArea.areaId);

		if(currentPage==WorldMapPage.Page2 && getWorldMapPageFromAreaID(areaId)==WorldMapPage.Page2) return true;
		if(currentPage==WorldMapPage.Page1 && getWorldMapPageFromAreaID(areaId)==WorldMapPage.Page1) return true;
		else
		return false;
	}
	public SoundManager.BGM getSoundMngIdxMapBGM()
	{
		// Chooses World02 only when a current area exists and lies on Page2; every other case gets
		// the Area track.
		if(Singleton<GlobalDataManager>.I.m_CurrentArea!=null &&
			getWorldMapPageFromAreaID(Singleton<GlobalDataManager>.I.m_CurrentArea.areaId)==WorldMapPage.Page2) return SoundManager.BGM.World02;
		return SoundManager.BGM.Area;
	}


	public const int ASSET_BUNDLE_VERSION_REFRESH_INTERVAL_MINUTES = 5;
}
