/*
 * Shows a market product's detail panel. Open fills the title, description, cost and held-currency
 * labels, then picks which purchase button is visible from the VIP requirement and the player's
 * balance. LoadItemObject then chooses how to preview the product: a downloaded texture, a 3D
 * model loaded asynchronously by LoadItemModel, or, for character fragments, a server preview
 * request followed by a spawned character. Update turns or orients the loaded model while one
 * exists. While an asynchronous load or request runs, m_EnableCloseFunction is false and the back
 * button is ignored; OnPurchaseItem and OnClose are callbacks supplied by the owner.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 商品詳細情報
public class UI_ProductDetail : UnityEngine.MonoBehaviour {

	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UILabel detailLabel;
	[SerializeField] private GameObject productObject;
	[SerializeField] private UITexture itemTexture;
	[SerializeField] private UIButton purchaseButton;
	[SerializeField] private UILabel purchaseButtonInfo;
	[SerializeField] private UILabel purchaseItemNum;
	[SerializeField] private GameObject fragmentObj;

	[SerializeField] private UILabel costLabel;
	[SerializeField] private GameObject costCrystalIcon;
	[SerializeField] private GameObject costMoneyIcon;
	[SerializeField] private UILabel obtainLabel;
	[SerializeField] private GameObject obtainCrystalIcon;
	[SerializeField] private GameObject obtainMoneyIcon;
	[SerializeField] private UISprite costPropertyIcon;
	[SerializeField] private UISprite obtainPropertyIcon;
	[SerializeField] private GameObject defaultImageObject;
	[SerializeField] private GameObject dispModelCamera;
	[SerializeField] private GameObject playerModelCamera;
	[SerializeField] private UIButton	purchaseCrystalButton;
	[SerializeField] private UILabel	purchaseCrystalText;

	/// <summary>
	/// Main model instance parented under productObject; it is destroyed and replaced when a
	/// different first model path is loaded.
	/// </summary>
	private GameObject itemObject;
	/// <summary>
	/// Second model instance, created only when GetModelPath returns more than one path.
	/// </summary>
	private GameObject itemObjectSub;
	private CNMarketModel.Param.MarketInfo.ProductInfo currentItem;
	/// <summary>
	/// First model path last requested. LoadItemModel skips loading when the new path matches, and
	/// it is reset to empty to force the next load.
	/// </summary>
	private string m_LastLoadedItemPath;

	public System.Action<CNMarketModel.Param.MarketInfo.ProductInfo> OnPurchaseItem;
	public System.Action OnClose;
	/// <summary>
	/// Cleared while an asset load or server request is in flight and set back on completion; the
	/// back button does nothing while it is false.
	/// </summary>
	private bool m_EnableCloseFunction = true;

	/// <summary>
	/// Character spawned for a character-fragment preview; it is destroyed before a new one is made
	/// and when Back is pressed.
	/// </summary>
	private Player m_CachedChara;
	/// <summary>
	/// Server response from the fragment preview request, read by ShowCardSynthesis.
	/// </summary>
	private DebrisModel	m_DebrisModel;

	void Update ()
	{
		UpdateItemRotation ();
	}

	/// <summary>
	/// 商品詳細情報を表示する
	/// </summary>
	/// <param name="item">詳細情報を表示する商品情報</param>
	/// <param name="marketRequireVipLevel"></param>
	/// <param name="onCloseCall">閉じたときの挙動</param>
	public void Open (CNMarketModel.Param.MarketInfo.ProductInfo item, int marketRequireVipLevel, System.Action onCloseCall = null)
	{
		//===============================================================
		// Setup
		//---------------------------------------------------------------
		OnClose = onCloseCall;

		gameObject.SetActive(true);

		// For example, VIP level 2 against a requirement of 3 gives false, which shows the crystal
		// button with the formatted VIP message instead of the normal purchase button.
		bool isVip		= Singleton<GlobalDataManager>.I.m_Player.status.vipLevel >= marketRequireVipLevel;

		// Clears the warning label under ProductInfo when that child is found.
		Transform obj	=  base.transform.FindChild( "ProductInfo" ).FindChild("Label Warning");
		if( obj != null ) {
			obj.gameObject.GetComponent<UILabel>().text	=	string.Empty;
		}
		currentItem = item;

		// テキストの表記
		titleLabel.text = currentItem.name;
		// Turns literal backslash-n sequences from the product data into real line breaks.
		detailLabel.text = currentItem.desc.Replace("\\n", "\n");

		// 購入時の条件
		costLabel.text = item.cost.ToString();
		// Shows the cost and held-amount groups again, since the other Open overload hides them.
		costLabel.transform.parent.gameObject.SetActive (true);
		obtainMoneyIcon.transform.parent.gameObject.SetActive (true);

		// 購入後のアイテム取得数
		purchaseItemNum.text = "x" + item.entityNum.ToString();

		// 所持アイテム数
		if (currentItem.CurrencyType_ == CNMarketModel.Param.MarketInfo.ProductInfo.CurrencyType.Crystal) {
			// Shows the player's balance in the product's currency; a currency type not listed
			// here leaves the label unchanged.
			obtainLabel.text = Singleton<GlobalDataManager>.I.m_Player.status.crystal.ToString ();
		} else if (currentItem.CurrencyType_ == CNMarketModel.Param.MarketInfo.ProductInfo.CurrencyType.Money) {
			obtainLabel.text = Singleton<GlobalDataManager>.I.m_Player.status.money.ToString ();
		} else if (currentItem.CurrencyType_ == CNMarketModel.Param.MarketInfo.ProductInfo.CurrencyType.ArenaPoint) {
			obtainLabel.text = Singleton<GlobalDataManager>.I.m_Player.status.arenaPoint.ToString ();
		} else if (currentItem.CurrencyType_ == CNMarketModel.Param.MarketInfo.ProductInfo.CurrencyType.ScorePoint) {
			obtainLabel.text = Singleton<GlobalDataManager>.I.m_Player.status.point.ToString ();
		}

		// 購入ボタンが押せないの場合を考慮
		purchaseButton.isEnabled = true;
		// Together with the line above, this undoes any disabling left by an earlier Open with an
		// unaffordable product; the collider is enabled too so taps register again.
		purchaseButton.collider.enabled = true;
		purchaseButtonInfo.gameObject.SetActive (false);

		// Both purchase buttons start hidden, and the VIP check below shows exactly one of them.
		purchaseButton.gameObject.SetActive (false);
		purchaseCrystalButton.gameObject.SetActive (false);

		// Set when the balance is below the cost. It then shows the shortage message and disables
		// the purchase button.
		bool flag = false;

		//===============================================================
		// 通貨タイプによって表示するアイコンを切り替える
		//---------------------------------------------------------------
		bool isMoney	=	(item.CurrencyType_ == CNMarketModel.Param.MarketInfo.ProductInfo.CurrencyType.Money)? true : false;
		bool isCrystal	=	(item.CurrencyType_ == CNMarketModel.Param.MarketInfo.ProductInfo.CurrencyType.Crystal)? true : false;
		bool isArenaPoint = (item.CurrencyType_ == CNMarketModel.Param.MarketInfo.ProductInfo.CurrencyType.ArenaPoint)? true : false;
		bool isScorePoint = (item.CurrencyType_ == CNMarketModel.Param.MarketInfo.ProductInfo.CurrencyType.ScorePoint)? true : false;

		// Only the icon pair for the product's currency is shown; arena and score points share the
		// property sprites and differ only in sprite name.
		costMoneyIcon.gameObject.SetActive (isMoney);
		obtainMoneyIcon.gameObject.SetActive (isMoney);

		costCrystalIcon.gameObject.SetActive (isCrystal);
		obtainCrystalIcon.gameObject.SetActive (isCrystal);

		costPropertyIcon.gameObject.SetActive (isArenaPoint || isScorePoint);
		obtainPropertyIcon.gameObject.SetActive (isArenaPoint || isScorePoint);

		if (isArenaPoint) {
			costPropertyIcon.spriteName = "GP_icon";
			obtainPropertyIcon.spriteName = "GP_icon";
		}

		if (isScorePoint) {
			costPropertyIcon.spriteName = "CP_icon";
			obtainPropertyIcon.spriteName = "CP_icon";
		}

		// VIPレベルの条件を合致していない場合
		if (!isVip) {
			// Below the VIP requirement no balance check runs; the required level is passed as the
			// format argument of the message.
			purchaseCrystalButton.gameObject.SetActive (true);
			purchaseCrystalText.text = string.Format( Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIP_BLACKMARKET_PERMIT), marketRequireVipLevel );
		} else {
			purchaseButton.gameObject.SetActive (true);

			if (item.CurrencyType_ == CNMarketModel.Param.MarketInfo.ProductInfo.CurrencyType.Money) {
				// The comparison is strictly less than, so a balance equal to the cost (500
				// against 500) still allows the purchase.
				if (Singleton<GlobalDataManager>.I.m_Player.status.money < item.cost) {
					if( flag == false ) {
						this.purchaseButtonInfo.text = CNMarketModel.GetLackCurrencyMsg( CNMarketModel.CheckPurchaseState.LACK_MONEY );
						flag = true;
					}
				}
			} else if (item.CurrencyType_ == CNMarketModel.Param.MarketInfo.ProductInfo.CurrencyType.Crystal) {
				if (Singleton<GlobalDataManager>.I.m_Player.status.crystal < item.cost) {
					if( flag == false ) {
						this.purchaseButtonInfo.text = CNMarketModel.GetLackCurrencyMsg( CNMarketModel.CheckPurchaseState.LACK_CRYSTAL );
						flag = true;
					}
				}
			} else if (item.CurrencyType_ == CNMarketModel.Param.MarketInfo.ProductInfo.CurrencyType.ArenaPoint) {
				if (Singleton<GlobalDataManager>.I.m_Player.status.arenaPoint < item.cost) {
					if( flag == false ) {
						this.purchaseButtonInfo.text = CNMarketModel.GetLackCurrencyMsg( CNMarketModel.CheckPurchaseState.LACK_ARENA_POINT );
						flag = true;
					}
				}
			} else if (item.CurrencyType_ == CNMarketModel.Param.MarketInfo.ProductInfo.CurrencyType.ScorePoint) {
				if (Singleton<GlobalDataManager>.I.m_Player.status.point < item.cost) {
					if (flag == false) {
						this.purchaseButtonInfo.text = CNMarketModel.GetLackCurrencyMsg (CNMarketModel.CheckPurchaseState.LACK_SCORE_POINT);
						flag = true;
					}
				}
			}

			// 商品を購入できない場合を考慮しここで購入ボタンを押せなくする。
			if (flag == true) {
				// Shows the shortage message and disables both the button state and its collider,
				// so taps are not received.
				this.purchaseButtonInfo.gameObject.SetActive (true);
				purchaseButton.isEnabled = false;
				purchaseButton.collider.enabled = false;
			}
		}

		//===============================================================
		// Load
		//---------------------------------------------------------------
		LoadItemObject();
	}

	/// <summary>
	/// Display-only variant. It shows the title, description and quantity, hides the cost and
	/// held-amount groups and every purchase button, then loads the same preview as the priced
	/// overload.
	/// </summary>
	public void Open( CNMarketModel.Param.MarketInfo.ProductInfo item, System.Action onCloseCall = null )
	{
		OnClose = onCloseCall;

		gameObject.SetActive(true);

		Transform obj	=  base.transform.FindChild( "ProductInfo" ).FindChild("Label Warning");
		if( obj != null ) {
			obj.gameObject.GetComponent<UILabel>().text	=	string.Empty;
		}
		currentItem = item;

		// テキストの表記
		titleLabel.text = currentItem.name;
		detailLabel.text = currentItem.desc.Replace("\\n", "\n");

		// 購入後のアイテム取得数
		purchaseItemNum.text = "x" + item.entityNum.ToString();

		purchaseButton.gameObject.SetActive (false);
		purchaseButtonInfo.gameObject.SetActive (false);
		purchaseCrystalButton.gameObject.SetActive (false);

		// 価格と所持数の表示を隠す
		costLabel.transform.parent.gameObject.SetActive (false);
		obtainMoneyIcon.transform.parent.gameObject.SetActive (false);
		purchaseButton.gameObject.SetActive (false);

		LoadLoginStampItemObject();
	}

	/// <summary>
	/// クローズ時の挙動
	/// </summary>
	/// <param name="onComplete">挙動終了後に呼び出す関数</param>
	public void Close (System.Action onComplete = null)
	{
		// Only deactivates the panel. Loaded models and the cached path are kept, so reopening a
		// product with the same first model path reuses the existing instance.
		gameObject.SetActive(false);
	}

	/// <summary>
	/// ボタン系の処理を集約
	/// </summary>
	/// <param name="buttonObj">押されたボタンに値される</param>
	private void OnButton( GameObject buttonObj )
	{
		// Dispatches on the pressed GameObject's name, so the button objects must keep these exact
		// names.
		string buttonName	=	buttonObj.name;
		switch (buttonName) {
			case "Button Back":
				{
					// Back is ignored while a load or request is still running.
					if( m_EnableCloseFunction == false ) {
						break;
					}

				// 切断されているオブジェクトを破棄する
				if( m_CachedChara != null ) {
					// Deactivated before Destroy, which takes effect only at the end of the frame,
					// so the character vanishes at once.
					m_CachedChara.gameObject.SetActive( false );
					Destroy( m_CachedChara.gameObject );
				}

					// 閉じた場合の挙動
					if (OnClose != null) {
						OnClose ();
					}
					break;
				}
			case "Button Purchase":
				{
					//=====================================================
					// 購入ボタン
					// 購入時のイベント
					//-----------------------------------------------------
					if (currentItem != null && OnPurchaseItem != null && currentItem.status == 0) {
						OnPurchaseItem (currentItem);
					}
				}
				break;
			// クリスタルの購入画面へ
			case "Button Purchase Dia":
				{
					if( currentItem != null && OnPurchaseItem != null) {
						OnPurchaseItem (currentItem);
					}
				}
				break;
		}
	}

	/// <summary>
	/// 武器かどうか
	/// </summary>
	/// <returns></returns>
	private bool IsWeapon()
	{
		// Weapon products count, and so do items whose category group is Debris_Weapon.
		if (currentItem.ProductType_ == CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Weapon || 
			(currentItem.ProductType_ == CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Item && currentItem.GetItemCategoryGroup() == ItemModel.Param.CategoryGroup.Debris_Weapon)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// 3Dモデルのロード、ロード後に配置を行う
	/// </summary>
	/// <param name="modelRotationQuaternion">モデルの回転</param>
	/// <param name="placePos">モデルの配置位置</param>
	private void LoadItemModel(Quaternion modelRotationQuaternion, Vector3 placePos)
	{
		// Index 0 is the main model and index 1, if present, is a second model.
		var itemPaths = currentItem.GetModelPath();

		// With no paths nothing loads, and the model camera stays hidden as LoadItemObject left
		// it.
		if (itemPaths.Count > 0) {
			dispModelCamera.gameObject.SetActive( true );
			// If the first path is the same as last time, the current instances are kept and
			// nothing reloads.
			if (m_LastLoadedItemPath != itemPaths [0]) {
				if(itemObject != null) {
					Destroy(itemObject);
					itemObject = null;
				}

				if(itemObjectSub != null) {
					Destroy(itemObjectSub);
					itemObjectSub = null;
				}

				dispModelCamera.gameObject.SetActive( true );
				m_LastLoadedItemPath = itemPaths [0];
				// Back is blocked until the load callback runs.
				m_EnableCloseFunction = false;
				StartCoroutine (Singleton<ResourceManager>.I.LoadAsync ( itemPaths, this, (asset) => {
					// Re-enabled before the null check, so a missing asset does not leave Back
					// blocked.
					m_EnableCloseFunction = true;
					Object loadAsset = asset.results [itemPaths [0]].asset;
					if (loadAsset == null) {
						return;
					}
					itemObject = Instantiate (loadAsset) as GameObject;
					// Resets the holder's position and rotation, since UpdateItemRotation may have
					// turned it.
					productObject.transform.localPosition = placePos;
					productObject.transform.rotation = Quaternion.identity;
					itemObject.transform.parent = productObject.transform;
					itemObject.transform.localRotation = modelRotationQuaternion;
					itemObject.transform.localPosition = new Vector3 (0f, 0f, 0f);

					// Both models and the preview character use the same 640 scale.
					itemObject.transform.localScale = Vector3.one * 640f;

					// Puts the whole instantiated hierarchy on the named UI 3D layer.
					Util.SetLayerInChildren (itemObject.transform, "WCAT_UI (3D)");

					// A second path places a second model at a fixed offset and moves the main
					// model from the origin to (39, 23, -28).
					if (itemPaths.Count > 1) {
						loadAsset = asset.results [itemPaths [1]].asset;
						if (loadAsset == null) {
							// If the second asset is missing, the main model stays at the origin.
							return;
						}

						itemObjectSub = Instantiate (loadAsset) as GameObject;
						productObject.transform.localPosition = placePos;
						productObject.transform.rotation = Quaternion.identity;
						itemObjectSub.transform.parent = productObject.transform;
						itemObjectSub.transform.localRotation = Quaternion.Euler (314f, 73f, 266f);
						itemObjectSub.transform.localPosition = new Vector3 (70f, 22f, 12f);
						itemObjectSub.transform.localScale = Vector3.one * 640f;

						Util.SetLayerInChildren (itemObjectSub.transform, "WCAT_UI (3D)");

						itemObject.transform.localPosition = new Vector3 (39f, 23f, -28f);
					}
				}, true, false, true));
			}
		}
	}

	/// <summary>
	/// 雛形のロード、ロード後配置を行う
	/// </summary>
	/// <param name="spriteName">画像名</param>
	private void LoadItemTexture(string spriteName = "")
	{
		string largeImagePath = string.Empty;

		// An empty name uses the product's own large image. Otherwise the name is appended to the
		// details folder, e.g. vip_item_gold.png becomes TexturesDL/Details/vip_item_gold.png.
		if (string.IsNullOrEmpty(spriteName)) {
			largeImagePath = currentItem.GetLargeImagePath ();
		} else {
			largeImagePath = "TexturesDL/Details/" + spriteName;
		}

		// Back stays blocked until the texture arrives.
		m_EnableCloseFunction = false;
		StartCoroutine (
			Singleton<ResourceManager>.I.LoadAsync(
				largeImagePath,
				this,
				(asset) => {
					m_EnableCloseFunction = true;
					// The texture is shown only after loading, because LoadItemObject cleared and
					// hid it first.
					if (itemTexture != null) {
						itemTexture.mainTexture = asset.asset as Texture;
						itemTexture.gameObject.SetActive(true);
					}
				}, true, false, true
			)
		);
	}

	/// <summary>
	/// 商品情報をロードしてくして、振り分けていく
	/// </summary>
	private void LoadItemObject()
	{
		// Every kind of preview is cleared and hidden first, so only the chosen branch below
		// decides what becomes visible.
		itemTexture.mainTexture = null;
		itemTexture.gameObject.SetActive(false);

		dispModelCamera.gameObject.SetActive( false );

		defaultImageObject.gameObject.SetActive( false );
		fragmentObj.SetActive(false);

		if (currentItem.ProductType_ == CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Item) {
			//=============================================================
			// アイテム種類
			//-------------------------------------------------------------
			if (currentItem.GetItemCategoryGroup () == ItemModel.Param.CategoryGroup.Consumption) {	// アイテムのクリスタなど
				// Consumables show the product's large image and drop any loaded main model.
				LoadItemTexture (string.Empty);
				if (itemObject != null) {
					Destroy (itemObject);
					itemObject = null;
				}
				// Cleared so that a later model product with the same path is loaded again rather
				// than skipped.
				m_LastLoadedItemPath = string.Empty;
			} else if (currentItem.GetItemCategoryGroup () == ItemModel.Param.CategoryGroup.Rune) {
				// ルーン
				LoadItemModel (Quaternion.Euler (0f, -135f, 0f), new Vector3 (0f, -300f, 1800f));
			} else if (currentItem.GetItemCategoryGroup () == ItemModel.Param.CategoryGroup.Debris_Character) {
				// キャラ欠片
				fragmentObj.SetActive(true);
				// Character fragments show a spawned character instead of a model, so both model
				// instances are removed.
				if (itemObject != null) {
					Destroy (itemObject);
					itemObject = null;
				}
				if (itemObjectSub != null) {
					Destroy (itemObjectSub);
					itemObjectSub = null;
				}
				m_LastLoadedItemPath = string.Empty;
				// The character is spawned only after the server preview request succeeds.
				RequestCardInfo( ()=>ShowCardSynthesis() );
			} else if (currentItem.GetItemCategoryGroup () == ItemModel.Param.CategoryGroup.Debris_Weapon) {
				// 武器欠片
				fragmentObj.SetActive(true);
				// Weapon fragments use the same rotation and position as weapon products, plus the
				// fragment marker.
				LoadItemModel (Quaternion.Euler (310f, 280f, 86f), new Vector3 (0f, -300f, 1800f));
			}
		}else if (currentItem.ProductType_ == CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Weapon) {
			// 武器
			LoadItemModel(Quaternion.Euler (310f, 280f, 86f), new Vector3 (0f, -300f, 1800f));
		} else if (currentItem.ProductType_ == CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Building) {
			//=============================================================
			// 建築物
			//--------------------------------------------------------------
			LoadItemModel (Quaternion.Euler (0f, 0f, 0f), new Vector3 (0f, -1600f, 7000f));
		} else if (currentItem.ProductType_ == CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Gift) {
			//=============================================================
			// ギフト
			//--------------------------------------------------------------
			LoadItemModel (Quaternion.Euler (0f, 0f, 0f), new Vector3 (0f, -400f, 2400f));
		} else {
			//=============================================================
			// 商品が通貨の場合
			//--------------------------------------------------------------
			string texturePath = string.Empty;
			// Product types not listed leave the path empty, so LoadItemTexture falls back to the
			// product's large image.
			switch( currentItem.ProductType_ ) {
			case CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Money:
				texturePath = "vip_item_gold.png"; break;
			case CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Crystal:
				texturePath = "vip_item_crystal.png"; break;
			case CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Soul:
				texturePath = "vip_item_soul.png"; break;
			case CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.CP:
				texturePath = "CP_detail.png"; break;
			case CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.GP:
				texturePath = "GP_detail.png"; break;
			}
			LoadItemTexture (texturePath);
		}
	}

	/// <summary>
	/// 欠片のカードを取得した場合のリストを表示する
	/// </summary>
	private void ShowCardSynthesis()
	{
		// Does nothing when the preview returned no cards; otherwise only the first card is used.
		if( m_DebrisModel != null && 0 < m_DebrisModel.result.card.Count ) {
			dispModelCamera.gameObject.SetActive(true);
			// Stores the first returned card in the product's fragment info, which
			// ShowCardSynthesis_Impl then reads.
			currentItem.getFragmentCardInfo().m_Card = m_DebrisModel.result.card[0];
			StartCoroutine (ShowCardSynthesis_Impl( currentItem.getFragmentCardInfo(), null ));
		}
	}

	private void RequestCardInfo( System.Action onComplete )
	{
		// Back stays blocked from here until a successful response; after an error it stays
		// blocked while the retry dialog is open.
		m_EnableCloseFunction = false;

		var	Request	=	new DebrisModelSendParam ();
		// Only the card fragment field carries the product id; the weapon fragment field is sent
		// empty.
		Request.card_fragment	=	currentItem.GetProductId().ToString ();
		Request.weapon_fragment	=	string.Empty;
		Singleton<NetworkManager>.I.Request<DebrisModelSendParam, DebrisModel>
			("ajax/fragment/fragmentpreview", Request, (ret) => {
				App.Network.Error networkError = ret.Error;

				switch( networkError ) {

				case App.Network.Error.OK :
					m_DebrisModel	=	new DebrisModel ();
					m_DebrisModel.result = ret.result;
					m_EnableCloseFunction = true;
					onComplete();
					break;

				default :
					// Yes resends the same request with the same callback; any other choice
					// switches to the fatal out-game scene.
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, (Dialog.Result sel)=> {
						if( sel == Dialog.Result.Yes ) {
							//	ネットに繋がっていない場合
							RequestCardInfo( onComplete );
						}
						else {
							//	致命的なエラーなので強制的にタイトルに戻る
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
				}
		}, string.Empty);
	}

	/// <summary>
	/// カードの合成情報を表示する
	/// </summary>
	/// <param name="cardDebris">欠片情報</param>
	/// <param name="onClose">閉じたときの挙動</param>
	/// <returns></returns>
	IEnumerator ShowCardSynthesis_Impl(DebrisCardModel cardDebris, System.Action onClose)
	{
		// Back is blocked for the whole unit load and spawn.
		m_EnableCloseFunction = false;
		// prepare unit
		yield return StartCoroutine( Singleton<CharacterManager>.I.LoadUnitForDebrisSynthesis( cardDebris ) );

		// 切断されているオブジェクトを破棄する
		if( m_CachedChara != null ) {
			// Removes the previous preview character before spawning a new one, so only one
			// exists.
			m_CachedChara.gameObject.SetActive( false );
			Destroy( m_CachedChara.gameObject );
		}

		// Turns on the player camera for the character; ShowCardSynthesis has already turned on
		// the model camera.
		playerModelCamera.SetActive( true );
		// show preview synthesis
		m_CachedChara = Singleton<CharacterManager>.I.PopDebrisSythesisPlayer(cardDebris, Vector3.zero, Quaternion.identity, LayerMask.NameToLayer("Player"), false);

		// The holder's rotation is reset before parenting, so the character is placed with no
		// leftover spin.
		productObject.transform.rotation = Quaternion.identity;
		m_CachedChara.gameObject.transform.parent = productObject.transform;
		// Places the character at the fixed offset (10000, 8500, 1900) in the holder's space, with
		// the same 640 scale as item models.
		m_CachedChara.transform.localPosition = new Vector3( 10000, 8500, 1900 );
		m_CachedChara.transform.localScale = Vector3.one * 640f;

		m_EnableCloseFunction = true;
	}

	/// <summary>
	/// プレゼントの中身をロードしてロード完了の場合3Dモデルを設定する
	/// </summary>
	private void LoadLoginStampItemObject()
	{
		// Uses the same type-based preview selection as the priced Open.
		LoadItemObject();
	}

	/// <summary>
	/// アイテムの回転設定を作る
	/// </summary>
	private void UpdateItemRotation()
	{
		// Nothing turns until a product is set and a main model exists; character-fragment
		// previews never have one, so they stay still.
		if (currentItem == null) {
			return;
		}

		if (itemObject == null) {
			return;
		}

		if (currentItem.ProductType_ == CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Item) {
			if (currentItem.GetItemCategoryGroup () == ItemModel.Param.CategoryGroup.Debris_Weapon) {	// アイテムの欠片 武器
				// Weapon fragments turn the holder, which carries the main model and any second
				// model, at 20 degrees per DeltaTime3D unit; for example, 0.5 gives 10 degrees
				// this frame.
				productObject.transform.Rotate (0f, 20f * Singleton<TimeManager>.I.DeltaTime3D, 0f);
			} else {
				// Other items turn only the main model, at twice that rate.
				itemObject.transform.Rotate (0f, 40f * Singleton<TimeManager>.I.DeltaTime3D, 0f);
			}
		}
		else if (currentItem.ProductType_ == CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Weapon) {
			productObject.transform.Rotate (0f, 20f * Singleton<TimeManager>.I.DeltaTime3D, 0f);	// 武器
		}
		else if (currentItem.ProductType_ == CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Building) {		// 建築物
			itemObject.transform.Rotate (0f, 40f * Singleton<TimeManager>.I.DeltaTime3D, 0f);
		} else if (currentItem.ProductType_ == CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Gift) {		// ギフトの場合
			// Gifts are held at a fixed orientation every frame instead of turning.
			itemObject.transform.rotation = Quaternion.Euler (16f, 160f, 340f);
		}
	}
}
