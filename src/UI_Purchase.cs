/*
 * Drives a purchase screen for crystals. On start it fetches VIP info and the user's purchasable
 * item list, loads a banner texture, then lays out a next-VIP-level header and one row per item in
 * a scrolling panel. Selecting a row asks the server for an order id, hands payment to the SDK,
 * then polls the server until the order is confirmed or the retries run out. Results flow through
 * OnBuyItem, which credits crystals locally, updates VIP progress and closes the screen. Two flags
 * gate UpdateItems so the list is built only after both the VIP request and the item request have
 * finished, in whichever order they return.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Subscribes OnBuyItem to the shop receiver in Awake and unsubscribes in OnDestroy, so results
/// from that receiver reach this screen only while it exists.
/// </summary>
public class UI_Purchase : MonoBehaviour
{
	[SerializeField] private UIPanel m_PanelItemList = null;
	[SerializeField] private UILabel m_LabelNotFound = null;
	[SerializeField] private GameObject m_BG = null;
	[SerializeField] private GameObject m_ActiveEventEntrance = null;
	[SerializeField] private UITexture textureBanner = null;
	/// <summary>
	/// Banner file name from the latest item-list response. It stays empty until
	/// RequestUserPurchaseItemList succeeds, and SetupRequest then falls back to the default
	/// banner.
	/// </summary>
	private string m_bannerName = string.Empty;
	private string m_bannerPath = string.Empty;

	public const string currentUrl = "jp.brarovik.wcat/purchase";

	/// <summary>
	/// Each SetupRequest overwrites this callback, so only the latest caller is notified when
	/// StartSetupProc finishes.
	/// </summary>
	private System.Action m_OnCompleteSetup;

	public void OnClickBanner(GameObject obj)
	{
		GlobalDataManager.I.m_CommonSaveData.m_NoticeParams.getLatestActivityEventId = GlobalDataManager.I.m_Player.status.eventRemind.bannerEvent;
		NotificationManager.I.Open(GlobalDataManager.NotificationUrl_Campaign, null, true);
	}

	/// <summary>
	/// Blocks input with the frontal collider and starts the banner load. StartSetupProc releases
	/// the collider only when onComplete is non-null. A null or empty name uses the default, so ""
	/// becomes TexturesDL/Activity/Banner/ActivityDefaultBanner.png.
	/// </summary>
	public void SetupRequest(string fileName, System.Action onComplete)
	{
		UIManager.I.CommonUI.FrontalCollider = true;
		if (string.IsNullOrEmpty(fileName))
		{
			fileName = "ActivityDefaultBanner.png";
		}
		m_bannerPath = "TexturesDL/Activity/Banner/" + fileName;
		m_OnCompleteSetup = onComplete;

		StartCoroutine(StartSetupProc());
	}

	IEnumerator StartSetupProc()
	{
		// Clearing first means a failed load leaves the banner blank rather than showing the
		// previous image.
		textureBanner.mainTexture = null;
		bool isLoading = true;
		AssetModel asset = null;

		// The callback sets these locals, and the loop below polls isLoading once per frame until
		// the callback fires. If the asset is null or the texture widget is gone, the texture
		// stays cleared.
		ResourceManager.I.LoadAsyncRequest(m_bannerPath, this, (asset_) => {
			asset = asset_;
			isLoading = false;
		}, true, false, true);

		while (isLoading) {
			yield return new WaitForEndOfFrame();
		}
		if (asset != null && textureBanner != null) {
			textureBanner.mainTexture = asset.asset as Texture2D;
			textureBanner.MakePixelPerfect();
		}

		// The callback runs before the collider is released. Start and RefreshPage use it to end
		// their own wait loops.
		if(m_OnCompleteSetup != null)
		{
			m_OnCompleteSetup();
			UIManager.I.CommonUI.FrontalCollider = false;
		}
	}

	/// <summary>
	/// Static, so every instance shares it. Each registered action runs in Close, and this class
	/// never removes entries.
	/// </summary>
	public static HashSet<System.Action> m_PurchaseNotificationCenter = new HashSet<System.Action>();

	/// <summary>
	/// Start reads this only when it creates the VIP header. A call made after the header exists
	/// does not reach the header.
	/// </summary>
	public void SetVipDetailForPurchase(UI_VipDetail detail)
	{
		m_VipDetail = detail;
	}

	private bool IsNativePurchace
	{
		get
		{
			return true;
		}
	}

	/// <summary>
	/// Close calls this once with whether a purchase completed, then clears it. When it is null,
	/// Close destroys the screen's GameObject instead.
	/// </summary>
	public System.Action<bool> m_OnClose = null;

	/// <summary>
	///	ショップ情報リクエスト管理
	/// </summary>
	private UserPurchaseItemListModel.Param m_UserPurchaseItemList;		// 課金商品リストデータ
	/// <summary>
	/// Both this flag and the next must be true before UpdateItems builds anything.
	/// </summary>
	private bool m_VipInfoReqestOK = false;			// Vip情報リクエスト完了
	private bool m_ItemRequestOK = false;			// 課金商品リストリクエスト完了
	/// <summary>
	/// Rows built by UpdateItems. RefreshPage destroys and clears them before rebuilding, and their
	/// count decides whether the not-found label shows and whether the list can scroll.
	/// </summary>
	private List<UI_PurchaseListItem> m_PurchaseListItems = new List<UI_PurchaseListItem>();

	/// <summary>
	///	購入アイテム管理
	/// </summary>
	private bool m_Purchased = false;
	/// <summary>
	/// Overlay created lazily by showPerchaseCollider in Start. The purchase steps set its
	/// setCurrentState and currentTxt to show progress, and Close and OnBuyItemOrderTimeOut switch
	/// it off.
	/// </summary>
	public UI_PurchaseOverLayer purchaseCollider;

	//Vip
	private UI_VipHead m_VipHead;
	private UI_VipDetail m_VipDetail;
	private UI_VipNextLevelHead m_VipNextLevel;

	enum PurchaseState
	{
		purchasing,
		purchased,
	}
	private PurchaseState statePurChase;

	void OnEnable()
	{
	}
	/// <summary>
	/// Adjusts the fixed layout before Start runs. It sets the background height to 1098, moves the
	/// close button and the title to y 487, and sets the list panel's clip region to centre y -64
	/// and height 938; baseClipRegion packs x, y, width and height into x, y, z and w.
	/// </summary>
	void Awake()
	{
		Singleton<ShopReceiver>.I.m_OnBuyItem += OnBuyItem;
		m_BG.SetActive(false);
		m_ActiveEventEntrance.SetActive(false);
		(transform.FindChild("Sprite BG")).gameObject.GetComponent<UISprite>().height = 1098;
		Transform closeBtn = transform.FindChild("Sprite BG/Button Close");
		var closeBtnLocalPos = closeBtn.localPosition;
		closeBtnLocalPos.y = 487;
		closeBtn.localPosition = closeBtnLocalPos;
		Transform titleSprite = transform.FindChild("Sprite BG/Sprite Frame/Sprite Title");
		var titleLocalPos = titleSprite.localPosition;
		titleLocalPos.y = 487;
		titleSprite.localPosition = titleLocalPos;


		Transform listTrans = transform.FindChild("Sprite BG/List Item");
		var panel = listTrans.gameObject.GetComponent<UIPanel>();
		Vector4 offsetVector4 = panel.baseClipRegion;
		offsetVector4.y = -64f;
		offsetVector4.w = 938;
		panel.baseClipRegion = offsetVector4;
	}

	void OnDestroy()
	{
		Singleton<ShopReceiver>.I.m_OnBuyItem -= OnBuyItem;
			purchaseCollider = null;
	}

	/// <summary>
	/// Runs as a coroutine in a fixed order: overlay and VIP request, then the birthday gate, VIP
	/// header layout, item list and banner, and finally UpdateItems. RequestVipInfo may answer
	/// before or after the list, and whichever finishes last triggers the build.
	/// </summary>
	IEnumerator Start()
	{
		RequestVipInfo();
		showPerchaseCollider();
		m_LabelNotFound.text = Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.UI_Purchase);

		Transform bgT = transform.FindChild("BG");
		if(bgT != null)
		{
			bgT.gameObject.SetActive(false);
		}
		m_LabelNotFound.gameObject.SetActive(false);

		UIManager.I.CommonUI.FrontalCollider = false;

		// The check runs twice. The first decides whether to show the birthday input; the second
		// runs after that input closes, because the user may dismiss it without registering. In
		// that case a warning dialog is shown and the screen closes.
		if(!UI_InputBirthday.hasUserRegisterBirthDay())
		{
			yield return StartCoroutine(CheckBirthdayCoroutine());
		}

		if(!UI_InputBirthday.hasUserRegisterBirthDay())
		{
			string msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_WARN_BIRTHDAY_TO_BUY);
			UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, (Dialog.Result s) => {
				Close();
			});
			yield break;
		}

		// The header is created only once. It moves the item panel down to y -80 and cuts 190 from
		// the clip height, so 938 becomes 748. The header's initial y of 310 is then replaced by
		// 380.
		if(null == m_VipHead)
		{
			m_VipHead = CNFeatureManager.I.AppendUI<UI_VipHead>("UI_VipHead", transform);

			if(null != m_VipDetail)
			{
				m_VipHead.setVipDetail(m_VipDetail);
			}

			m_VipHead.transform.localPosition = new Vector3(0,310,0);
			m_PanelItemList.transform.localPosition = new Vector3(0, -80, 0f);
			var region = m_PanelItemList.baseClipRegion;
			region.w = region.w - 190;
			m_PanelItemList.baseClipRegion = region;
			Vector3 localPos = m_VipHead.transform.localPosition;
			localPos.y = 380;
			m_VipHead.transform.localPosition = localPos;
		}

		// Input is blocked while the list request is outstanding. SetupRequest blocks it again and
		// releases it itself.
		UIManager.I.CommonUI.FrontalCollider = true;
		bool bRequest = true;
		RequestUserPurchaseItemList(() => {
			bRequest = false;
		});
		while (bRequest){ yield return new WaitForEndOfFrame(); }

		UIManager.I.CommonUI.FrontalCollider = false;
		bRequest = true;
		SetupRequest(m_bannerName ,()=> {
			bRequest = false;
		});
		while (bRequest){ yield return new WaitForEndOfFrame(); }

		// Set only after both the list and the banner are ready, so any earlier UpdateItems call
		// from RequestVipInfo returns without building.
		m_ItemRequestOK = true;

		UpdateItems();
	}

	/// <summary>
	/// Uses the cached VIP table when there is one; otherwise it fetches the table and caches it
	/// globally. On error, Yes retries by calling this method again and No moves to the fatal
	/// scene. Both success paths mark VIP info ready and try UpdateItems.
	/// </summary>
	void RequestVipInfo()
	{
		if(GlobalDataManager.I.m_VipInfoCache == null)
		{
			NetworkManager.I.Request<VipInfoModel>(VipInfoModel.URL, (ret) => {
				if(ret.Error != App.Network.Error.NONE)
				{
					UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) => {
						if(sel == Dialog.Result.Yes)
						{
							RequestVipInfo();
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					return;
				}
				GlobalDataManager.I.m_VipInfoCache = ret;
				m_VipInfoReqestOK = true;
				UpdateItems();
				return;
			});
		}
		else
		{
			m_VipInfoReqestOK = true;
			UpdateItems();
		}
	}

	/// <summary>
	/// Adds rows to the item panel without removing existing ones, so a caller must clear old rows
	/// first, as RefreshPage does.
	/// </summary>
	void UpdateItems()
	{
		if(!m_VipInfoReqestOK || !m_ItemRequestOK)
			return;

		int lv = GlobalDataManager.I.m_Player.status.vipLevel;
		int nextLv = -1;
		VipInfoModel.VipInfo target  = null;
		// Looks for the cache entry one level above the player's, so a player at level 3 matches
		// level 4. If several entries match, the last one wins. If none matches, nextLv stays -1
		// and no header is shown.
		foreach(VipInfoModel.VipInfo v in GlobalDataManager.I.m_VipInfoCache.result)
		{
			if(v.level == lv+1)
			{
				nextLv = v.level;
				target = v;
			}
		}
		Vector3 offset = Vector3.zero;

		Vector3 selfOffset = new Vector3(0,50,0);
		//Up直ぐ上位
		if(nextLv != -1)
		{
			// The header's drawn height plus 90 becomes the downward shift for every row; a header
			// 100 high gives an offset of 190.
			GameObject _nexVipLv = (GameObject)Instantiate(Resources.Load("Resources_CN/UI/Prefabs/UI_VipNextLevelHead"));
			_nexVipLv.transform.parent = m_PanelItemList.transform;
			_nexVipLv.transform.localScale = Vector3.one;
			_nexVipLv.transform.localPosition = Vector3.up*150f+selfOffset;
			_nexVipLv.name = "vipNextLevelHead";
			UI_VipNextLevelHead item = _nexVipLv.GetComponent<UI_VipNextLevelHead>();
			item.Open(nextLv);
			Vector3 nextLevelHeadSize = item.DrawingDimention();
			offset = new Vector3(0,nextLevelHeadSize.y + 90, nextLevelHeadSize.z);
		}

		//Up商品リスト
		foreach (var v in m_UserPurchaseItemList.shopList.Select((v, i) => new {Value = v, Index = i}))
		{

			UserPurchaseItemListModel.Param.Info info = v.Value;
			GameObject item_obj = (GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_PurchaseListItem"));
			item_obj.transform.parent = m_PanelItemList.transform;
			item_obj.transform.localScale = Vector3.one;
			// Rows stack 180 apart starting from y 200 (50 + 150), minus the header offset. With
			// an offset of 190, index 0 sits at y 10 and index 2 at y -350.
			item_obj.transform.localPosition = selfOffset + Vector3.up*150f + Vector3.down*180*v.Index - offset;
			UI_PurchaseListItem item = item_obj.GetComponent<UI_PurchaseListItem>();
			item.Open(info);
			item.m_OnButton = OnSelectItem;
			m_PurchaseListItems.Add(item);
		}
		// An empty list shows the not-found label, and scrolling is disabled below so the empty
		// panel cannot be dragged.
		m_LabelNotFound.gameObject.SetActive(m_PurchaseListItems.Count <= 0);

		// downでスクロールさせないようにしてる
		{
			Transform listTrans = transform.FindChild("Sprite BG/List Item");
			{
				UIScrollView scrollView = listTrans.gameObject.GetComponent<UIScrollView>();
				scrollView.enabled = (m_PurchaseListItems.Count > 0);
			}
		}

	}

	/// <summary>
	/// Reloads the list and the banner, then forces both ready flags true so the rebuild does not
	/// wait on VIP info.
	/// </summary>
	public void RefreshPage()
	{
		StartCoroutine(RefreshPage_Imp());
	}

	protected IEnumerator RefreshPage_Imp()
	{
		UIManager.I.CommonUI.FrontalCollider = true;
		bool bRequest = true;
		RequestUserPurchaseItemList(()=> {
			bRequest = false;
		});
		while (bRequest){ yield return new WaitForEndOfFrame(); }
		bRequest = true;
		SetupRequest(m_bannerName, () => {
			bRequest = false;
		});
		while (bRequest){ yield return new WaitForEndOfFrame(); }
		UIManager.I.CommonUI.FrontalCollider = false;
		m_ItemRequestOK = true;
		m_VipInfoReqestOK = true;
		System.Action<GameObject> SafeDestroy = (obj)=>{
			if(obj != null)
			{
				Destroy(obj);
				obj = null;
			}
		};
		foreach(var item in m_PurchaseListItems)
		{
			SafeDestroy(item.gameObject);
		}
		m_PurchaseListItems.Clear();
		// Found by the name UpdateItems gives it. Leaving it in place would stack a second header
		// on the first.
		Transform nextLevelHead = m_PanelItemList.transform.FindChild("vipNextLevelHead");
		if(nextLevelHead != null)
		{
			SafeDestroy(nextLevelHead.gameObject);
		}
		UpdateItems();
	}

	/// <summary>
	/// On success, stores the list and its banner name, then calls onComplete. On error, Yes
	/// retries with the same onComplete and No moves to the fatal scene, so onComplete runs only
	/// after a successful response.
	/// </summary>
	private void RequestUserPurchaseItemList(System.Action onComplete)
	{
		NetworkManager.I.Request<UserPurchaseItemListModel>(UserPurchaseItemListModel.URL, (UserPurchaseItemListModel ret) => {
			if(ret.Error != App.Network.Error.NONE)
			{
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) => {
					if(sel == Dialog.Result.Yes)
					{
						RequestUserPurchaseItemList(onComplete);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			m_UserPurchaseItemList = ret.result;
			m_bannerName = m_UserPurchaseItemList.bannerName;
			onComplete();
		});
	}

	/// <summary>
	/// Validates the chosen product, then starts the purchase; a refusal closes the screen.
	/// </summary>
	private void OnSelectItem(UI_PurchaseListItem item)
	{
		System.Action show = () => 
		{
			var sendParam = new UserCanPurchaseSendParam() ;
			sendParam.productId = item.m_Info.productId;
			ValidateRequestPurchase(sendParam, (bool bEnable) =>
				{
					if(bEnable)
					{
						RequestPurchase(item.m_Info);
					}
					else
					{
						Close();
					}
				}
			);
		};

		show();
	}

	/// <summary>
	///	保護者　購入確認
	/// </summary>
	void ValidateRequestPurchase(UserCanPurchaseSendParam sendParam, System.Action<bool> onComplete)
	{
		onComplete(true);
	}
	void ValidateRequestPurchase_InputParentalPassword(UserCanPurchaseSendParam sendParam, System.Action<bool> onComplete)
	{
		if(GlobalDataManager.I.m_Player.info.IsParentPassSet == true)
		{
			GameObject obj = (GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_ParentalLock"));
			obj.transform.parent = UIManager.I.CommonUI.m_ObjectLayer[(int)UI_Common.Layer.PriorityHigh].transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			UI_ParentalLock screen = obj.GetComponent<UI_ParentalLock>();
			screen.Open(UI_ParentalLock.Type.Auth);
			screen.m_OnClose = (bool success, string password) => {
				if(success)
				{
					sendParam.safetyLockPassword = password;
					ValidateRequestPurchase_Request(sendParam, onComplete);
				}
				else
				{
					onComplete(false);
				}
			};
		}
		else
		{
			ValidateRequestPurchase_Request(sendParam, onComplete);
		}
	}
	void ValidateRequestPurchase_Request(UserCanPurchaseSendParam sendParam, System.Action<bool> onComplete)
	{
		UIManager.I.CommonUI.FrontalCollider = true;
		NetworkManager.I.Request<UserCanPurchaseSendParam, UserCanPurchaseModel>(UserCanPurchaseModel.URL, sendParam, (UserCanPurchaseModel ret) => {
			UIManager.I.CommonUI.FrontalCollider = false;

			switch(ret.Error)
			{
				case App.Network.Error.ERR_GOLD_SAFETY_LOCK_PASSWORD_IS_NOT_VALID:
				case App.Network.Error.ERR_GOLD_CHARGE_IS_NOT_ENABLED:
				case App.Network.Error.ERR_GOLD_OVER_LIMIT_OF_CHARGE:
					UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (Dialog.Result s) => {
						onComplete(false);
					});
					return;
				case App.Network.Error.ERR_GOLD_OVER_LIMITTER_OVERUSE:
					UIManager.I.CommonUI.OpenDialog
					(
						Dialog.Type.YesNo,
						Singleton<MessageManager>.I.GetMessage(Message.Common_msg.OVERUSE_STOPPER_ACTION),
						(Dialog.Result s) =>
						{
							onComplete(s == Dialog.Result.Yes);
						},
						false
					);
					return;
			}
			if(ret.Error != App.Network.Error.NONE)
			{
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result s) => {
					if(s == Dialog.Result.Yes)
					{
						ValidateRequestPurchase_Request(sendParam, onComplete);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			onComplete(true);
		});
	}

	/// <summary>
	/// Creates the overlay once under this screen, with empty text and an inactive state; later
	/// calls return the existing overlay.
	/// </summary>
	UI_PurchaseOverLayer showPerchaseCollider()
	{
		if (purchaseCollider == null) {
			purchaseCollider = ((GameObject)Instantiate (Resources.Load ("SDK/UI_PurchaseOverLayer"))).GetComponent<UI_PurchaseOverLayer>();
			purchaseCollider.transform.parent = transform;
			purchaseCollider.transform.localPosition = Vector3.zero;
			purchaseCollider.transform.localScale = Vector3.one;
			purchaseCollider.currentTxt = string.Empty;
			purchaseCollider.gameObject.name = "PurchaseCollider";
			purchaseCollider.setCurrentState = false;
			return purchaseCollider;
		} else {
			return purchaseCollider;
		}
	}


	private void RequestGenOrder(UserPurchaseItemListModel.Param.Info info, System.Action<SdkGenerateorderIdModel.Param> onComplete)
	{
		var param = new SdkGenerateorderIdSendParam();
		param.platformId = GAME_DEFINE.PLATFORM_ID;
		param.productId = info.productId;
		param.price = info.price;

		NetworkManager.I.Request<SdkGenerateorderIdSendParam, SdkGenerateorderIdModel>(SdkGenerateorderIdModel.URL, param, (SdkGenerateorderIdModel ret) => {
			if(ret.Error != App.Network.Error.NONE)
			{
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result s) => {
					if(s == Dialog.Result.Yes)
					{
						RequestPurchase(info);
					}
					else
					{
						OnBuyItem(string.Empty);
					}
				});
				return;
			}

			if(onComplete != null)
				onComplete(ret.result);
		});
	}

	/// <summary>
	/// Shows the overlay, asks the server for an order id for this product and price, then passes
	/// the order to the SDK payment. On a server error it hides the overlay; Yes repeats the whole
	/// call, and No reports failure through OnBuyItem with an empty id, which closes the screen.
	/// </summary>
	private void RequestPurchase(UserPurchaseItemListModel.Param.Info info)
	{
		//-___________________________________　課金開始処理
		purchaseCollider.setCurrentState = true;
		purchaseCollider.currentTxt = "正在购买中...";


		var param = new SdkGenerateorderIdSendParam();
		param.platformId = GAME_DEFINE.PLATFORM_ID;
		param.productId = info.productId;
		param.price = info.price;

		NetworkManager.I.Request<SdkGenerateorderIdSendParam, SdkGenerateorderIdModel>(SdkGenerateorderIdModel.URL, param, (SdkGenerateorderIdModel ret) => {
			if(ret.Error != App.Network.Error.NONE)
			{
				purchaseCollider.setCurrentState = false;
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result s) => {
					if(s == Dialog.Result.Yes)
					{
						RequestPurchase(info);
					}
					else
					{
						OnBuyItem(string.Empty);
					}
				});
				return;
			}

			// The order id from the server links the SDK payment to the later status check.
			// app_ext_1 carries the current partition's sequence number.
			WcatSdkObject.PayParam paramPay = new WcatSdkObject.PayParam();
			paramPay.amount = info.price.ToString();
			paramPay.product_id = info.productId;
			paramPay.product_name = info.name;
			paramPay.app_name = "shironeko";
			paramPay.app_order_id = ret.result.orderId;
			paramPay.app_user_name = GlobalDataManager.I.m_Player.info.name;
			paramPay.app_user_id = GlobalDataManager.I.m_Player.info.id.ToString();
			paramPay.app_ext_1 = GAME_GLOBAL.I.currPartition.sequence.ToString();//各servermodel パーテイション

			WcatSdkObject.I.Pay(paramPay, (payRes) => {
				// A payresult of 1 starts polling for confirmation; any other value ends the
				// purchase through the failure path.
				if(payRes.payresult == 1)
				{
					StartCoroutine(RequestPurchase_GetResult(info,ret.result));
				}
				else
				{
					OnBuyItem(string.Empty);
				}
			});


		});
	}

	/// <summary>
	/// Polls the order status up to 8 times. After each unconfirmed attempt it waits about 2.5
	/// seconds of real time, so roughly 20 seconds of waiting pass before OnBuyItemOrderTimeOut
	/// runs. A network error and a result other than 1 both count as a spent attempt.
	/// </summary>
	private IEnumerator RequestPurchase_GetResult(UserPurchaseItemListModel.Param.Info info, SdkGenerateorderIdModel.Param order)
	{
		purchaseCollider.setCurrentState = true;
		purchaseCollider.currentTxt = "订单确认中...";
		bool success = false;
		int retry = 0;
		for (retry = 0; retry < 8 ; retry++) {
			bool request_end = false;
			var sendParam = new SdkCheckOrderSendParam();
			sendParam.orderId = order.orderId;

			NetworkManager.I.Request<SdkCheckOrderSendParam, SdkCheckOrderModel>(SdkCheckOrderModel.URL, sendParam, (SdkCheckOrderModel ret) => {
			if(ret.Error != App.Network.Error.NONE)
			{
			}
			else
			{
			request_end = true;
			if(ret.result.success == 1)
			{
			OnBuyItem(info.productId);
			success = true;
			UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK,"购买成功!");

			}

			}
			// Set on every path, so the wait loop below ends once any response arrives.
			request_end = true;
			});
			while (!request_end){ yield return new WaitForEndOfFrame(); }
			if(success)
				yield break;

			// Real time since startup is not scaled by Time.timeScale, so the 2.5-second gap holds
			// even if game time is slowed or paused.
			float last_retry_time = Time.realtimeSinceStartup;
			while(Time.realtimeSinceStartup - last_retry_time < 2.5f)
			{
				yield return new WaitForEndOfFrame();
			}
		}
		if(success)
			yield break;
		OnBuyItemOrderTimeOut();

	}

	//処理時間が長すぎのとき　ゲーム再起動する。
	public void OnBuyItemOrderTimeOut()
	{
		purchaseCollider.setCurrentState = false;
		UIManager.I.CommonUI.OpenDialog
			(
				Dialog.Type.OK,
				Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CRYSTAL_PURCHACE_FAILED),
				(Dialog.Result ret) =>
				{
					UIManager.I.CommonUI.FrontalCollider = false;
					m_Purchased = false;
					Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Reset, true);
					Close();
				},
				false
			);
	}


	/// <summary>
	/// A non-empty id means a confirmed purchase. An empty id means failure or cancellation and
	/// only closes the screen with m_Purchased false. For a product found in the list, crystals are
	/// added to the local player status.
	/// </summary>
	public void OnBuyItem(string productId)
	{
		if(!string.IsNullOrEmpty(productId))
		{
			UserPurchaseItemListModel.Param.Info target = m_UserPurchaseItemList.shopList.Find(i => i.productId == productId);
			if(target != null)
			{
				// A first purchase applies the multiplier once and clears the flag. For example,
				// 60 crystals with a multiple of 2 add 120, and the int cast truncates, so 45 ×
				// 1.5 adds 67.
				if(target.firstBuy == 1)
				{
					target.firstBuy = 0;
					GlobalDataManager.I.m_Player.status.crystal += (int)(target.crystalNum * target.multiple);

					bool tmp = true;
					// hasChargeAllItem becomes true only when no other product still has its
					// first-buy flag set.
					foreach(UserPurchaseItemListModel.Param.Info itm in m_UserPurchaseItemList.shopList)
					{
						if(itm.productId != productId)
						{
							if(itm.firstBuy == 1)
							{
								tmp = false;
								break;
							}
						}
					}
					GlobalDataManager.I.m_CommonSaveData.m_NoticeParams.hasChargeAllItem = tmp;
				}
				else
				{
					GlobalDataManager.I.m_Player.status.crystal += target.crystalNum;
				}
				if (Singleton<OutGameManager>.IsValid())
					Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
			}

			UIManager.I.CommonUI.FrontalCollider = false;
			m_Purchased = true;

			if(null == m_VipHead)
			{
				return;
			}
			// When the out-game manager is present, the header runs its own VIP level check.
			// Otherwise total bought gold and the level are updated locally, the level rising by
			// at most one, and the screen closes after the progress animation.
			if (Singleton<OutGameManager>.IsValid())
			{
				m_VipHead.RequestViplLvCheck();
			}
			else
			{
				GlobalDataManager.I.m_Player.status.totalBoughtGold += target.crystalNum;

				if(GlobalDataManager.I.m_Player.status.totalBoughtGold >= GlobalDataManager.I.m_Player.status.vipNextLevelRequiredGold && GlobalDataManager.I.m_Player.status.vipLevel < GlobalDataManager.I.m_Player.status.maxVipLevel)
				{
					GlobalDataManager.I.m_Player.status.vipLevel++;
				}

				m_VipHead.ProgressBarAnim(()=>{
						m_VipHead.refreshHeadInfo();
						Close();
					});
			}
		}
		else
		{
			UIManager.I.CommonUI.FrontalCollider = false;
			m_Purchased = false;
			Close();
		}
	}

	public void Open()
	{
	}

	/// <summary>
	/// Passes the purchase result to m_OnClose or destroys the screen. It then runs every
	/// registered notification action, hides the object and triggers garbage collection.
	/// </summary>
	public void Close()
	{
		if (null != m_VipHead) // Prevent a MissingReferenceError.
			m_VipHead.DestroyDetail();

		UIManager.I.CommonUI.FrontalCollider = false;
		purchaseCollider.setCurrentState = false;
		if (m_OnClose != null)
		{
			m_OnClose.Invoke( m_Purchased );
			m_OnClose = null;
		}
		else
			Destroy(gameObject);

		foreach (var act in m_PurchaseNotificationCenter)
		{
			act();
		}
		gameObject.SetActive(false);
		Util.GCCollect();
	}

	/// <summary>
	/// Dispatches on the clicked object's name; names not listed are ignored.
	/// </summary>
	private void OnButton( GameObject buttonObj )
	{
		switch( buttonObj.name )
		{
		case "Button Close"	: Close(); break;
			case "Terms1"		: NotificationManager.I.Open(GlobalDataManager.NotificationUrl_Agreement_Crystal); break;
		case "Terms2"		: NotificationManager.I.Open(GlobalDataManager.NotificationUrl_Agreement_Syotori); break;
		case "Terms3"		: NotificationManager.I.Open(GlobalDataManager.NotificationUrl_Agreement_Kessai); break;

		default: break;
		}
	}

	/// <summary>
	/// Opens the birthday input on the system GUI camera and waits until its close callback
	/// destroys it. The caller checks afterwards whether a birthday was registered.
	/// </summary>
	IEnumerator CheckBirthdayCoroutine()
	{
		bool isOpening = true;
		UIManager.I.CommonUI.FrontalCollider = false;
		GameObject obj = (GameObject)Instantiate( Resources.Load("UI/Prefabs/UI_InputBirthday") );
		obj.transform.parent = UIManager.I.SystemGUICamera.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		UI_InputBirthday purchase = obj.GetComponent<UI_InputBirthday>();
		purchase.Setup();
		purchase.m_OnClose = (bool bRegister) => {
			Destroy(purchase.gameObject);
			isOpening = false;
		};
		while(isOpening) { yield return new WaitForEndOfFrame(); }
	}

	void OnApplicationPause(bool ispause)
	{
		StopCoroutine (delayCheckPurchaseState (ispause));
		StartCoroutine (delayCheckPurchaseState (ispause));
	}

	/// <summary>
	/// Waits 0.5 seconds. Then, on a resume (ispause false), it ends the purchase through OnBuyItem
	/// as a failure if the screen is still enabled and statePurChase is purchasing; a pause does
	/// nothing.
	/// </summary>
	IEnumerator delayCheckPurchaseState(bool ispause)
	{

		yield return new WaitForSeconds (0.5f);
		if (!ispause && gameObject != null && enabled == true && statePurChase == PurchaseState.purchasing) {
			OnBuyItem(string.Empty);
		}
	}
}
