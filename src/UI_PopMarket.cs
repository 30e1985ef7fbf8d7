/*
 * Shows a market screen for the market type given to Open, and lets the player buy goods or pay to
 * refresh the stock. Open starts a coroutine that sends the market request and waits for it; each
 * successful reply stores the first market as m_DisplayMarket and resets the auto-refresh
 * countdown, and then the caller's follow-up runs. RefreshMarketProducts rebuilds the product grid
 * from m_DisplayMarket once the product textures load. FixedUpdate counts the timer down and
 * reloads the market when it goes negative. Purchase and refresh replies replace the player's
 * status in GlobalDataManager and redraw the currency label and the grid.
 */
using System;
using UnityEngine;
using App.JsonSerializer;
using App.Network;

public class UI_PopMarket : UIController
{
    /// <summary>
    /// Its GameObject name is not read here; OnButton matches the pressed object's name against
    /// "RefreshButton". RefreshMarketProducts shows this button again each time it rebuilds the
    /// grid.
    /// </summary>
    [SerializeField] private UIButton       refreshButton          = null; // 更新ボタン
    [SerializeField] private GameObject     backButton             = null; // 戻るボタン
    [SerializeField] private UIPanel        m_PanelItemList        = null; // 商品一覧のPanel
    [SerializeField] private GameObject     m_ProductDetailPrefab  = null; // 商品詳細のPrefab
    
    [SerializeField] private UILabel        m_MarketTitle          = null; // 市場名
    [SerializeField] private UISprite       m_MarketCurrencyIcon   = null; // マーケットで使用している通貨のスプライト
    [SerializeField] private UILabel        m_MarketPropertyLabel  = null; // プレイヤのマーケットで使用されている通貨値
    [SerializeField] private UILabel        m_MarketRefreshInfo    = null; // マーケットの更新状態に関する文言を表示するLabel
    /// <summary>
    /// Turned on while a purchase or paid refresh is in flight, and off when the reply arrives or
    /// when initialize runs.
    /// </summary>
    [SerializeField] private GameObject     m_CoverCollider        = null; // 更新中は操作させないようにするためのCollider

    /// <summary>
    /// Hidden in Open and shown in initialize, so the list stays hidden until the first market
    /// reply has arrived.
    /// </summary>
    [SerializeField] private GameObject m_DisplayMarketObj = null; // 表示するマーケット一覧のオブジェクト
    
    /// <summary>
    /// Set only while a detail dialog opened by OpenProductDetailDialog exists; its close callback
    /// and a confirmed purchase set it back to null.
    /// </summary>
    private UI_ProductDetail m_ProductDetail; // 商品詳細
    /// <summary>
    /// The first entry of the latest market list from the server. Product listing, refresh cost,
    /// VIP level and the auto-refresh time are all read from it.
    /// </summary>
    private CNMarketModel.Param.MarketInfo m_DisplayMarket; // 表示しているマーケット情報(効率化のための保持しておく。RefreshはMarketInfoがNullであればできません)
    
    /// <summary>
    /// Grid buttons created by RefreshMarketProducts. Each rebuild, and CloseMenu, destroys them
    /// all and clears the list.
    /// </summary>
    protected System.Collections.Generic.List<UI_ProductItemButton> m_ListItems = new System.Collections.Generic.List<UI_ProductItemButton>();
    /// <summary>
    /// Local position of the top-left cell inside m_PanelItemList; cells to the right add
    /// m_ItemPosMarginX and rows below add m_ItemPosMarginY.
    /// </summary>
    private Vector3 m_ItemPosOffset = new Vector3(-176.0f, 190.0f, 0.0f);  // 商品オブジェクトの描画オフセット
    private Vector3 m_ItemPosMarginX = Vector3.right * 354.0f;          // 商品オブジェクトのポジション幅(X)
    private Vector3 m_ItemPosMarginY = Vector3.down * (128.0f); // 商品オブジェクトのポジション幅(Y)
    private int m_ItemColNum = 2; // 1行何個あるか [横並びの数]
    /// <summary>
    /// Whole seconds last written to the countdown label, never below 0. OnButton compares it with
    /// _AlertNearRefreshTimeLimit to choose the refresh warning.
    /// </summary>
    private int m_RemainRefreshTime = 0; // 次の更新までの残り時間
    
    /// <summary>
    /// Whole-second threshold; a manual refresh with strictly between 0 and this many seconds left
    /// gets the near-limit confirmation text.
    /// </summary>
    private double _AlertNearRefreshTimeLimit = 60.0; // 残り時間が60秒以下でF5した場合
    /// <summary>
    /// Countdown in seconds, reduced each FixedUpdate. Once it drops below 0, a market reload
    /// starts; a successful reply resets it through OnSetBlackMarketSetTimer. Until the first reply
    /// it starts at 30.
    /// </summary>
    private float _RefreshAutoRefreshTime = 30.0f; // 指定時間に到達したら自動更新用のタイマー [秒]
    
