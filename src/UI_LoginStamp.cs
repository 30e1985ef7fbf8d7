/*
 * Shows the monthly login-stamp board and performs the day's check-in. OpenLoginStamp appends the
 * panel, calls Open and waits frame by frame until close fires the close callback, then forwards
 * whether the check-in button ended up disabled. Open fills the labels and VIP logo, loads the
 * stamp images, and lays the stamps out in a grid of at most 6 by 6 items. The login button sends
 * a check-in request, plays the current item's stamp effect, adds to the player's present count
 * and shows a reward dialog. Pressing OK on that dialog closes the panel, which destroys the
 * items, the logo and the panel itself.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class UI_LoginStamp : FeatureBase
{
    //==========================================================================================
    //【定数宣言】.
    public const string UI_PATH = "UI_LoginStamp";

    /// <summary>
    /// The grid holds at most 6 x 6 = 36 stamps, and createStampList never shows list entries past
    /// index 35.
    /// </summary>
    private const int LIST_CNT_X = 6;
    private const int LIST_CNT_Y = 6;
    /// <summary>
    /// These are the offsets between neighbouring cells in local units, and Y is negative so later
    /// rows sit lower. With the base position (-242, 90), cell r=1, c=2 lands at (-242 + 190, 90 -
    /// 95) = (-52, -5).
    /// </summary>
    private const float MARGIN_X = 95.0f;
    private const float MARGIN_Y = -95.0f;

    //==========================================================================================
    //【内部変数定義】.
    [SerializeField]
    private GameObject m_ProductDetailPrefab = null;
    [SerializeField]
    private UILabel m_Title = null;
    [SerializeField]
    private GameObject m_VipLvPivot = null;
    [SerializeField]
    private UILabel m_LoginTimeLabel = null;
    [SerializeField]
    private UILabel m_TileDesc = null;
    [SerializeField]
    private UIButton m_LoginTimeBtn = null;
    [SerializeField]
    private GameObject m_LoginTimeBtnSweep = null;
    /// <summary>
    /// Switched on when a check-in request starts and off again when the reward dialog completes,
    /// when the server reports no success, or when the player declines a retry after a network
    /// error.
    /// </summary>
    [SerializeField]
    private GameObject FrontalCollider = null;
    private UI_VipLogo m_VipLogo = null;

    /// <summary>
    /// Local position of the top-left cell; every stamp item is offset from it.
    /// </summary>
    private Vector3 m_BasePos = new Vector3(-242, 90, 0);
    /// <summary>
    /// Filled by createStampList; login_tmp searches it for the current stamp, and destroyStampList
    /// destroys its objects and empties it.
    /// </summary>
    private List<UI_LoginStampItem> listItems = new List<UI_LoginStampItem>();

    /// <summary>
    /// Kept so login_tmp can read the collected count and the check-in state after Open has
    /// returned.
    /// </summary>
    private LoginStampModel m_LoginStampData = null;
    /// <summary>
    /// Set by Open and invoked by close, which then clears it so the callback runs at most once.
    /// </summary>
    private System.Action<bool> m_OnClose = null;

    //==========================================================================================
    //【内部関数定義】.
    public static IEnumerator OpenLoginStamp(LoginStampModel loginStampData, System.Action<bool> onComplete)
    {
		// The panel is parented under the system GUI camera. If AppendUI returns null, onComplete
		// gets false at once and nothing is shown.
		UI_LoginStamp loginStamp = CNFeatureManager.I.AppendUI<UI_LoginStamp> (UI_PATH, Singleton<UIManager> .I.SystemGUICamera.transform);

		bool isEnd = false;
        bool isChecked = false;

        if (loginStamp != null)
        {
            // The close callback sets isEnd, which releases the wait loop below, and captures the
            // checked state reported by close.
            loginStamp.Open(loginStampData, (ischecked) =>
            {
                isEnd = true;
                isChecked = ischecked;
            });
        }
        else
        {
            onComplete(isChecked);
            yield break;
        }

        // Polls once per frame, so onComplete runs on the frame after close has fired.
        while (!isEnd)
        {
            yield return new WaitForEndOfFrame();
        }
        onComplete(isChecked);
    }

    /// <summary>ログインスタンプを表示する.</summary>
    public void Open(LoginStampModel loginStampData, System.Action<bool> onClose_IsChecked)
    {
        m_OnClose = onClose_IsChecked;

        m_LoginStampData = loginStampData;

        //UI反映.
        int month = loginStampData.result.month;
        m_Title.text = string.Format(Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.UI_LOGIN_STAMP_TITLE), month);

        int totalStampCount = loginStampData.result.totalStampCount;
        // Shows the number of stamps collected before this session; a successful check-in later
        // replaces this with the count plus one.
        m_LoginTimeLabel.text = string.Format(Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.UI_LOGIN_STAMP), totalStampCount);

        m_TileDesc.text = loginStampData.result.desc;

        // The VIP logo is a separate UI under m_VipLvPivot, at half scale and centred; close
        // destroys it explicitly.
        m_VipLogo = CNFeatureManager.I.AppendUI<UI_VipLogo>("UI_VipLogo", m_VipLvPivot.transform);

        m_VipLogo.transform.localScale = new Vector3(0.50f, 0.50f, 1.0f);
        m_VipLogo.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        m_VipLogo.SetDepth(4);

        m_VipLogo.Open(Singleton<GlobalDataManager>.I.m_Player.status.vipLevel);

        //checked.
        if (!loginStampData.result.canCheckin)	// 既に済みです.
        {
            // The server reports that check-in is not allowed, so the button is disabled up front.
            // Because close reports the button's disabled state, such a panel closes as checked.
            m_LoginTimeBtn.isEnabled = false;
            m_LoginTimeBtnSweep.SetActive(false);
        }

        //スタンプアイテム生成.
        loadResouces(loginStampData, (textures) =>
        {
            // Items are created only after all images have loaded, so the grid stays empty while
            // loading is in progress.
            createStampList(loginStampData, textures);
        });
    }

    /// <summary>
    /// Collects the distinct non-empty image paths of all stamps, requests them in one batch, and
    /// hands back a map from path to texture.
    /// </summary>
    private void loadResouces(LoginStampModel loginStampData, System.Action<Dictionary<string, Texture2D>> onComplete)
    {
        List<string> loadImagePaths = new List<string>();

        foreach (LoginStampModel.LoginStampInfo stampInfo in loginStampData.result.loginStampList)
        {
            // Repeated paths are skipped because Dictionary.Add below throws on a duplicate key.
            // Stamps with an empty path get no entry, and their items fall back to a default
            // sprite.
            if (stampInfo.GetImagePath() != string.Empty && !loadImagePaths.Contains(stampInfo.GetImagePath()))
            {
                loadImagePaths.Add(stampInfo.GetImagePath());
            }
        }

        // On a network error a Yes/No dialog appears. Yes repeats the whole load with the same
        // callback; No switches to the fatal scene, and the callback never runs.
        Singleton<ResourceManager>.I.LoadAsyncRequest(loadImagePaths, this, (assets) =>
        {
            if (assets.Error != App.Network.Error.None)  // ネットワークエラー
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, (Dialog.Result sel) =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        loadResouces(loginStampData, onComplete);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
                return;
            }

            Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
            foreach (var item in loadImagePaths)
            {
                // Each asset is cast with as, so an asset that is not a Texture2D is stored as
                // null.
                textures.Add(item, assets.results[item].asset as Texture2D);
            }

            onComplete(textures);
        });
    }

    /// <summary>
    /// Fills cells row by row and maps cell (r, c) to list index r*6+c, so r=2, c=3 is index 15. A
    /// list of 10 fills row 0 and the first four cells of row 1.
    /// </summary>
    private void createStampList(LoginStampModel loginStampData, Dictionary<string, Texture2D> textures)
    {
        Vector3 pos = m_BasePos;
        //スタンプアイテム.
        for (int r = 0; r < LIST_CNT_Y; r++)
        {
            for (int c = 0; c < LIST_CNT_X; c++)
            {
                int setNo = (r * LIST_CNT_X) + c;
                if (setNo >= loginStampData.result.loginStampList.Count)
                {
                    // Setting r to the row limit makes the outer loop condition fail after the
                    // break, which ends both loops at the first index past the list.
                    r = LIST_CNT_Y;
                    break;
                }

                LoginStampModel.LoginStampInfo stampInfo = loginStampData.result.loginStampList[setNo];
                UI_LoginStampItem item = UI_LoginStampItem.OpenLoginStamp(loginStampData.result, stampInfo, textures, this);

                GameObject obj = item.gameObject;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = new Vector3(pos.x + MARGIN_X * c, pos.y + MARGIN_Y * r, 0.0f);

                // Tapping an item opens the product detail popup for that item's stamp.
                item.OnPushItem = OpenProductDetailDialog;

                //追加.
                listItems.Add(item);
            }
        }
    }

    /// <summary>
    /// Sends the check-in request while FrontalCollider is on. After a network error, Yes calls
    /// login again; No turns the collider off and goes to the fatal scene. On success, login_tmp
    /// runs and turns the collider off when its dialog completes. An unsuccessful result only turns
    /// the collider off and leaves the button and labels unchanged.
    /// </summary>
    private void login()
    {
		FrontalCollider.SetActive(true);

		//ログインスタンプ演出
		Singleton<NetworkManager>.I.Request<LoginStampCheckModel>(LoginStampCheckModel.URL, (LoginStampCheckModel ret) =>
		{
			App.Network.Error error = ret.Error;
            // ネットワークエラー
            if (error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
				{
					if (sel == Dialog.Result.Yes)
					{
						login();
					}
					else
					{
						FrontalCollider.SetActive(false);

						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}

			// 成功なら.
			if (ret.result.success)
            {
                StartCoroutine(login_tmp(() =>
                {
                    FrontalCollider.SetActive(false);
                }));

            }
            else
            {
                FrontalCollider.SetActive(false);
            }
            
        }, string.Empty, 0, false);
    }

    //仮処理
    IEnumerator login_tmp(System.Action OnComplete)
    {
        // These steps run only after a successful request. Disabling the button here is what close
        // later reports as checked.
        m_LoginTimeBtn.isEnabled = false;
        m_LoginTimeBtnSweep.SetActive(false);

        // Adds one for today's stamp. m_LoginStampData itself keeps the old count.
        int totalStampCount = m_LoginStampData.result.totalStampCount + 1;
        m_LoginTimeLabel.text = string.Format(Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.UI_LOGIN_STAMP), totalStampCount);

        LoginStampModel.LoginStampInfo itemInfo = null;

        bool isFinished = false;
        foreach (var item in listItems)
        {
            // Only the first item matching IsNowStamp is stamped, and its info is kept for the
            // reward message. The wait below ends only when that item's effect calls back.
            if (item.IsNowStamp(m_LoginStampData.result))
            {
                itemInfo = item.StampInfo;
                item.StampEffect(() =>
                {
                    isFinished = true;
                });
                break;
            }
        }

        // WaitForSeconds(0) resumes on a later frame, so this polls until OnCompleteScaleTo
        // reports that the effect is done.
        while (!isFinished)
        {
            yield return new WaitForSeconds(0.0f);
        }

        // Every product type, including any not listed, adds exactly one to presentNum.
        switch (itemInfo.ProductType_)
        {
            case CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Building:
            {
                Singleton<GlobalDataManager>.I.m_Player.status.presentNum += 1;
            }
            break;
            case CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Money:
            {
                Singleton<GlobalDataManager>.I.m_Player.status.presentNum += 1;
            }
            break;
            case CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Crystal:
            {
                Singleton<GlobalDataManager>.I.m_Player.status.presentNum += 1;
            }
            break;
            case CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Soul:
            {
                Singleton<GlobalDataManager>.I.m_Player.status.presentNum += 1;
            }
            break;

            case CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Weapon:
                {
                    Singleton<GlobalDataManager>.I.m_Player.status.presentNum += 1;
                }
                break;
            case CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Item:
                {
                    Singleton<GlobalDataManager>.I.m_Player.status.presentNum += 1;
                }
                break;
            default:
            {
                Singleton<GlobalDataManager>.I.m_Player.status.presentNum += 1;
            }
            break;
        }

        Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

        //フラグ切り替え.
        Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.isDailySigninNotCheckin = false;

        StartCoroutine(login_tmp_delay_get(itemInfo, OnComplete));
    }

    //仮
    IEnumerator login_tmp_delay_get(LoginStampModel.LoginStampInfo itemInfo, System.Action OnComplete)
    {
        // After a half-second pause, builds the reward message and shows an OK dialog. The
        // dialog's callback runs OnComplete, which turns the collider off, and then closes the
        // whole panel.
        yield return new WaitForSeconds(0.5f);

        string message = string.Empty;

        // The multiple applies only when the stamp's VIP level is positive and not above the
        // player's. For example, entityNum 100, multiple 2 and stamp VIP 3 give 200 for a player
        // at VIP 5, but 100 for a player at VIP 2.
        int entityNum = ((0 < itemInfo.vipLevel && itemInfo.vipLevel <= Singleton<GlobalDataManager>.I.m_Player.status.vipLevel) ?
            itemInfo.entityNum * itemInfo.multiple : itemInfo.entityNum);

        // Building, Money, Crystal and Soul use the name-only template. Weapon, Item and every
        // other type use the template that puts the quantity before the name.
        switch (itemInfo.ProductType_)
        {
            case CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Building:
            {
                message = string.Format(Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.UI_LOGIN_STAMP_GET2), itemInfo.name);
            }
            break;
            case CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Money:
            {
                message = string.Format(Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.UI_LOGIN_STAMP_GET2), itemInfo.name);
            }
            break;
            case CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Crystal:
            {
                message = string.Format(Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.UI_LOGIN_STAMP_GET2), itemInfo.name);
            }
            break;
            case CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Soul:
            {
                message = string.Format(Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.UI_LOGIN_STAMP_GET2), itemInfo.name);
            }
            break;

            case CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Weapon:
            {
                message = string.Format(Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.UI_LOGIN_STAMP_GET), entityNum, itemInfo.name);
            }
            break;
            case CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Item:
            {
                message = string.Format(Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.UI_LOGIN_STAMP_GET), entityNum, itemInfo.name);
            }
            break;
            default:
            {
                message = string.Format(Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.UI_LOGIN_STAMP_GET), entityNum, itemInfo.name);
            }
            break;
        }

        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
            message, (Dialog.Result sel) =>
            {
                OnComplete();

                close();

                return;
            },false);
    }

    /// <summary>
    /// Destroys each item's GameObject and empties the list, so later searches in login_tmp find
    /// nothing.
    /// </summary>
    private void destroyStampList()
    {
        foreach (var item in listItems)
        {
            GameObject.Destroy(item.gameObject);
        }

        listItems.Clear();
    }

    /// <summary>
    /// Tears down in order: the stamp items first, then the close callback with the checked state,
    /// then the VIP logo, and finally this panel.
    /// </summary>
    private void close()
    {
        destroyStampList();

        //終了.
        if (m_OnClose != null)
        {
            // This reads NGUI's isEnabled, which is what the check-in code sets.
            m_OnClose(!m_LoginTimeBtn.isEnabled);

            // Cleared so a second close cannot report to the caller again.
            m_OnClose = null;
        }

        if (m_VipLogo != null)
        {
            GameObject.Destroy(m_VipLogo.gameObject);
        }

        GameObject.Destroy(gameObject);
    }

    //==========================================================================================
    //【コールバック】.
    private void OnButton(GameObject buttonObj)
    {
        // Dispatches on the pressed button's GameObject name, and any other name is ignored.
        switch (buttonObj.name)
        {
            case "Button Close":
                {
                    close();
                }
            break;
            case "Button Login":
            {
                login();
            }
            break;
        }
    }

    /// <summary>
    /// Instantiates the detail prefab as a child of this panel and gives it a ProductInfo copied
    /// field by field from the stamp. The popup's close callback destroys that instance.
    /// </summary>
    private void OpenProductDetailDialog(LoginStampModel.LoginStampInfo stampInfo)
    {
		GameObject productDetailObj = (GameObject)Object.Instantiate(m_ProductDetailPrefab);
		productDetailObj.transform.parent = this.transform;
		productDetailObj.transform.localPosition = Vector3.zero;
		productDetailObj.transform.localScale = Vector3.one;

        UI_ProductDetail productDetail = productDetailObj.GetComponent<UI_ProductDetail>();

        // 振り分け用処理に入るまで保持データをしまっておく.
        CNMarketModel.Param.MarketInfo.ProductInfo tmpProductInfo = new CNMarketModel.Param.MarketInfo.ProductInfo();
        tmpProductInfo.id = stampInfo.id;
        tmpProductInfo.entityType = stampInfo.entityType;
        tmpProductInfo.entityValue = stampInfo.entityValue;
        tmpProductInfo.entityNum = stampInfo.entityNum;
        tmpProductInfo.name = stampInfo.name;
        tmpProductInfo.desc = stampInfo.desc;
        tmpProductInfo.value = stampInfo.value;

        productDetail.Open(tmpProductInfo, () =>
        {
            Object.Destroy(productDetailObj);
        });
	}

    //==========================================================================================
    //【オーバーライド】.

    // 破棄時.
    private void OnDestroy()
    {
        // Runs whenever the panel object is destroyed, including the destroy issued by close.
        Util.GCCollect();
    }
}
