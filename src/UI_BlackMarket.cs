/*
 * Drives a three-tier shop screen (Normal, Senior, Top): Start hides Player-tagged objects and
 * fetches the market list from the server, then initialize loads the NPC prefab and opens the
 * Normal tier. Every tier switch goes through RefreshMarketType, which tears the product buttons
 * down in CloseMenu and rebuilds them in OpenMenu from m_BlackMarketInfoList once their textures
 * are loaded. FixedUpdate counts _RefreshAutoRefreshTime down and, once it drops below zero,
 * refetches the list and rebuilds the current tier. Purchases and paid refreshes send a request,
 * splice the returned market entry back into the cached list and update the player's status and
 * labels. Open moves gacha and banner objects off-screen, and ExitBlackMarket moves them back and
 * fires OnClose.
 */
using UnityEngine;
using App;
using System.Collections;
using System.Collections.Generic;

public class UI_BlackMarket : UIController
{
    #region メニューパネルゲームオブジェクト

    /// <summary>
    /// Tier selector buttons; OpenMenu hides the one for the tier being shown and shows the other
    /// two.
    /// </summary>
    [SerializeField]
    private GameObject normalMarket = null;

    [SerializeField]
    private GameObject seniorMarket = null;

    [SerializeField]
    private GameObject topMarket = null;

    /// <summary>
    /// Highlight objects for the shown tier; OpenMenu turns one on and CloseMenu turns it off again
    /// for the tier that was current.
    /// </summary>
    [SerializeField]
    private GameObject normalActive = null;

    [SerializeField]
    private GameObject seniorActive = null;

    [SerializeField]
    private GameObject topActive = null;
    #endregion

    #region クエスト情報UI
    /// <summary>
    /// NPC speech labels; only the label of the current tier gets text, the other two are set to an
    /// empty string by GetNpcTalkContent.
    /// </summary>
    [SerializeField]
    private UILabel m_NormalTalkInfo = null;

    [SerializeField]
    private UILabel m_SeniorTalkInfo = null;

    [SerializeField]
    private UILabel m_TopTalkInfo = null;


    [SerializeField] private GameObject refreshButton = null;
    [SerializeField] private GameObject backButton = null;
    [SerializeField] private UIPanel m_PanelItemList = null;

    [SerializeField] private GameObject m_ProductDetailPrefab = null;

    [SerializeField] private UILabel m_MarketRefreshInfo;
    /// <summary>
    /// Shown instead of the countdown while the player's VIP level is below the tier's requirement;
    /// UpdateCountDownInfo writes nothing while it is active.
    /// </summary>
    [SerializeField] private GameObject m_MarketBuyDiamond;

    /// <summary>
    /// Blocks input while a purchase or refresh request is in flight; it is enabled before sending
    /// and disabled as soon as the response arrives, whatever the error.
    /// </summary>
    [SerializeField]
    private GameObject m_CoverCollider;
    
    /// <summary>
    /// Its world position is copied in initialize and used as the Senior button's position while
    /// the Top tier is shown.
    /// </summary>
    [SerializeField]
    private GameObject m_SeniorMarketPosObj;

    /// <summary>
    /// Kept inactive from Start until the first market response has arrived and initialize runs.
    /// </summary>
    [SerializeField]
    private GameObject m_DisplayMarketObj;

    [SerializeField]
    private UILabel m_MoneyPropertyInfo;
    
    [SerializeField]
    private UILabel m_CrystalPropertyInfo;

    /// <summary>
    /// Product buttons of the current tier; they are destroyed and the list cleared before every
    /// rebuild and in CloseMenu.
    /// </summary>
    protected List<UI_ProductItemButton> m_ListItems = new List<UI_ProductItemButton>();
    private BlackMarketNpcs m_BlackMarketNpcs = null;
    private UI_ProductDetail m_ProductDetail;

    /// <summary>
    /// Grid layout for product buttons: the first slot sits at the offset, each column moves 354
    /// units right and each row 128 units down.
    /// </summary>
    private Vector3 m_ItemPosOffset = new Vector3(-176.0f, 190.0f, 0.0f);
    private Vector3 m_ItemPosMarginX = Vector3.right * 354.0f; //間隔
    private Vector3 m_ItemPosMarginY = Vector3.down * 128.0f;  //間隔

    //商品は2行で表示する
    private int m_ItemColNum = 2;

    //取得した値
    private CNMarketModel.Param m_BlackMarketInfoList;      //取得した値
    /// <summary>
    /// Cache filled lazily by getDisplayProducts; it must be set to null whenever the tier or the
    /// market data changes, otherwise the old tier's goods are returned.
    /// </summary>
    private CNMarketModel.Param.MarketInfo m_DisplayBlackMarket; //現在表示しているができる値

    /// <summary>
    /// Whole seconds last written to the countdown label; OnButton also reads it to decide which
    /// refresh confirmation to show.
    /// </summary>
    private int m_RemainRefreshTime;                        //表示する更新時間

    /// <summary>
    /// 期間
    /// </summary>
    //期間が1分以内になったら、「あと少しで更新される」を表示する
    private double _AlertNearRefreshTimeLimit = 60.0f;

    //ブラックマーケットの表示更新時間
    private float _RefreshAutoRefreshTime = 30.0f;
    #endregion

    /// <summary>
    /// 閉じた時のコールバック
    /// </summary>
    public System.Action<bool> OnClose;

    /// <summary>
    /// フブラックマーケットを表示する際に表示していたガチャや広告を非表示にするためのセット
    /// </summary>
    private class HidenObject
    {
        /// <summary>
        /// Object that was moved off-screen and the local position to restore it to in
        /// ExitBlackMarket.
        /// </summary>
        public GameObject _hidenObj;
        public Vector3 _originPosition;
    }
    /// <summary>
    /// Filled by Open and emptied by ExitBlackMarket after every entry has been moved back.
    /// </summary>
    private List<HidenObject> m_HidenItems = new List<HidenObject>();

	//hidenになった時に設置される場所
    private Vector3 m_HidenItemPosition = Vector3.right * 1000.0f;

    /// <summary>
    /// ブラックマーケットNPCの喋る内容
    /// </summary>
    private List<Message.Common_msg> m_NpcNormalTalk = new List<Message.Common_msg>();
    /// <summary>
    /// Senior and Top each have a locked and an unlocked talk list; GetNpcTalkContent picks between
    /// them with marketVipLevelUnlock.
    /// </summary>
    private List<Message.Common_msg> m_NpcSeniorLockTalk = new List<Message.Common_msg>();
    private List<Message.Common_msg> m_NpcSeniorTalk = new List<Message.Common_msg>();
    private List<Message.Common_msg> m_NpcTopLockTalk = new List<Message.Common_msg>();
    private List<Message.Common_msg> m_NpcTopTalk = new List<Message.Common_msg>();