    public CNMarketModel.MarketType CurrentMarketType{ get; private set; } // 現在表示しているマーケットタイプ
    
    /// <summary>
    /// Invoked with true by ExitMarket just before this object is destroyed; Close does not invoke
    /// it.
    /// </summary>
    public System.Action<bool> OnClose;

    public void OnDestroy()
    {
    }


    /// <summary>
    /// Parses the given time and subtracts the current UTC time shifted forward by eight hours. If
    /// the target has already passed, the same time one day later is used. Example: a target one
    /// hour before the shifted clock gives -3600 s, so a day is added, giving 86400 - 3600 = 82800.
    /// </summary>
    public static int GetNextRefreshTimeRemainSeconds(string nextRefreshTime)
    {
        // DateTime.Parse throws FormatException when the string cannot be parsed, so the server
        // value must be in a format it accepts.
        DateTime remainTime = DateTime.Parse(nextRefreshTime);
        DateTime utcTime = DateTime.UtcNow;
        DateTime jstTime = utcTime.AddHours(8);

        TimeSpan timeSpan = remainTime.Subtract(jstTime);

        //すでに更新時刻を過ぎていたら翌日の時刻で計算
        if(timeSpan.TotalSeconds < 0)
        {
            timeSpan = remainTime.AddDays(1).Subtract(jstTime);
        }

        // The cast drops the fractional part, so 82800.9 seconds returns 82800.
        return (int)timeSpan.TotalSeconds;
    }

    /// <summary>
    /// Resets the auto-refresh countdown from m_DisplayMarket.nextAutoRefreshTime, using the static
    /// helper on UI_BlackMarket, plus two seconds. With no market stored, the countdown keeps its
    /// current value.
    /// </summary>
    public void OnSetBlackMarketSetTimer()
    {
        if(m_DisplayMarket != null)
        {
            //定期更新までの時間をタイマー設定
            int remainSeconds = UI_BlackMarket.GetNextRefreshTimeRemainSeconds(m_DisplayMarket.nextAutoRefreshTime);

            //かぶらない用にちょっと長めに設定
            _RefreshAutoRefreshTime = remainSeconds + 2;
        }
    }

    /*************************** 初期化処理 ****************************/
    /// <summary>
    /// 初期化処理
    /// </summary>
    /// <param name="marketType">開くマーケットの種類</param>
    public void Open(CNMarketModel.MarketType marketType)
    {
		// This must be set before UpdateUserProperty and the request, because both read
		// CurrentMarketType to pick the currency and the market.
		this.CurrentMarketType = marketType;
        UpdateUserProperty();
		this.m_DisplayMarketObj.gameObject.SetActive(false);

        this.gameObject.SetActive(true);
        // initialize runs only after the market reply has been stored, so it can read
        // m_DisplayMarket.
        StartCoroutine(RequestMarketImp(this.initialize));
	}

    /// <summary>
    /// 定期更新
    /// </summary>
    private void FixedUpdate()
    {
        //自動更新
        if (_RefreshAutoRefreshTime < 0)
        {
            //1フレームに複数回更新リクエストを送らないように、判定用に自動更新中判定をつくっています
            if (!Singleton<UIManager>.I.CommonUI.FrontalCollider)
            {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
                // RequestMarketList resets _RefreshAutoRefreshTime before this callback runs, so
                // the grid is rebuilt with the new countdown already in place.
                StartCoroutine(RequestMarketImp(() =>
                {
                    this.RefreshMarketProducts();
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                }));
            }
        }

        //更新までの残り時間の管理タイマー処理
        else
        {
            // Inside FixedUpdate, Unity returns the fixed timestep from Time.deltaTime, so the
            // countdown falls by one fixed step per call.
            this._RefreshAutoRefreshTime -= Time.deltaTime;
            this.UpdateCountDownInfo();
        }
    }