    /// <summary>
    /// 表示・非表示にするゲームオブジェクトのキャッシュリスト
    /// </summary>
    private List<GameObject> m_ControlDispObjList = new List<GameObject>();
    /// <summary>
    /// Tag whose objects are cached in m_ControlDispObjList; the search is redone only when a
    /// different tag is passed.
    /// </summary>
    private string m_setDispTagName = string.Empty;

    #region　ブラックマーケット定数7
    /// <summary>
    /// 更新中がなどの処理中のウェイトステータス
    /// </summary>
    public enum WaitStatus
    {
        /// <summary>
        /// CREATE_PARTY and UPDATE_PARTY map to the same message in GetWaitStatusMessage; CONFIRM
        /// is used by ShowConfirmWaitingMessage.
        /// </summary>
        CREATE_PARTY,
        UPDATE_PARTY,
        GET_LOCATION,
        CONFIRM
    };

    //現在のブラックマーケットの種類
    public CNMarketModel.MarketType CurrentMarketType { get; private set; }
    #endregion

    /// <summary>
    /// OnDestory
    /// </summary>
    public void OnDestroy()
    {

    }

    /// <summary>
    ///ブラック更新タイマーをセットする
    /// </summary>
    public static int GetNextRefreshTimeRemainSeconds(string nextRefreshTime)
    {
        // A missing time yields 0 seconds, which OnSetBlackMarketSetTimer then treats as the
        // smallest remaining time.
        if (string.IsNullOrEmpty(nextRefreshTime))
        {
            return 0;
        }

        // 時差を求める
        System.DateTime refreshedTime = System.DateTime.Parse(nextRefreshTime);
        // The parsed string is compared against UTC shifted by eight hours, so it is read as a
        // clock time at that offset. Example: a string parsing to 12:00:00 with shifted now at
        // 11:59:30 gives 30 seconds.
        System.DateTime utcNow = System.DateTime.UtcNow;
        System.DateTime jst = utcNow.AddHours(8);
        System.TimeSpan delta = refreshedTime.Subtract(jst);

        // deltaが0未満の場合、期日を過ぎているので、更新時刻を1日後にしてあげる
        if (delta.TotalSeconds < 0)
        {
            // Example: with the same 12:00:00 and shifted now at 12:00:10, delta is -10 s, so one
            // day is added and the result becomes 86390 seconds.
            delta = refreshedTime.AddDays(1).Subtract(jst);
        }

        // The cast truncates fractional seconds toward zero.
        return (int)delta.TotalSeconds;
    }

    public void OnSetBlackMarketSetTimer()
    {
        // Does nothing until a market list has been received.
        if (m_BlackMarketInfoList != null)
        {
            // -1 marks that no market has been seen yet, so the first market always sets the
            // value; with an empty market list it stays -1 and the countdown becomes 1.
            int refreshTime = -1;
            int tmpRefreshTime = 0;
            //リフレッシュ時刻を取得タテ時刻があった場合は更新
            foreach (CNMarketModel.Param.MarketInfo data in m_BlackMarketInfoList.market)
            {
                tmpRefreshTime = GetNextRefreshTimeRemainSeconds(data.nextAutoRefreshTime);
                // Keeps the smallest remaining time across all markets. Example: markets reporting
                // 300 and 120 seconds leave 120, and the countdown becomes 122.
                if (refreshTime < 0 || refreshTime > tmpRefreshTime)
                {
                    refreshTime = tmpRefreshTime;
                }
            }

            // The remaining seconds and the current local time in ticks are saved together in the
            // shared notice parameters, so the pair records when the countdown started.
            Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getBlackMarketRefreshRemainSeconds = refreshTime;
            Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getBlackMarketAlertStartTime = System.DateTime.Now.Ticks.ToString();
            //誤差計算用の2秒プラスしておく
            _RefreshAutoRefreshTime = Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getBlackMarketRefreshRemainSeconds + 2;
        }
    }

    /// <summary>
    /// ブラックマーケットを表示する
    /// </summary>
    public void Open()
    {
        //ガチャ・バナーのエフェクト表示を非表示にするための処理
        UI_Gacha hidenGachaObj = Singleton<UIManager>.I.gameObject.GetComponentInChildren<UI_Gacha>();
        // The gacha object is moved rather than deactivated, and its original local position is
        // remembered so ExitBlackMarket can put it back.
        if (hidenGachaObj != null)
        {
            HidenObject newHidenGachaObj = new HidenObject();
            newHidenGachaObj._hidenObj = hidenGachaObj.gameObject;
            newHidenGachaObj._originPosition = hidenGachaObj.gameObject.transform.localPosition;
            hidenGachaObj.gameObject.transform.localPosition = m_HidenItemPosition;
            m_HidenItems.Add(newHidenGachaObj);
        }


        /*
         * MAINではバナーは自分のエリアルームのみで、現在自分のいるエリアルームからバナーを取得する
         */
        if (UI_Area.current_ui_area != null && UI_Area.current_ui_area.CheckCurrentInMap())
        {
            // Banners are only looked up when an area is current and CheckCurrentInMap passes;
            // otherwise no banner is hidden.
            UI_EventBanner[] banners = UI_Area.current_ui_area.gameObject.GetComponentsInChildren<UI_EventBanner>();
            foreach (UI_EventBanner eBanner in banners)
            {
                // Null entries are skipped so m_HidenItems only holds objects that can be
                // restored.
                if (eBanner == null)
                {
                    continue;
                }
                HidenObject newBanner = new HidenObject();
                newBanner._hidenObj = eBanner.gameObject;
                newBanner._originPosition = eBanner.gameObject.transform.localPosition;
                eBanner.gameObject.transform.localPosition = m_HidenItemPosition;


                //バナーを表示しているところでブラックマーケットを開くと、バナーの一瞬切替が「消えて、出る」になる為
                //バナーは非表示にして、表示もさせない用にしている
                eBanner.SetEnable(false);
                m_HidenItems.Add(newBanner);
            }
        }



        // Refreshes the money and crystal labels from the player's status each time the screen is
        // opened.
        UpdateUserProperty();

    }

    private void FixedUpdate()
    {
        //フレーム毎に取更新処理を行うとフレームが落ち着かない事が有るため、FixUpdataで更新処理を行う
        if (_RefreshAutoRefreshTime < 0)
        {
            // FrontalCollider doubles as a guard: while it is set, no refetch starts, so only one
            // automatic request runs at a time and none starts while ShowConfirmWaitingMessage
            // holds it.
            if (!Singleton<UIManager>.I.CommonUI.FrontalCollider)
            {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
                // RequestBlackMarketList resets _RefreshAutoRefreshTime through
                // OnSetBlackMarketSetTimer before this callback runs, so the timer is positive
                // again when the tier is rebuilt and the collider released.
                StartCoroutine(RequestBlackMarketImp(() =>
                {
                    RefreshMarketType(CurrentMarketType);
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                }));
            }
        }
        //更新時間をカウントダウンするタイムとして使用する
        else
        {
            // Inside FixedUpdate Unity's Time.deltaTime returns the fixed timestep, so the
            // countdown still advances in seconds.
            _RefreshAutoRefreshTime -= Time.deltaTime;
            UpdateCountDownInfo();
        }

    }

    /// <summary>
    /// カウントダウンの表示内容を更新する
    /// </summary>
    private void UpdateCountDownInfo()
    {
        // The countdown is only drawn while the buy-diamond object is inactive, which OpenMenu
        // sets when the VIP requirement is met; a locked tier keeps its VIP message instead.
        if (m_MarketBuyDiamond && !m_MarketBuyDiamond.gameObject.activeSelf)
        {


            // The label is rewritten only when the whole-second value changes, or while the cached
            // value is 0 or below, so it is not reformatted every step.
            if (m_RemainRefreshTime <= 0 || (int)_RefreshAutoRefreshTime != m_RemainRefreshTime)
            {
                m_RemainRefreshTime = (int)_RefreshAutoRefreshTime;
                // Negative values are clamped to 0 so the label shows 00:00:00 while the refetch
                // is pending.
                m_RemainRefreshTime = m_RemainRefreshTime >= 0 ? m_RemainRefreshTime : 0;

                // Example: 3725.6 seconds truncates to 3725, which formats as 01:02:05.
                System.TimeSpan timeSpan = new System.TimeSpan(0, 0, m_RemainRefreshTime);
                m_MarketRefreshInfo.text = string.Format("{0}\n{1:D2}:{2:D2}:{3:D2}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIP_BLACKMARKET_TIME),
                                                                                      timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
            }
        }
    }

    /// <summary>
    /// OnStart
    /// </summary>
    private void Start()
    {
        // Player-tagged objects are hidden while the shop is up; ExitBlackMarket shows them again
        // with the same tag.
        setDisplayTagContent("Player", false);
        m_DisplayMarketObj.gameObject.SetActive(false);
        // initialize runs only after the first successful list request, so it can rely on
        // m_BlackMarketInfoList being set.
        StartCoroutine(RequestBlackMarketImp(new System.Action(initialize)));
    }

    /// <summary>
    /// ユーザーのプロパティ情報を更新する
    /// </summary>
    private void UpdateUserProperty()
    {
        m_MoneyPropertyInfo.text = Singleton<GlobalDataManager>.I.m_Player.status.money.ToString();
        m_CrystalPropertyInfo.text = Singleton<GlobalDataManager>.I.m_Player.status.crystal.ToString();
    }

    /// <summary>
    /// ブラックマーケットのリクエストを同期する為のコルーチン
    /// </summary>
    /// <param name="onComplete"></param>
    /// <returns></returns>
    private IEnumerator RequestBlackMarketImp(System.Action onComplete)
    {
        // The flag is cleared only by the success path of RequestBlackMarketList; after a failed
        // request with a chosen retry the loop keeps waiting, and onComplete never runs if the
        // fatal scene is chosen.
        bool bRequest = true;
        RequestBlackMarketList(() =>
        {
            bRequest = false;
        });
        while (bRequest)
        {
            yield return new WaitForEndOfFrame();
        }
        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// 指定したタグが付与されているゲームオブジェクトの非表示を切り替える
    /// </summary>
    /// <param name="tagname"></param>
    /// <param name="disp"></param>
    private void setDisplayTagContent(string tagName, bool disp)
    {
        if (m_setDispTagName != tagName)
        {
            m_setDispTagName = tagName;
            // FindGameObjectsWithTag only finds active objects, so the list is built while they
            // are still visible and the same cached list is used to show them again.
            m_ControlDispObjList = new List<GameObject>(GameObject.FindGameObjectsWithTag(tagName));
        }
        foreach (GameObject obj in m_ControlDispObjList)
        {
            obj.gameObject.SetActive(disp);
            // When showing, every cached object must carry a Player component, which is put back
            // to idle.
            if (disp)
            {
                Player playerLogic = obj.GetComponent<Player>();
                playerLogic.Idle();
            }
        }
    }

    /// <summary>
    /// タイトルバーとボトムバーを非表示にする。
    /// </summary>
    public void setIsHideMenu(bool hideTop, bool hideBottom)
    {
        // Each flag opens or closes its bar independently; false reopens it.
        if (hideTop)
        {
            Singleton<OutGameManager>.I.Menu.CloseTopMenu();
        }
        else
        {
            Singleton<OutGameManager>.I.Menu.OpenTopMenu();
        }

        if (hideBottom)
        {
            Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
        }
        else
        {
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
        }
    }

    #region リクエスト処理 8
    /// <summary>
    /// ブラックマーケットリクエスト
    /// </summary>
    /// <param name="onComplete"></param>
    private void RequestBlackMarketList(System.Action onComplete)
    {
        CNMarketModel.RequestGetMarket request = new CNMarketModel.RequestGetMarket();

        Singleton<NetworkManager>.I.Request<CNMarketModel.RequestGetMarket, CNMarketModel>(CNMarketModel.RequestGetMarket.URL, request, (ret) => {
            // On success the result replaces the whole cached list and the refresh timer is
            // recomputed before onComplete runs.
            if (ret.Error == App.Network.Error.None) {						
				m_BlackMarketInfoList = ret.result;

				OnSetBlackMarketSetTimer();
				onComplete ();
			}
			else {
				// Yes retries with the same onComplete; No leaves for the fatal scene and
				// onComplete is never called.
				Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) => {
				if (sel == Dialog.Result.Yes) {
						RequestBlackMarketList (onComplete);
					}else {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			}
		}, string.Empty, 0);
    }
    #endregion

    #region ブラックマーケット画面初期化系処理 8
    /// <summary>
    /// 初期化処理
    /// </summary>
    private void initialize()
    {
        //初期化処理
        CurrentMarketType = CNMarketModel.MarketType.None;
        // CurrentMarketType is reset to None above so the ChangeMarketType call below is not
        // skipped as a repeat of the current tier.
        gameObject.SetActive(true);
        m_DisplayMarketObj.gameObject.SetActive(true);
        //トークメッセージの作成
        m_NpcNormalTalk.Add(Message.Common_msg.VIP_BLACKMARKET_NPC01_01);
        // Each talk list gets one message here; initialize runs once, from Start, so the lists are
        // not filled twice.
        m_NpcSeniorLockTalk.Add(Message.Common_msg.VIP_BLACKMARKET_NPC02_02);
        m_NpcSeniorTalk.Add(Message.Common_msg.VIP_BLACKMARKET_NPC02_01);
        m_NpcTopLockTalk.Add(Message.Common_msg.VIP_BLACKMARKET_NPC03_02);
        m_NpcTopTalk.Add(Message.Common_msg.VIP_BLACKMARKET_NPC03_01);

        //読み込み
        GameObject blackMarketNpcObj = Instantiate(Resources.Load("Resources_CN/UI/Prefabs/BlackMarketNpcs")) as GameObject;
        blackMarketNpcObj.transform.parent = Singleton<OutGameManager>.I.transform;
        blackMarketNpcObj.transform.localScale = Vector3.one;
        // The NPC prefab lives under OutGameManager, not under this screen, and is placed 5000
        // units to the left; ExitBlackMarket destroys it.
        blackMarketNpcObj.transform.localPosition = Vector3.left * 5000.0f;
        m_BlackMarketNpcs = blackMarketNpcObj.GetComponent<BlackMarketNpcs>();
        // The Senior button's current position is stored here and restored by OpenMenu for the
        // Normal tier, since the Top tier moves the button to the position of
        // m_SeniorMarketPosObj.
        _NormalActiveCenterPosition = seniorMarket.gameObject.transform.position;
        _TopActiveCenterPosition = m_SeniorMarketPosObj.gameObject.transform.position;

        ChangeMarketType(CNMarketModel.MarketType.Normal);
        m_CoverCollider.gameObject.SetActive(false);
    }

    /// <summary>
    /// 商品の画像を読み込む
    /// </summary>
    /// <param name="type"></param>
    /// <param name="onComplete"></param>
    private void LoadResouces(CNMarketModel.MarketType type, System.Action<System.Collections.Generic.Dictionary<string, Texture2D>> onComplete)
    {
        // If the tier has no market entry the method returns without calling onComplete, so no
        // product buttons are built.
        List<CNMarketModel.Param.MarketInfo.ProductInfo> displayItems = getDisplayProducts( type );
        if( displayItems == null ) return;

        //読み込みパスをまとめる
        List<string> loadImagePaths = new List<string>();
        foreach( var info in displayItems )
        {
            // Empty paths are skipped and repeated paths are added once, which keeps the
            // Dictionary.Add calls below from meeting a duplicate key.
            if( info.GetImagePath() != string.Empty && loadImagePaths.Contains( info.GetImagePath() ) == false )
                loadImagePaths.Add( info.GetImagePath() );
        }

        //読み込み登録して、読み込んだら返す
        Singleton<ResourceManager>.I.LoadAsyncRequest( loadImagePaths, this, ( AssetsModel assets ) => {
            if( assets.Error != App.Network.Error.None ) {
                // Yes reruns the whole load for the same tier and callback; No goes to the fatal
                // scene.
                Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, assets.Error, ( Dialog.Result sel ) => {
                    if( sel == Dialog.Result.Yes ) {
                        LoadResouces( type, onComplete );
                    } else {
                        SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
                    }
                } );
            } else {
                Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
                foreach( var path in loadImagePaths )
                {
                    // Each requested path is expected to be present in assets.results, cast to
                    // Texture2D.
                    textures.Add( path , ( assets.results[path].asset as Texture2D ) );
                }


                if( onComplete != null ) onComplete( textures );
            }
        }, true, false, true );
    }
    #endregion

    /// <summary>
    /// 表示するBlackMarketを取得する
    /// </summary>
    /// <returns></returns>
    protected CNMarketModel.Param.MarketInfo getDisplayMarket(CNMarketModel.MarketType type = CNMarketModel.MarketType.None )
    {
        CNMarketModel.Param.MarketInfo info = null;
        // With no list received yet the result is null.
        if( m_BlackMarketInfoList == null ) return info;

        // 取得したブラックマーケット一覧から指定したタイプを持つものを返す
        foreach( var item in m_BlackMarketInfoList.market )
        {
            // The first entry whose integer marketType equals the enum value wins; with no match
            // the result is null.
            if( item.marketType == (int) type )
            {
                info = item;
                break;
            }
        }
        return info;
    }

    /// <summary>
    /// 表示するリストを取得する
    /// </summary>
    /// <returns></returns>
    protected List<CNMarketModel.Param.MarketInfo.ProductInfo> getDisplayProducts( CNMarketModel.MarketType type = CNMarketModel.MarketType.None)
    {
        // Only an empty cache triggers a lookup, so the type argument is ignored while a market is
        // cached.
        if( m_DisplayBlackMarket == null )
        {
            m_DisplayBlackMarket = getDisplayMarket( type );
        }

        //表示するリストが無い場合はエラー
        if( m_DisplayBlackMarket == null ) return null;

        return m_DisplayBlackMarket.goods;
    }

    /// <summary>
    /// NPCが発言する内容を取得する
    /// </summary>
    /// <param name="type"></param>
    private string GetNpcTalkContent( CNMarketModel.MarketType type )
    {
        if( CurrentMarketType == type )
        {
            switch( type )
            {
                case CNMarketModel.MarketType.Normal:
                    // Every talk list holds a single message, so the random index is always 0
                    // here.
                    return Singleton<MessageManager>.I.GetMessage( m_NpcNormalTalk[UnityEngine.Random.Range( 0, m_NpcNormalTalk.Count - 1 )] );
                case CNMarketModel.MarketType.Senior:
                    // The unlocked or locked message is chosen by marketVipLevelUnlock, which
                    // OpenMenu computes before it asks for the talk text.
                    return marketVipLevelUnlock ? Singleton<MessageManager>.I.GetMessage( m_NpcSeniorTalk[UnityEngine.Random.Range( 0, m_NpcSeniorTalk.Count - 1 )] ) : Singleton<MessageManager>.I.GetMessage( m_NpcSeniorLockTalk[UnityEngine.Random.Range( 0, m_NpcSeniorLockTalk.Count - 1 )] );
                case CNMarketModel.MarketType.Top:
                    return marketVipLevelUnlock ? Singleton<MessageManager>.I.GetMessage( m_NpcTopTalk[UnityEngine.Random.Range( 0, m_NpcTopTalk.Count - 1 )] ) : Singleton<MessageManager>.I.GetMessage( m_NpcTopLockTalk[UnityEngine.Random.Range( 0, m_NpcTopLockTalk.Count - 1 )] );
                default:
                break;
            }
        }
        // Tiers other than the current one, and None, get an empty string, which blanks their
        // labels.
        return string.Empty;
    }

    /// <summary>
    /// 表示するマーケット商品の座標
    /// </summary>
    /// 
    private Vector3 _NormalActiveCenterPosition;
    /// <summary>
    /// Both positions are captured once in initialize and reused on every tier switch.
    /// </summary>
    private Vector3 _TopActiveCenterPosition;

    /// <summary>
    /// ユーザーのVIPランクからブラックマーケットの状態を取得する
    /// </summary>
    private bool marketVipLevelUnlock = false;

    private void OpenMenu(CNMarketModel.MarketType type)
    {
        CurrentMarketType = type;
        // Clearing the cache forces getDisplayProducts to look up the new tier.
        m_DisplayBlackMarket = null;

        //各ブラックマーケット毎のNPCを切り替える
        if (m_BlackMarketNpcs != null)
        {
            m_BlackMarketNpcs.ActivateMarketChara(type);
        }

        //Activeな表示切り替え
        switch (type)
        {
            case CNMarketModel.MarketType.Normal:
                normalMarket.gameObject.SetActive(false);
                seniorMarket.gameObject.SetActive(true);
                topMarket.gameObject.SetActive(true);
                normalActive.gameObject.SetActive(true);

                // Only the Normal tier brings the bottom menu back on screen here.
                Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu(0f);

                seniorMarket.gameObject.transform.position = _NormalActiveCenterPosition;
                break;
            case CNMarketModel.MarketType.Senior:
                normalMarket.gameObject.SetActive(true);
                seniorMarket.gameObject.SetActive(false);
                topMarket.gameObject.SetActive(true);
                seniorActive.gameObject.SetActive(true);
                break;
            case CNMarketModel.MarketType.Top:
                normalMarket.gameObject.SetActive(true);
                seniorMarket.gameObject.SetActive(true);
                topMarket.gameObject.SetActive(false);
                topActive.gameObject.SetActive(true);
                seniorMarket.gameObject.transform.position = _TopActiveCenterPosition;
                break;
        }

        //開く前に閉じておく
        foreach (var item in m_ListItems)
        {
            // Buttons from the previous build are destroyed before new ones are made, so they
            // never pile up under the panel.
            Destroy(item.gameObject);
        }
        m_ListItems.Clear();


        // When the tier has no market entry, the method stops here with the selector buttons
        // already switched and the VIP and countdown state left as it was.
        if ( getDisplayProducts( type ) == null )
        {
            return;
        }

        // This lookup succeeds because getDisplayProducts just found the same tier.
        CNMarketModel.Param.MarketInfo displayMarketInfo = getDisplayMarket( type );

        //VIPレベルに達しているか
        marketVipLevelUnlock = Singleton<GlobalDataManager>.I.m_Player.status.vipLevel >= displayMarketInfo.requiredVipLevel;
        // Locked tiers show the buy-diamond button and hide refresh; unlocked tiers do the
        // reverse, which also lets UpdateCountDownInfo draw the countdown.
        m_MarketBuyDiamond.gameObject.SetActive( !marketVipLevelUnlock );
        refreshButton.gameObject.SetActive( marketVipLevelUnlock );

        //カウントダウン表示
        if (marketVipLevelUnlock)
        {
            UpdateCountDownInfo();
        }
        else
        {
            // The locked tier's required VIP level is written into the message in place of the
            // countdown.
            m_MarketRefreshInfo.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIP_LV_BUY), displayMarketInfo.requiredVipLevel.ToString());
        }

        //NPCトーク開始
        m_NormalTalkInfo.text = GetNpcTalkContent( CNMarketModel.MarketType.Normal );
        m_SeniorTalkInfo.text = GetNpcTalkContent( CNMarketModel.MarketType.Senior );
        m_TopTalkInfo.text = GetNpcTalkContent( CNMarketModel.MarketType.Top );

        //商品の一覧表示
        //リソース読込
        LoadResouces( type, ( Dictionary<string, Texture2D> textures ) => {

            // Buttons are built only after the textures arrive; if the panel is gone by then,
            // nothing is built.
            if( m_PanelItemList == null ) return;

            List<CNMarketModel.Param.MarketInfo.ProductInfo> displayInfo = getDisplayProducts( type );

            int i = 0;
            foreach( CNMarketModel.Param.MarketInfo.ProductInfo info in displayInfo )
            {
                int rowIndex = i / m_ItemColNum;
                int colIndex = i % m_ItemColNum;

                GameObject itemObj = Instantiate( Resources.Load( "Resources_CN/UI/Prefabs/UI_ProductItemButton" ) ) as GameObject;
                itemObj.transform.parent = m_PanelItemList.transform;
                itemObj.transform.localScale = Vector3.one;
                // Example: the fourth product, i = 3, is row 1, column 1, so its position is (-176
                // + 354, 190 - 128, 0) = (178, 62, 0).
                itemObj.transform.localPosition = m_ItemPosOffset + m_ItemPosMarginX * colIndex + m_ItemPosMarginY * rowIndex;

                UI_ProductItemButton listItem = itemObj.GetComponent<UI_ProductItemButton>();
                listItem.SetItem( info, textures, CurrentMarketType );
                // Purchase and detail callbacks are wired after SetItem so each button acts on its
                // own product.
                SetupProductListItem( ref listItem, info );
                m_ListItems.Add( listItem );

                i++;
            }
        } );

    }