    /// <summary>
    /// 残り時間の描画
    /// </summary>
    private void UpdateCountDownInfo()
    {
        //表示するのが1秒以上前なら
        if (this.m_RemainRefreshTime <= 0 || (int)this._RefreshAutoRefreshTime != this.m_RemainRefreshTime)
        {
            this.m_RemainRefreshTime = (int)this._RefreshAutoRefreshTime;
            // A negative countdown, such as -0.5 truncated to 0 or -1.2 truncated to -1, is
            // clamped to 0, so the label never shows a negative time.
            this.m_RemainRefreshTime = (this.m_RemainRefreshTime >= 0) ? this.m_RemainRefreshTime : 0;

            // Only the Hours, Minutes and Seconds parts are formatted, so a whole-day part of the
            // span does not appear in the label.
            TimeSpan timeSpan = new TimeSpan(0, 0, this.m_RemainRefreshTime);

            m_MarketRefreshInfo.text = string.Format("{0}\n{1:D2}:{2:D2}:{3:D2}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIP_BLACKMARKET_TIME), timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
        }
    }

    private void Start()
    {
    }

    /// <summary>
    /// 所持している通貨の表示更新
    /// </summary>
    private void UpdateUserProperty()
    {
        // Only the Arena and Score market types update the label; any other type leaves its
        // previous text.
        if (this.CurrentMarketType == CNMarketModel.MarketType.Arena)
        {
            this.m_MarketPropertyLabel.text = Singleton<GlobalDataManager>.I.m_Player.status.arenaPoint.ToString();
        }
        else if (this.CurrentMarketType == CNMarketModel.MarketType.Score)
        {
            this.m_MarketPropertyLabel.text = Singleton<GlobalDataManager>.I.m_Player.status.point.ToString();
        }
    }

    /// <summary>
    /// マーケット情報のリクエストを行い、完了まで待機する
    /// </summary>
    /// <param name="onComplete"></param>
    private System.Collections.IEnumerator RequestMarketImp(System.Action onComplete)
    {
        // Cleared by RequestMarketList's callback, which runs only on a successful reply. While
        // error dialogs repeat, the coroutine keeps waiting.
        bool bRequest = true;
        this.RequestMarketList(() =>
        {
            bRequest = false;
        });

        // The loop checks the flag once per frame until the request callback has run.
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
    /// 上下メニューの表示切替
    /// </summary>
    /// <param name="hideTop"></param>
    /// <param name="hideBottom"></param>
    public void setIsHideMenu(bool hideTop, bool hideBottom)
    {
        // Each flag works on its own; true closes that menu and false opens it.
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

    /*************************** ステータス管理処理 ****************************/

    /// <summary>
    /// 更新を行う
    /// </summary>
    /// <param name="onComplete"></param>
    private void RequestMarketList(System.Action onComplete)
    {
        // The request carries only the market type as an int. The reply's market list replaces
        // m_DisplayMarket.
        CNMarketModel.RequestGetMarket param = new CNMarketModel.RequestGetMarket();
        param.marketType = (int)this.CurrentMarketType;
        //リクエスト
        Singleton<NetworkManager>.I.Request<CNMarketModel.RequestGetMarket, CNMarketModel>(
            CNMarketModel.RequestGetMarket.URL,
            param,
            delegate(CNMarketModel ret)
            {
                // On success, the market is stored before the timer reset because
                // OnSetBlackMarketSetTimer reads m_DisplayMarket. onComplete runs last so callers
                // see the new data.
                if (ret.Error == App.Network.Error.None)
                {
                    this.updateBlackMarketList(ret.result.market);

                    //プレイヤの再更新時間更新
                    OnSetBlackMarketSetTimer();

                    onComplete();
                    return;
                }

                //マスターデータが入手できないなどエラーなら
                Singleton<UIManager>.I.CommonUI.OpenDialog(
                    Dialog.Type.YesNo, ret.Error,
                    delegate(Dialog.Result sel)
                    {
                        // Yes sends the request again with the same onComplete, so a waiting
                        // RequestMarketImp resumes when a retry succeeds. No moves to the Fatal
                        // scene.
                        if (sel == Dialog.Result.Yes)
                        {
                            //再試行
                            RequestMarketList(onComplete);
                        }
                        else
                        {
                            //ゲーム終了
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    }
                );
            }
        );
    }


    /***************************** UI描画系の処理 *****************************/
    /// <summary>
    /// 初期化処理
    /// </summary>
    private void initialize()
    {
        // Called once, after the first market reply, through Open's coroutine. It sets the header,
        // shows the list, unblocks input and builds the grid.
        this.SetTitleName(this.CurrentMarketType);
        this.SetMarketCurrency(this.CurrentMarketType);

        this.gameObject.SetActive(true);

        this.m_DisplayMarketObj.gameObject.SetActive(true);
        this.m_CoverCollider.gameObject.SetActive(false);
        this.RefreshMarketProducts();
    }

    /// <summary>
    /// タイトル名をマーケットの種類で設定を変える
    /// </summary>
    /// <param name="marketType"></param>
    private void SetTitleName(CNMarketModel.MarketType marketType)
    {
        this.m_MarketTitle.gameObject.SetActive(true);

        // Arena and Score both take their title text from CNMarketModel.GetMarketName; any other
        // type hides the title label.
        switch (marketType)
        {
            case CNMarketModel.MarketType.Arena:
                this.m_MarketTitle.text = CNMarketModel.GetMarketName(marketType);
                break;

            case CNMarketModel.MarketType.Score:
                this.m_MarketTitle.text = CNMarketModel.GetMarketName(marketType);
                break;

            default:
                this.m_MarketTitle.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// 通貨のアイコン処理
    /// </summary>
    /// <param name="marketType"></param>
    private void SetMarketCurrency(CNMarketModel.MarketType marketType)
    {
        // The icon is shown first so that the Arena and Score cases only need to change the
        // sprite; the default case hides it again.
        this.m_MarketCurrencyIcon.gameObject.SetActive(true);

        switch (marketType)
        {
            case CNMarketModel.MarketType.Arena:
                this.m_MarketCurrencyIcon.spriteName = "GP_icon";
                break;

            case CNMarketModel.MarketType.Score:
                this.m_MarketCurrencyIcon.spriteName = "CP_icon";
                break;

            default:
                this.m_MarketCurrencyIcon.gameObject.SetActive(false);
                break;
        }
    }


    /// <summary>
    /// リソースのロード
    /// </summary>
    /// <param name="onComplete"></param>
    private void LoadResouces(System.Action<System.Collections.Generic.Dictionary<string, Texture2D>> onComplete)
    {
        System.Collections.Generic.List<CNMarketModel.Param.MarketInfo.ProductInfo> displayProducts = this.getDisplayProducts();
        if (displayProducts == null)
        {
            return;
        }

        System.Collections.Generic.List<string> loadImagePaths = new System.Collections.Generic.List<string>();

        foreach (var product in displayProducts)
        {
            // Skipping empty paths and duplicates means each texture is requested once. The
            // dictionary adds each path once, so Dictionary.Add does not throw for a repeated key.
            if (product.GetImagePath() != string.Empty &&
                !loadImagePaths.Contains(product.GetImagePath()))
            {
                loadImagePaths.Add(product.GetImagePath());
            }
        }

        Singleton<ResourceManager>.I.LoadAsyncRequest(
            loadImagePaths,
            this,
            delegate(AssetsModel assets)
            {
                if (assets.Error != App.Network.Error.None)
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(
                        Dialog.Type.YesNo, assets.Error,
                        delegate(Dialog.Result sel)
                        {
                            if (sel == Dialog.Result.Yes)
                            {
                                //再試行
                                this.LoadResouces(onComplete);
                            }
                            else
                            {
                                //ゲーム終了
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        }
                    );
                }
                else
                {
                    System.Collections.Generic.Dictionary<string, Texture2D> textures = new System.Collections.Generic.Dictionary<string, Texture2D>();

                    foreach (var loadImagePath in loadImagePaths)
                    {
                        // Each path is looked up in assets.results; an asset that is not a
                        // Texture2D is stored as null by the as cast.
                        textures.Add(loadImagePath, assets.results[loadImagePath].asset as Texture2D);
                    }
                    onComplete(textures);
                }
            }, true);
    }

    /// <summary>
    /// Reads through m_DisplayMarket, so it needs a market reply to have been stored first. Returns
    /// that market's list itself rather than a copy.
    /// </summary>
    protected System.Collections.Generic.List<CNMarketModel.Param.MarketInfo.ProductInfo> getDisplayProducts()
    {
        return this.m_DisplayMarket.goods;
    }


    /// <summary>
    /// マーケットの中身更新
    /// </summary>
    private void RefreshMarketProducts()
    {
        //一旦更新時には削除
        foreach (var item in this.m_ListItems)
        {
            // Destroying the old buttons before clearing the list keeps the buttons from a
            // previous rebuild out of the new grid.
            Destroy(item.gameObject);
        }

        this.m_ListItems.Clear();


        //表示する内容がなければ処理終了
        if (this.getDisplayProducts() == null)
        {
            return;
        }

        //更新ボタンの再表示
        refreshButton.gameObject.SetActive(true);

        //更新残り時間表示
        this.UpdateCountDownInfo();

        this.LoadResouces(
            delegate(System.Collections.Generic.Dictionary<string, Texture2D> textures)
            {
                // The panel is checked because the textures load asynchronously and the panel may
                // no longer exist when they arrive.
                if (this.m_PanelItemList == null) { return; }

                System.Collections.Generic.List<CNMarketModel.Param.MarketInfo.ProductInfo> displayProducts = this.getDisplayProducts();

                int idx = 0;
                // 要素追加
                foreach (var item in displayProducts)
                {
                    // Example for idx 3 with two columns: row 1, col 1, giving (-176 + 354, 190 -
                    // 128, 0) = (178, 62, 0).
                    int row = idx / m_ItemColNum;
                    int col = idx % m_ItemColNum;

                    // Load : アイテム
                    GameObject listItemObj = (GameObject)Instantiate(Resources.Load("Resources_CN/UI/Prefabs/UI_ProductItemButton"));
                    listItemObj.transform.parent = this.m_PanelItemList.transform;
                    listItemObj.transform.localScale = Vector3.one;
                    listItemObj.transform.localPosition = this.m_ItemPosOffset + m_ItemPosMarginX * col + m_ItemPosMarginY * row;

                    UI_ProductItemButton listItem = listItemObj.GetComponent<UI_ProductItemButton>();
                    // Each button is given MarketType.Normal here, whatever CurrentMarketType is.
                    listItem.SetItem(item, textures, CNMarketModel.MarketType.Normal);

                    this.SetupProductListItem(ref listItem, item);
                    this.m_ListItems.Add(listItem);

                    ++idx;
                }
            }
        );
    }

    /// <summary>
    /// 商品アイテムをセットアップ（表示情報、イベント）
    /// </summary>
    /// <param name="listItem"></param>
    /// <param name="itemInfo"></param>
    private void SetupProductListItem(ref UI_ProductItemButton listItem, CNMarketModel.Param.MarketInfo.ProductInfo itemInfo)
    {
        // The null check works on the caller's variable; a button whose prefab lacks
        // UI_ProductItemButton gets no handlers.
        if (listItem == null) { return; }

        // 「商品アイテム」ボタン
        listItem.OnPushItem = delegate(CNMarketModel.Param.MarketInfo.ProductInfo _itemInfo)
        {
            this.OpenProductDetailDialog(itemInfo);
        };

        // 購入ボタン
        listItem.OnPurchaseItem = delegate(CNMarketModel.Param.MarketInfo.ProductInfo _itemInfo)
        {
            this.CheckPurchaseItem(itemInfo, this.m_DisplayMarket.requiredVipLevel);
        };
    }

    /// <summary>
    /// 購入前に各種条件をチェックする
    /// </summary>
    /// <param name="itemInfo"> 商品情報 </param>
    /// <param name="vipLv">    VIPレベル </param>
    private void CheckPurchaseItem(CNMarketModel.Param.MarketInfo.ProductInfo itemInfo, int vipLv)
    {
        // 決定音再生
        Singleton<SoundManager>.I.Play(SoundManager.SE.decide);

        // The decision comes from CNMarketModel.CheckItemCanPurchase. Only None opens the purchase
        // confirmation, and only the four lack states show a message; any other state does nothing
        // after the sound.
        CNMarketModel.CheckPurchaseState checkState = CNMarketModel.CheckItemCanPurchase(itemInfo, vipLv);

        switch (checkState)
        {
            // 購入許可
            case CNMarketModel.CheckPurchaseState.None:

                OpenAskPurchaseDialog(itemInfo);
                break;
                
            //通貨不足
            case CNMarketModel.CheckPurchaseState.LACK_MONEY:
            // All four currency shortages share one OK dialog whose text comes from
            // CNMarketModel.GetLackCurrencyMsg for that state.
            case CNMarketModel.CheckPurchaseState.LACK_CRYSTAL:
            case CNMarketModel.CheckPurchaseState.LACK_ARENA_POINT:
            case CNMarketModel.CheckPurchaseState.LACK_SCORE_POINT:

                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, CNMarketModel.GetLackCurrencyMsg(checkState));
                break;
        }
    }

    /// <summary>
    /// 閉じる際の実処理
    /// バックキーで閉じるもとはこれ
    /// </summary>
    public override void Close()
    {
        // The buttons are removed and the object is only deactivated, so the screen can be opened
        // again; ExitMarket instead destroys it and calls OnClose.
        this.CloseMenu();

        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// 商品一覧の削除
    /// </summary>
    private void CloseMenu()
    {
        //一旦更新時には削除
        foreach (var item in this.m_ListItems)
        {
            Destroy(item.gameObject);
        }

        this.m_ListItems.Clear();
    }

    /*************************** ボタンアクション・ダイアログ初期化処理 ****************************/
    public bool CheckCurrencyLack()
    {
        if (this.m_DisplayMarket == null) { return true; }

        bool ret = false;

        //通貨が不足しているか
        if (this.CurrentMarketType == CNMarketModel.MarketType.Arena)
        {
            //闘技場
            ret = Singleton<GlobalDataManager>.I.m_Player.status.arenaPoint < this.m_DisplayMarket.nextRefreshGold;
        }
        else if (this.CurrentMarketType == CNMarketModel.MarketType.Score)
        {
            //pvp
            ret = Singleton<GlobalDataManager>.I.m_Player.status.point < this.m_DisplayMarket.nextRefreshGold;
        }

        //不足していたらアラートメッセージを出す
        if(ret)
        {
            string alertRefreshMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PVPMARKET_CURRENCY_NOT_ENOUGH),
                CNMarketModel.GetMarketUseCurrency(this.CurrentMarketType),
                CNMarketModel.GetMarketName(this.CurrentMarketType),
                this.m_DisplayMarket.nextRefreshGold.ToString()
                );

            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, alertRefreshMessage);
        }

        return ret;
    }

    /// <summary>
    /// Chooses the action from the pressed object's name; names other than "RefreshButton" and
    /// "BackButton" do nothing.
    /// </summary>
    public void OnButton(GameObject buttonObj)
    {
        string alertRefreshMessage = string.Empty;

        switch (buttonObj.name)
        {
            //更新ボタンなら
            case "RefreshButton":
                {
                    //通貨不足でアラートを出すなら継続処理する必要ないので継続ださない
                    if (this.CheckCurrencyLack()) { return; }

                    alertRefreshMessage = string.Empty;
                    //残り時間差分が残っていたら、出現ボタンを拡張ウィンドウで警告
                    if (this.m_RemainRefreshTime < this._AlertNearRefreshTimeLimit && this.m_RemainRefreshTime > 0)
                    {
                        alertRefreshMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIP_CRYSTAL_F5_CONFIRM), this.m_RemainRefreshTime.ToString());
                    }
                    //それ以外は通常表記
                    else
                    {
                        alertRefreshMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MARKET_REFRESH_CONFIRM),
                            this.m_DisplayMarket.nextRefreshGold,
                            CNMarketModel.GetMarketUseCurrency(this.CurrentMarketType),
                            CNMarketModel.GetMarketName(this.CurrentMarketType)
                            );
                    }

                    Singleton<UIManager>.I.CommonUI.OpenDialog(
                        Dialog.Type.YesNo, alertRefreshMessage,
                        delegate(Dialog.Result sel)
                        {
                            //更新の承認なら
                            if (sel == Dialog.Result.Yes)
                            {
                                //更新リクエスト
                                this.RequestRefreshMarket();
                            }
                        }
                    );
                    break;
                }

            //戻るボタンなら
            case "BackButton":
                {
                    this.ExitMarket();
                    break;
                }
        }
    }

    /// <summary>
    /// 市場オブジェクトの終了
    /// </summary>
    private void ExitMarket()
    {
        // OnClose runs before Destroy, so a listener can still reach this object while handling
        // it.
        if(this.OnClose != null)
        {
            this.OnClose(true);
        }

        Destroy(this.gameObject);
        // Util.GCCollect runs right after Destroy is requested.
        Util.GCCollect();
    }


    /// <summary>
    /// 商品詳細を開く
    /// </summary>
    /// <param name="item"></param>
    private void OpenProductDetailDialog(CNMarketModel.Param.MarketInfo.ProductInfo item)
    {
        // Creates the detail view under this screen at its origin. Its close callback destroys the
        // view and clears m_ProductDetail. Its purchase click closes it and runs the same checks
        // as a grid purchase button.
        GameObject productDetailObj = (GameObject)GameObject.Instantiate(this.m_ProductDetailPrefab);
        productDetailObj.transform.parent = this.transform;
        productDetailObj.transform.localPosition = Vector3.zero;
        productDetailObj.transform.localScale = Vector3.one;

        this.m_ProductDetail = productDetailObj.GetComponent<UI_ProductDetail>();

        // The close callback destroys both productDetailObj and the component's GameObject; here
        // they are the same object, because the component was taken from productDetailObj.
        this.m_ProductDetail.Open(item, m_DisplayMarket.requiredVipLevel, delegate()
        {
            Destroy(productDetailObj.gameObject);
            Destroy(this.m_ProductDetail.gameObject);
            this.m_ProductDetail = null;
        });

        // 購入クリック
        this.m_ProductDetail.OnPurchaseItem = delegate(CNMarketModel.Param.MarketInfo.ProductInfo _item)
        {
            // UI_ProductDetailを閉じる
            this.m_ProductDetail.OnClose();

            // The captured item is checked, not the _item argument, and the VIP level is read from
            // m_DisplayMarket at click time.
            this.CheckPurchaseItem(item, this.m_DisplayMarket.requiredVipLevel);
        };
    }


    /// <summary>
    /// 購入許可ダイヤログの表示
    /// </summary>
    /// <param name="item"></param>
    private void OpenAskPurchaseDialog(CNMarketModel.Param.MarketInfo.ProductInfo item)
    {
        // ダイアログ表示
        // 購入確認ダイアログ
        string currencyText = (item.CurrencyType_ == CNMarketModel.Param.MarketInfo.ProductInfo.CurrencyType.Crystal) ?
            Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIP_BLACKMARKET_CRYSTAL) :
            Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CURRENCY_CP);

        // 覚醒素材
        string alertText = string.Empty;
        // Soul products use a confirmation text without entityNum; other products include the
        // quantity before the name.
        if (item.ProductType_ == CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Soul)
        {
            alertText = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIP_BLACKMARKET_CRYSTAL_CONFIRM_SPECIAL), item.cost, currencyText, item.name);
        }
        else
        {
            alertText = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIP_BLACKMARKET_CRYSTAL_CONFIRM), item.cost, currencyText, item.entityNum, item.name);
        }

        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, alertText,
            delegate(Dialog.Result sel)
            {
                //購入の承認なら
                if (sel == Dialog.Result.Yes)
                {
                    // 購入リクエスト
                    this.RequestPurchaseProduct(item);

                    // 商品詳細画面を閉じる
                    if (this.m_ProductDetail != null) { Destroy(this.m_ProductDetail.gameObject); }
                    this.m_ProductDetail = null;
                }
            });
    }

    /// <summary>
    /// クリスタル購入画面を開く
    /// </summary>
    private void OpenPurchaseObj()
    {
        var ui_purchase = (GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_Purchase"));
        ui_purchase.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
        ui_purchase.transform.localScale = Vector3.one;
        ui_purchase.transform.localPosition = Vector3.zero;
        UI_Purchase purchase = ui_purchase.GetComponent<UI_Purchase>();

        purchase.m_OnClose = delegate(bool bPurchased)
        {
            //開いている購入ページを削除
            Destroy(purchase.gameObject);

            //ゴールドによってマーケットの表記が変わるのであればリフレッシュを
            RefreshMarketProducts();

            //クリスタルとゴールドの表示を最新に修正する
            this.UpdateUserProperty();
        };
    }


    /*************************** サーバリクエスト系処理 ****************************/
    /// <summary>
    /// メッセージサーバに購入リクエスト
    /// </summary>
    /// <param name="item"></param>
    private void RequestPurchaseProduct(CNMarketModel.Param.MarketInfo.ProductInfo item)
    {
        // Blocks input until the reply; every branch of the reply callback turns the cover off
        // again before doing anything else.
        m_CoverCollider.gameObject.SetActive(true);

        // リクエスト作成
        CNMarketModel.RequestBuyProduct param = new CNMarketModel.RequestBuyProduct();
        param.goodId = item.id;
        param.marketType = (int)this.CurrentMarketType;
        // The player's current crystal count is sent along with the product id and market type.
        param.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;

        Singleton<NetworkManager>.I.Request<CNMarketModel.RequestBuyProduct, MarketBuyReceiveModel>(
            CNMarketModel.RequestBuyProduct.URL,
            param,
            delegate(MarketBuyReceiveModel ret)
            {
                m_CoverCollider.gameObject.SetActive(false);

                switch (ret.Error)
                {
                    //成功
                    case Error.None:

                        string dialogMessage = string.Empty;

                        // The returned market replaces m_DisplayMarket before any redraw, so the
                        // grid rebuilt after the OK dialog shows the updated goods.
                        updateBlackMarketList(ret.result.market);

                        // The whole status object is replaced by the server's, and then
                        // fragment_info is set from the reply's own fragment_info field.
                        Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
                        Singleton<GlobalDataManager>.I.m_Player.status.fragment_info = ret.result.fragment_info;
                        //所持金情報などが変化した際の再描画
                        this.UpdateUserProperty();

                        //購入してゲットしたアイテム表示
                        bool bSendByPresent = ret.result.sentByPresent;

                        //自分の所有権限が追加されたら
                        if (!bSendByPresent)
                        {
                            //アイテム配列を追加（アイテムがすでにあったら更新にする）
                            foreach (ItemModel.Param item_addelem in ret.result.userItems)
                            {
                                bool bItemHit = false;
                                foreach (ItemModel.Param item_baseelem in Singleton<GlobalDataManager>.I.m_Player.stockItems)
                                {
                                    // The inner loop does not stop at the first match, so every
                                    // held entry with the same iId receives the new count.
                                    if (item_baseelem.iId == item_addelem.iId)
                                    {
                                        item_baseelem.num = item_addelem.num;
                                        bItemHit = true;
                                    }
                                }

                                if (!bItemHit)
                                {
                                    Singleton<GlobalDataManager>.I.m_Player.stockItems.Add(item_addelem);
                                }

                            }

                            // Weapons are appended without any iId merge, unlike items.
                            Singleton<GlobalDataManager>.I.m_Player.stockWeapons.AddRange(ret.result.userWeapons);
                            //フォーメーションとかに表示してるアイテムのリフレッシュ処理
                            Singleton<OutGameManager>.I.Menu.RefreshItemList(Singleton<GlobalDataManager>.I.m_Player.stockItems);

                            //町に戻った場合アイテムの再描画
                            if (Singleton<TownManager>.IsValid() &&
                                Singleton<TownManager>.I.gameObject.activeSelf)
                            {
                                Singleton<TownManager>.I.UpdateTownInfo();
                            }
                            dialogMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIP_BLACKMARKET_BUY_FINISHED);
                        }
                        //IDのプレゼントに格納された場合
                        else
                        {
                            // When the server put the goods into the present box instead, local
                            // stock is left unchanged and the message names the quantity and
                            // product.
                            dialogMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.BLACKMARKT_BAGOVER),
                                item.entityNum,
                                item.name
                            );
                        }

                        //メニュー表示中ならメニューの値を更新する
                        if (Singleton<OutGameManager>.IsValid())
                        {
                            Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
                        }

                        //購入音再生
                        Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Challenge, false);


                        // The grid is rebuilt only after the player dismisses the result dialog.
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, dialogMessage, delegate(Dialog.Result s)
                        {
                            this.RefreshMarketProducts();
                        }, false);
                        break;


                    //クリスタル不足
                    case Error.ERR_CRYSTAL_NOT_ENOUGH:
                    case Error.ERR_USER_CRYSTAL_EMPTY:
                        // Both crystal errors offer the crystal purchase screen; No just closes
                        // the dialog.
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY), delegate(Dialog.Result result)
                        {
                            //クリスタル購入の許可
                            if (result == Dialog.Result.Yes)
                            {
                                this.OpenPurchaseObj();
                            }
                        }, false);
                        break;


                    default:        //マスターデータが入手できないなどエラーなら
                        Singleton<UIManager>.I.CommonUI.OpenDialog(
                            Dialog.Type.YesNo, ret.Error,
                            delegate(Dialog.Result s)
                            {
                                //再試行
                                if (s == Dialog.Result.Yes)
                                {
                                    // Yes sends the same purchase again, with a freshly read
                                    // crystal count.
                                    RequestPurchaseProduct(item);
                                }
                                //ゲーム終了
                                else
                                {
                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                    // No moves to the Fatal scene and also destroys this screen.
                                    Destroy(this.gameObject);
                                }
                            }
                        );
                        break;
                }
            }
        );
    }

    /// <summary>
    /// ブラックマーケット一覧の更新処理
    /// </summary>
    /// <param name="updatedMarketInfoList"></param>
    private void updateBlackMarketList(System.Collections.Generic.List<CNMarketModel.Param.MarketInfo> updatedMarketInfoList)
    {
        if (updatedMarketInfoList == null)
        {
            return;
        }

        this.m_DisplayMarket = updatedMarketInfoList[0];
    }
    /// <summary>
    /// 商品更新
    /// </summary>
    private void RequestRefreshMarket()
    {
        m_CoverCollider.gameObject.SetActive(true);

        CNMarketModel.RequestRefresh param = new CNMarketModel.RequestRefresh();
        param.marketType = (int)this.CurrentMarketType;
        param.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;

        Singleton<NetworkManager>.I.Request<CNMarketModel.RequestRefresh, MarketRefreshReceiveModel>(
            CNMarketModel.RequestRefresh.URL,
            param,
            delegate(MarketRefreshReceiveModel ret)
            {
                m_CoverCollider.gameObject.SetActive(false);
                switch (ret.Error)
                {
                    //成功
                    case Error.None:
                        System.Collections.Generic.List<CNMarketModel.Param.MarketInfo> updatedMarketInfoList = ret.result.market;
                        this.updateBlackMarketList(updatedMarketInfoList);
                        // Here the whole status is replaced with the server's; fragment_info is
                        // not set separately as it is after a purchase.
                        Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;

                        //所持金情報などの更新
                        this.UpdateUserProperty();
                        //アイテムを更新後の再描画処理
                        this.RefreshMarketProducts();

                        //メニュー表示中ならメニューの値を更新する
                        if (Singleton<OutGameManager>.IsValid())
                        {
                            // The top menu is refreshed only when OutGameManager exists.
                            Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
                        }

                        //購入音再生
                        Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Challenge, false);

                        // The grid is rebuilt again here, after the refresh call made just above.
                        this.RefreshMarketProducts();
                        break;

                    //クリスタル不足
                    case Error.ERR_CRYSTAL_NOT_ENOUGH:
                    case Error.ERR_USER_CRYSTAL_EMPTY:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY), delegate(Dialog.Result result)
                        {
                            //クリスタル購入の許可
                            if (result == Dialog.Result.Yes)
                            {
                                this.OpenPurchaseObj();
                            }
                        }, false);
                        break;


                    default:        //マスターデータが入手できないなどエラーなら
                        Singleton<UIManager>.I.CommonUI.OpenDialog(
                            Dialog.Type.YesNo, ret.Error,
                            delegate(Dialog.Result s)
                            {
                                //再試行
                                if (s == Dialog.Result.Yes)
                                {
                                    // Yes sends the paid refresh again with the same parameters,
                                    // rebuilt from current state.
                                    RequestRefreshMarket();
                                }
                                //ゲーム終了
                                else
                                {
                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                    Destroy(this.gameObject);
                                }
                            }
                        );
                        break;
                }
            }
        );
    }
}