    #region ブラックマーケット処理系 7

    /// <summary>
    /// 表示した商品一覧の情報を更新する
    /// (UI_ProductItemButtonからコールバックされた時に動く)
    /// </summary>
    /// <param name="listItem"></param>
    /// <param name="itemInfo"></param>
    private void SetupProductListItem(ref UI_ProductItemButton listItem, CNMarketModel.Param.MarketInfo.ProductInfo itemInfo)
    {
        if (listItem == null)
        {
            return;
        }

        // Both handlers use the product captured at setup, not the argument the button passes
        // back.
        listItem.OnPushItem = (CNMarketModel.Param.MarketInfo.ProductInfo _itemInfo) =>
        {
            OpenProductDetailDialog(itemInfo);
        };


        listItem.OnPurchaseItem = (CNMarketModel.Param.MarketInfo.ProductInfo _itemInfo) =>
        {
            Singleton<SoundManager>.I.Play(SoundManager.SE.decide, false);
            CNMarketModel.Param.MarketInfo displayMarketInfo = getDisplayMarket( CurrentMarketType );

            // The market is looked up again at press time so its current requiredVipLevel is
            // checked alongside the item's cost.
            CNMarketModel.CheckPurchaseState state = CNMarketModel.CheckItemCanPurchase( itemInfo, displayMarketInfo.requiredVipLevel );

            switch( state )
            {

                case CNMarketModel.CheckPurchaseState.None:
                    OpenAskPurchaseDialog(itemInfo);
                    break;
                case CNMarketModel.CheckPurchaseState.LACK_MONEY:
                case CNMarketModel.CheckPurchaseState.LACK_CRYSTAL:
                    Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, CNMarketModel.GetLackCurrencyMsg( state ), null
                        ,false);
                    break;
                case CNMarketModel.CheckPurchaseState.LACK_VIP_LEVEL:
                    // Too low a VIP level opens the crystal purchase screen instead of a message.
                    OpenPurchaseObj();
                    break;
                default:
                    break;
            }
        };
    }

    /// <summary>
    /// 表示した商品一覧を消す（切り替え時）
    /// </summary>
    public override void Close()
    {
        CloseMenu();
        // CloseMenu runs first, while the object is still active.
        gameObject.SetActive(false);
    }

    private void CloseMenu()
    {
        foreach (var item in m_ListItems)
        {
            Destroy(item.gameObject);
        }

        m_ListItems.Clear();

        // Only the objects of the tier that was current are hidden; the selector buttons of the
        // other tiers are left as they were until OpenMenu sets them.
        switch (CurrentMarketType)
        {
            case CNMarketModel.MarketType.Normal:
                normalActive.gameObject.SetActive(false);
                normalMarket.gameObject.SetActive(false);
                break;
            case CNMarketModel.MarketType.Senior:
                seniorActive.gameObject.SetActive(false);
                seniorMarket.gameObject.SetActive(false);
                break;
            case CNMarketModel.MarketType.Top:
                topActive.gameObject.SetActive(false);
                topMarket.gameObject.SetActive(false);
                break;
            default:
                break;
        }

        // Any line dialog left open is closed as part of tearing the tier down.
        CloseWaitStatusDialog();
    }

    //ブラックマーケットのタイプを変更する
    public void ChangeMarketType(CNMarketModel.MarketType type)
    {
        // Selecting the tier already shown does nothing; RefreshMarketType rebuilds even the same
        // tier.
        if (CurrentMarketType == type)
        {
            return;
        }
        RefreshMarketType(type);
    }

    /// <summary>
    /// ブラックマーケットのリストを更新する
    /// </summary>
    /// <param name="type"></param>
    public void RefreshMarketType(CNMarketModel.MarketType type)
    {
        // Teardown must come before the rebuild, since OpenMenu assumes the previous tier's
        // highlight object has been turned off.
        CloseMenu();
        OpenMenu(type);
    }

    /// <summary>
    /// ウェイトステータスのメッセージウィンドウを表示する
    /// </summary>
    /// <param name="status"></param>
    public void OpenWaitStatusDialog(WaitStatus status)
    {
        var option = new UI_Common.LineDialogOpenInfo();
        // The maximum show time keeps the line dialog up until CloseWaitStatusDialog closes it; it
        // slides in at the origin and leaves 1300 units downward.
        option.m_ShowTimeSec = float.MaxValue;
        option.m_BeginPosition = Vector3.up * 0.0f;
        option.m_TargetPosition = Vector3.down * 0.0f;
        option.m_EndPosition = Vector3.down * 1300.0f;
        option.m_InEaseType = iTween.EaseType.easeOutExpo;
        option.m_OutEaseType = iTween.EaseType.easeInExpo;

        string status_text = GetWaitStatusMessage(status);

        Singleton<UIManager>.I.CommonUI.OpenLineDialog(status_text, option, null);
    }

    /// <summary>
    /// 表示しているメッセージウィンドウを消す
    /// </summary>
    public void CloseWaitStatusDialog()
    {
        Singleton<UIManager>.I.CommonUI.CloseLineDialog();
    }

    /// <summary>
    /// メッセージを取得する
    /// </summary>
    /// <param name="status"></param>
    /// <returns></returns>
    private string GetWaitStatusMessage(WaitStatus status)
    {
        string text = string.Empty;
        switch (status)
        {
            case WaitStatus.CREATE_PARTY:
                text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_UPDATE_PARTY_INFO);
                break;
            case WaitStatus.UPDATE_PARTY:
                text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_UPDATE_PARTY_INFO);
                break;
            case WaitStatus.GET_LOCATION:
                text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_GET_LOCATION_INFO);
                break;
            case WaitStatus.CONFIRM:
                text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_QUEST_START);
                break;
        }
        return text;
    }

    /// <summary>
    /// ユニット詳細を閉じて、確認待ちメッセージを表示する
    /// </summary>
    private void OnConfirm()
    {
        // The unit detail view is closed first so the waiting message is not shown behind it.
        if (Singleton<OutGameManager>.I.Menu.IsUnitDetailOpen)
        {
            Singleton<OutGameManager>.I.Menu.CloseUnitDetail();
        }

        ShowConfirmWaitingMessage();
    }

    /// <summary>
    /// 画面遷移ボタン
    /// </summary>
    /// <param name="buttonObj"></param>
    public void OnButton(GameObject buttonObj)
    {
        // Dispatch is by the pressed GameObject's name, so scene objects must carry exactly these
        // names.
        switch (buttonObj.name)
        {
            case "NormalMarket":
                ChangeMarketType(CNMarketModel.MarketType.Normal);
                break;
            case "SeniorMarket":
                ChangeMarketType(CNMarketModel.MarketType.Senior);
                break;
            case "TopMarket":
                ChangeMarketType(CNMarketModel.MarketType.Top);
                break;
            case "RefreshButton":
            {
                string msg = string.Empty;
                // Example: with 45 seconds left the near-refresh warning quotes 45; at 0 or 60
                // seconds and above the regular cost confirmation uses nextRefreshGold of the
                // cached market.
                if( m_RemainRefreshTime < _AlertNearRefreshTimeLimit && m_RemainRefreshTime > 0 )
                    msg = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.VIP_CRYSTAL_F5_CONFIRM ), m_RemainRefreshTime.ToString() );
                else
                    msg = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.MARKET_REFRESH_CONFIRM ), 
                        m_DisplayBlackMarket.nextRefreshGold, 
                        CNMarketModel.GetMarketUseCurrency( CurrentMarketType ),
                        CNMarketModel.GetMarketName(CurrentMarketType) );

                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, (Dialog.Result sel) =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        // The refresh request is sent only after the player answers Yes.
                        RequestRefreshMarket();
                    }
                }, false);
                break;
            }
            case "BuyDiamond":
                OpenPurchaseObj();
                break;
            case "BackButton":
                ExitBlackMarket();
                //前の画面に戻る
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// ブラックマーケットを退出する
    /// </summary>
    private void ExitBlackMarket()
    {
        UI_Debris currentBorder = Singleton<UIManager>.I.gameObject.GetComponentInChildren<UI_Debris>();
        if (currentBorder != null)
        {
            // When a UI_Debris component is present, its setup is rerun as a coroutine on this
            // object.
            StartCoroutine(GAME_GLOBAL.I.CachedDebrisData.Setup(currentBorder));
        }
        Destroy(m_BlackMarketNpcs.gameObject);

        //ディスプレイするものを開酔う状態に戻す
        setDisplayTagContent("Player", true);

        //隠したサムネイルやバナーをもとの場所に戻す
        foreach (HidenObject obj in m_HidenItems)
        {
            if(obj == null)
            {
                continue;
            }
            // Each hidden object goes back to the local position recorded in Open; banners were
            // also disabled there, so they are re-enabled below.
            obj._hidenObj.transform.localPosition = obj._originPosition;
            UI_EventBanner eBanner = obj._hidenObj.GetComponent<UI_EventBanner>();
            if(eBanner != null)
            {
                //再度表示を更新して、表示処理を有効にしてあげる
                eBanner.SetEnable(true);
            }
        }
        // The list is emptied so a later Open starts with only the objects it hides itself.
        m_HidenItems.Clear();

        if( OnClose != null )
        {
            // OnClose always receives true from this path.
            OnClose( true );
        }

        Util.GCCollect();
    }

    /// <summary>
    /// 商品の詳細を表示するダイアログを開く
    /// </summary>
    /// <param name="itemInfo"></param>
    private void OpenProductDetailDialog(CNMarketModel.Param.MarketInfo.ProductInfo item)
    {
        // A new detail dialog is instantiated under this screen on every press and the instance is
        // kept in m_ProductDetail so the purchase path can close it.
        GameObject productDetailObj = (GameObject)Instantiate(m_ProductDetailPrefab);
        productDetailObj.transform.parent = transform;
        productDetailObj.transform.localPosition = Vector3.zero;
        productDetailObj.transform.localScale = Vector3.one;
        m_ProductDetail = productDetailObj.GetComponent<UI_ProductDetail>();

        CNMarketModel.Param.MarketInfo displayMarketInfo = getDisplayMarket( CurrentMarketType );

        //表示
        m_ProductDetail.Open( item, displayMarketInfo.requiredVipLevel, () => {
            // The close callback destroys the dialog and clears the reference.
            Destroy( productDetailObj.gameObject );
            Destroy(m_ProductDetail.gameObject);
            m_ProductDetail = null;
        });

        //コールバックセット
        m_ProductDetail.OnPurchaseItem = ( CNMarketModel.Param.MarketInfo.ProductInfo _item ) => {

            // Unlocked tiers go straight to the purchase confirmation; locked ones close the
            // detail dialog and open the crystal purchase screen.
            if (marketVipLevelUnlock)
            {
                OpenAskPurchaseDialog(item);
            }
            else
            {
                m_ProductDetail.OnClose();
                Singleton<SoundManager>.I.Play( SoundManager.SE.decide, false );
                OpenPurchaseObj();
            }
        };
    }
    private void OpenAskPurchaseDialog( CNMarketModel.Param.MarketInfo.ProductInfo item)
    {
        // The currency word is chosen from the product's currency type: crystal, otherwise gold.
        string crystalText = item.CurrencyType_ == CNMarketModel.Param.MarketInfo.ProductInfo.CurrencyType.Crystal ?
            Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIP_BLACKMARKET_CRYSTAL) : Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIP_BLACKMARKET_GOLD);

        string _msg = string.Empty;

        // Soul products use a message without the quantity; all others include entityNum.
        if( item.ProductType_ == CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Soul )
        {
            _msg = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIP_BLACKMARKET_CRYSTAL_CONFIRM_SPECIAL),
                        item.cost, crystalText, item.name);
        }
        else
        {
            _msg = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIP_BLACKMARKET_CRYSTAL_CONFIRM),
                                        item.cost, crystalText, item.entityNum, item.name);
        }


        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, _msg, (Dialog.Result sel) =>
        {
            if (sel == Dialog.Result.Yes)
            {
                // The purchase is sent and any open detail dialog is destroyed at once, without
                // waiting for the server reply.
                RequestPurchaseProduct(item);

                if (m_ProductDetail != null)
                {
                    Destroy(m_ProductDetail.gameObject);
                }
                m_ProductDetail = null;
            }
        }, false);

    }

    /// <summary>
    /// クリスタル追加ダイアログを開く
    /// </summary>
    private void OpenPurchaseObj()
    {
        // The purchase screen is parented under the system GUI camera, not under this screen.
        GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
        obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        UI_Purchase purchase = obj.GetComponent<UI_Purchase>();
        //閉じるときの処理設定
        purchase.m_OnClose = (bool bPurchased) =>
        {
            // On close, whether or not anything was bought, the tier is rebuilt and the currency
            // labels reread, so a VIP level change unlocks the tier at once.
            Destroy(purchase.gameObject);
            RefreshMarketType(CurrentMarketType);
            UpdateUserProperty();
        };
    }


    #endregion

    #region 商品関連リクエスト処理 8
    /// <summary>
    /// アイテム購入リクエスト
    /// </summary>
    /// <param name="item"></param>
    private void RequestPurchaseProduct(CNMarketModel.Param.MarketInfo.ProductInfo item)
    {
        m_CoverCollider.gameObject.SetActive(true);
        CNMarketModel.RequestBuyProduct request = new CNMarketModel.RequestBuyProduct();
        request.goodId = item.id;
        // The player's current crystal count is sent with the product id.
        request.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;
        Singleton<NetworkManager>.I.Request<CNMarketModel.RequestBuyProduct, MarketBuyReceiveModel>( CNMarketModel.RequestBuyProduct.URL, request, ( ret ) => {
            m_CoverCollider.gameObject.SetActive( false );
            switch( ret.Error ) {
                case App.Network.Error.None:
                    string msg = string.Empty;

                    var market_ret = ret.result.market;
                    // Only the first returned market is merged into the cached list, replacing the
                    // entry of the same type.
                    updateBlackMarketListWithMarketInfo( market_ret[0] );

                    // The whole status object is replaced by the server's, and fragment_info is
                    // then copied onto it from the same response.
                    Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
                    Singleton<GlobalDataManager>.I.m_Player.status.fragment_info = ret.result.fragment_info;

                    UpdateUserProperty();

                    // When the goods were not sent as a present, the returned items are merged
                    // into the stock: every stock item with a matching iId takes the returned
                    // count, and an unmatched item is appended.
                    if( ret.result.sentByPresent == false )
                    {
                        foreach( ItemModel.Param retItemInfo in ret.result.userItems )
                        {
                            bool foundItem = false;
                            foreach( var stockItem in Singleton<GlobalDataManager>.I.m_Player.stockItems )
                            {
                                if( stockItem.iId == retItemInfo.iId )
                                {
                                    stockItem.num = retItemInfo.num;
                                    foundItem = true;
                                }
                            }
                            if( foundItem == false )
                            {
                                Singleton<GlobalDataManager>.I.m_Player.stockItems.Add( retItemInfo );
                            }
                        }
                        // Returned weapons are appended without any match check.
                        Singleton<GlobalDataManager>.I.m_Player.stockWeapons.AddRange( ret.result.userWeapons );
                        Singleton<OutGameManager>.I.Menu.RefreshItemList( Singleton<GlobalDataManager>.I.m_Player.stockItems );

                        if( Singleton<TownManager>.IsValid() && Singleton<TownManager>.I.gameObject.activeSelf == true )
                        {
                            Singleton<TownManager>.I.UpdateTownInfo();
                        }

                        msg = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.VIP_BLACKMARKET_BUY_FINISHED );

                    }
                    else
                    {
                        // When the goods went out as a present, the message names the quantity and
                        // product instead of the plain purchase message.
                        msg = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.BLACKMARKT_BAGOVER ), item.entityNum, item.name );
                    }

                    if( Singleton<OutGameManager>.IsValid() )
                    {
                        Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
                    }


                    Singleton<SoundManager>.I.Play( SoundManager.JINGLE.Challenge, false );
                    Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, msg, ( Dialog.Result s ) => {
                        // The product list is rebuilt only after the player closes the result
                        // dialog.
                        RefreshMarketType( CurrentMarketType );
                    }, false );
                break;
                // Either crystal error offers to open the crystal purchase screen.
                case App.Network.Error.ERR_CRYSTAL_NOT_ENOUGH:
                case App.Network.Error.ERR_USER_CRYSTAL_EMPTY:
                    //クリスタル足りない購入ダイアログ
                     Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo
                                                               , Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY)
                                                               , ( Dialog.Result result ) => {
                                                                     if (result == Dialog.Result.Yes) {
                                                                         OpenPurchaseObj();
                                                                     }
                                                                }, false );
                     break;
                default:
                    // Other errors offer a retry of the same purchase; declining goes to the fatal
                    // scene and destroys this screen.
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result s) =>
                                                {
                                                    if (s == Dialog.Result.Yes)
                                                    {
                                                        RequestPurchaseProduct(item);
                                                    }
                                                    else
                                                    {
                                                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                                        Destroy(gameObject);
                                                    }

                                                });

                    break;
            }
        }, string.Empty, 0 );
    }


    /// <summary>
    /// 指定したブラックマーケットを更新する
    /// </summary>
    /// <param name="updatedBlackMarketInfo"></param>
    private void updateBlackMarketListWithMarketInfo( CNMarketModel.Param.MarketInfo updatedBlackMarketInfo)
    {
        // Does nothing before the first list has been received.
        if( m_BlackMarketInfoList == null ) return;


        //刷新されたブラックマーケット情報だけ更新して自分の持つブラックマーケット一覧を更新する
        m_DisplayBlackMarket = null;
        foreach( var item in m_BlackMarketInfoList.market )
        {
            if( item.marketType == updatedBlackMarketInfo.marketType )
            {
                // The loop stops right after removing, since a foreach cannot go on after its list
                // has been changed; only the first entry of that type is removed.
                m_BlackMarketInfoList.market.Remove( item );
                break;
            }
        }
        // The new entry is appended at the end, so the market order can change; getDisplayMarket
        // searches by type, not position.
        m_BlackMarketInfoList.market.Add( updatedBlackMarketInfo );
    }

    /// <summary>
    /// ブラックマーケット更新リクエスト
    /// </summary>
    private void RequestRefreshMarket()
    {
        m_CoverCollider.gameObject.SetActive(true);
        CNMarketModel.RequestRefresh request = new CNMarketModel.RequestRefresh();
        // The refresh targets the tier currently shown, sent as its integer value with the current
        // crystal count.
        request.marketType = (int) CurrentMarketType;
        request.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;
        Singleton<NetworkManager>.I.Request<CNMarketModel.RequestRefresh, MarketRefreshReceiveModel>( CNMarketModel.RequestRefresh.URL, request, ( ret ) =>
        {
            m_CoverCollider.gameObject.SetActive(false);
            switch( ret.Error )
            {
                case App.Network.Error.None:
                    var market_ret = ret.result.market;
                    // As with a purchase, the first returned market replaces the cached entry of
                    // its type before the status is replaced and the labels are updated.
                    updateBlackMarketListWithMarketInfo( market_ret[0] );
                    Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;

                    UpdateUserProperty();

                    // The current tier is rebuilt from the updated cache, which also reassigns its
                    // talk text and countdown state.
                    RefreshMarketType( CurrentMarketType );

                    if( Singleton<OutGameManager>.IsValid() )
                    {
                        Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
                    }
                    Singleton<SoundManager>.I.Play( SoundManager.JINGLE.Challenge, false );
                    RefreshMarketType( CurrentMarketType );
                    break;
                case App.Network.Error.ERR_CRYSTAL_NOT_ENOUGH:
                case App.Network.Error.ERR_USER_CRYSTAL_EMPTY:
                    //クリスタル足りない購入ダイアログ
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo
                                                              , Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY)
                                                              , (Dialog.Result result) => {
                                                                    if (result == Dialog.Result.Yes) {
                                                                        OpenPurchaseObj();
                                                                    }
                                                              }, false);
                    break;
                default:
                    // Other errors offer a retry; declining goes to the fatal scene and destroys
                    // this screen.
                    Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, ( Dialog.Result s ) =>
                        {
                            if( s == Dialog.Result.Yes )
                            {
                                RequestRefreshMarket();
                            }
                            else
                            {
                                SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
                                Destroy( gameObject );
                            }

                        });

                    break;
            }
        }, string.Empty, 0);
    }

    #endregion


    /// <summary>
    ///  メッセージウィンドウを表示する
    /// </summary>
    public void ShowConfirmWaitingMessage()
    {
        var option = new UI_Common.LineDialogOpenInfo();
        // Unlike OpenWaitStatusDialog, all three positions are zero, so the dialog appears and
        // leaves in place.
        option.m_ShowTimeSec = float.MaxValue;
        option.m_BeginPosition = Vector3.zero;
        option.m_TargetPosition = Vector3.zero;
        option.m_EndPosition = Vector3.zero;
        option.m_InEaseType = iTween.EaseType.easeOutExpo;
        option.m_OutEaseType = iTween.EaseType.easeInExpo;

        string status_text = GetWaitStatusMessage(WaitStatus.CONFIRM);

        Singleton<UIManager>.I.CommonUI.OpenLineDialog(status_text, option, null);
        // FrontalCollider blocks input and also stops FixedUpdate from starting an automatic
        // refetch until CloseConfirmWaitngMessage clears it.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;
    }

    /// <summary>
    ///  メッセージウィンドウを閉じる
    /// </summary>
    private void CloseConfirmWaitngMessage()
    {
        // Undoes ShowConfirmWaitingMessage: closes the line dialog, then releases the collider and
        // hides its sprite.
        Singleton<UIManager>.I.CommonUI.CloseLineDialog();
        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
        Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
    }

}
