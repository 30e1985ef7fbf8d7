/*
 * Shows a growth foundation panel. A coroutine opens one instance and waits for it to close. Open
 * fills the total reward, the five-digit price and the buy buttons from a
 * GrowthFoundationListModel, and adds one row for each reward. Claiming a row or buying sends a
 * network request while FrontalCollider is shown; on success, refreshUI fetches the list again and
 * updates the same widgets and rows in place. An error reply opens a Yes/No dialog: Yes retries
 * the same request and No changes to the fatal scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using App.Network;

public class UI_GrowthFoundation : FeatureBase
{
	public const string UI_PATH = "UI_GrowthFoundation";

	[SerializeField]
	private GameObject	gainObj		= null;

	[SerializeField]
	private UILabel		total_gain	= null;

    [SerializeField]
	private List<UISprite> priceNumber= null;

	[SerializeField]
	private GameObject	locationObj	= null;

	[SerializeField]
	private UIGrid		grid		= null;

	private List<UI_LoginStampItem>	listItems = new List<UI_LoginStampItem>();

	[SerializeField]
	private UIButton	buyButton	= null;

	[SerializeField]
	private UIButton	chargeButton= null;

	/// <summary>
	/// Shown while a claim request or a refresh is in flight. It is hidden again when the rows have
	/// been refreshed, or when an error leads to the fatal scene.
	/// </summary>
	[SerializeField]
	private GameObject	FrontalCollider = null;

	private System.Action<GrowthFoundationListModel> m_OnClose = null;

	/// <summary>
	/// Latest list data. Open sets it, each successful refresh replaces it, and close passes it to
	/// the caller of Open.
	/// </summary>
	private GrowthFoundationListModel	mGfData;

	/// <summary>
	/// Set while a panel is open, so a second OpenGrowthFoundation call ends at once without
	/// opening anything and without calling its onComplete.
	/// </summary>
	private static UI_GrowthFoundation	singleInstance = null;
	/// <summary>
	/// Coroutine that creates the panel under the system GUI camera and polls once per frame until
	/// close reports. It then clears the guard and passes the final list data to onComplete, so
	/// callers get the data as of the latest refresh.
	/// </summary>
	public static IEnumerator OpenGrowthFoundation(GrowthFoundationListModel gfData, System.Action<GrowthFoundationListModel> onComplete)
	{
		if (singleInstance != null)
		{
			yield break;
		}

		UI_GrowthFoundation gf = CNFeatureManager.I.AppendUI<UI_GrowthFoundation>(UI_PATH, Singleton<UIManager>.I.SystemGUICamera.transform, null);
		singleInstance = gf;

		bool isEnd = false;
		GrowthFoundationListModel gfModel = null;
		gf.Open(gfData,
		(GrowthFoundationListModel ret) =>
		{
			isEnd = true;
			gfModel = ret;
		});

		while(isEnd == false)
		{
			yield return new WaitForEndOfFrame();
		}

		singleInstance = null;
		onComplete(gfModel);
	}

	public void Open(GrowthFoundationListModel gfData, System.Action<GrowthFoundationListModel> onClose)
	{
		mGfData = gfData;
		m_OnClose = onClose;


		// Measures gainObj before the reward text and price change, so that the center x of its
		// bounds can be held in place below.
		Bounds gain_bounds_before = NGUIMath.CalculateRelativeWidgetBounds(gainObj.transform);
		total_gain.text	= mGfData.result.rewardGold.ToString();
        SetCostNumberDisplay(mGfData.result.requireGold, ref priceNumber);
		// Prices under 10000 use one position for locationObj and larger prices use another.
		if (mGfData.result.requireGold <10000)
		{
			//	1の位置から
			locationObj.gameObject.transform.localPosition = new Vector3(80.0f,-20.0f,0.0f);

		}else
		{
			//	100の位置から。
			locationObj.gameObject.transform.localPosition = new Vector3(92.0f,-20.0f,0.0f);

		}

		Bounds gain_bounds_after = NGUIMath.CalculateRelativeWidgetBounds(gainObj.transform);
		float delta;
		// The shift equals how far the center of the bounds moved, so subtracting it keeps the
		// group where it was. For example, if the center moves from 0 to 12, gainObj is placed 12
		// units further left.
		delta = gain_bounds_after.center.x - gain_bounds_before.center.x;

		gainObj.transform.localPosition = new Vector3(gainObj.transform.localPosition.x-delta,
												  	  gainObj.transform.localPosition.y,
													  gainObj.transform.localPosition.z);



		// 購入済なら「購入」ボタンは不要
		if (mGfData.result.bought == true)
		{
			// When the foundation is bought, both the buy and charge buttons are hidden. The other
			// branch only sets the buy button's enabled flag and never reactivates hidden buttons.
			buyButton.gameObject.SetActive(false);
			chargeButton.gameObject.SetActive(false);
		}
		else
		{
			// vip 2 未満なら「ファンド」購入できない
			if(Singleton<GlobalDataManager>.I.m_Player.status.vipLevel < 2)
			{
				buyButton.isEnabled = false;
			}
			else
			{
				buyButton.isEnabled = true;
			}
		}

		//	獲得目標
		for(int i=0; i<mGfData.result.foundationRewards.Count;i++)
		{
			// Each reward gets its own row under grid, with OnClickReceive as its claim callback.
			// Reposition then lays out the rows.
			UI_GrowthFoundationItem.OpenGrowthFoundationItem(mGfData.result.foundationRewards[i], OnClickReceive, grid.gameObject);
		}
		grid.Reposition();

	}


	/// <summary>
	/// Reports mGfData to the caller of Open, which ends the waiting coroutine, and then destroys
	/// the panel.
	/// </summary>
	void close()
	{
		if (m_OnClose != null)
		{
			m_OnClose(mGfData);
		}

		GameObject.Destroy(gameObject);
	}

    //　数値を表示スプライトにあてがう
    private void SetCostNumberDisplay(int setvalue, ref List<UISprite> numlist)
    {
        // Fills five sprites from the ten-thousands digit down, and each sprite stays hidden until
        // the first non-zero digit. For example, 1200 gives the digits 0,1,2,0,0: the first sprite
        // is hidden and the rest are named txt_1, txt_2, txt_0, txt_0. A value of 0 hides all five
        // sprites, the modulo drops any digit above the fifth, and a list that does not hold
        // exactly five sprites is left unchanged.
        int denominator = 10000;     //最大5桁　上位の桁がゼロなら非表示
        int buff_value = setvalue;

        if (numlist != null && numlist.Count == 5)
        {
            int listnum = 0;
            bool isValFlg = false;

            while (denominator >= 1)
            {
                int scalePower = (buff_value / denominator) % 10;
                if (scalePower > 0)
                {
                    isValFlg = true;
                }
                numlist[listnum].gameObject.SetActive(isValFlg);
                numlist[listnum].spriteName = "txt_" + scalePower.ToString();

                ++listnum;
                denominator /= 10;
            }
        }
    }

	/// <summary>
	/// Dispatches on the name of the pressed GameObject, so these strings must match the button
	/// object names exactly.
	/// </summary>
	private void OnButton(GameObject buttonObj)
	{
		switch(buttonObj.name)
		{
		// チャージボタン
		case "Button Charge" :
			// Refreshes only when the purchase screen reports that a purchase was made.
			openPurchaseUI(delegate (bool bPurchased) {
				if (bPurchased == true) {
					refreshUI();
				}
			});
			break;

		// 購入ボタン
		case "Button Buy Found" :
			buyFound();
			break;

		// 閉じるボタン
		case "Button Close" :
			close();
			break;
		}
	}

	/// <summary>
	/// Claims the reward for the row's grade. On an error, the dialog's Yes calls this again with
	/// the same row, and No hides FrontalCollider and leaves for the fatal scene.
	/// </summary>
	private void OnClickReceive(UI_GrowthFoundationItem item)
	{
		GrowthFoundationReceiveSender sender = new GrowthFoundationReceiveSender();
		sender.grade						= item.Reward.grade;

		// Blocks input until the claim finishes. The refresh that follows shows the collider
		// again, and refreshUI_grid_tmp hides it at the end.
		FrontalCollider.SetActive(true);

		Singleton<NetworkManager>.I.Request<GrowthFoundationReceiveSender, GrowthFoundationReceiveModel>(
			GrowthFoundationReceiveModel.URL, sender,
			delegate(GrowthFoundationReceiveModel ret)
		{
			if (ret.Error != Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result sel) {
					if (sel == Dialog.Result.Yes) {
						OnClickReceive(item);
					} else {
						FrontalCollider.SetActive(false);
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			  		}
				});
				return;
			}

			// When the row's effect finishes, the local present count goes up by one and the top
			// menu is redrawn if an OutGameManager exists. The list is then fetched again.
			item.ReceiveEffect( () => 
			{
				//	プレゼントボックスカウント
				Singleton<GlobalDataManager>.I.m_Player.status.presentNum++;
				if (Singleton<OutGameManager>.IsValid())		{ Singleton<OutGameManager>.I.Menu.RefreshTopMenu(); }

				FrontalCollider.SetActive(false);

				refreshUI();


			});
		},string.Empty,0);
	}

	void OnDestroy()
	{
		Util.GCCollect();
	}

	/// <summary>
	/// Fetches the list again and, on success, updates the total label, the price digits,
	/// locationObj and the buttons from the new data. It then hands the rows to a coroutine. On an
	/// error, Yes retries and No leaves for the fatal scene.
	/// </summary>
	private void refreshUI()
	{
		FrontalCollider.SetActive(true);

		Singleton<NetworkManager>.I.Request<GrowthFoundationListModel>(GrowthFoundationListModel.URL,
			(GrowthFoundationListModel ret) => 
		{
			if (ret.Error != Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result sel) {
					if (sel == Dialog.Result.Yes) {
						refreshUI();
					} else {
						FrontalCollider.SetActive(false);
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			  		}
				});
				return;
			}

			mGfData = ret;
			total_gain.text	= mGfData.result.rewardGold.ToString();
            SetCostNumberDisplay(mGfData.result.requireGold, ref priceNumber);
			if (mGfData.result.requireGold <10000)
			{
				//	1の位置から
				locationObj.gameObject.transform.localPosition = new Vector3(80.0f,-20.0f,0.0f);
			}else
			{
				//	100の位置から。
				locationObj.gameObject.transform.localPosition = new Vector3(92.0f,-20.0f,0.0f);
			}


			// 購入済なら「購入」ボタンは不要
			if (mGfData.result.bought == true)
			{
				buyButton.gameObject.SetActive(false);
				chargeButton.gameObject.SetActive(false);
			}
			else
			{
				// vip 2 未満なら「ファンド」購入できない
				if (Singleton<GlobalDataManager>.I.m_Player.status.vipLevel < 2) {
					buyButton.isEnabled = false;
				} else {
					buyButton.isEnabled = true;
				}
			}

			StartCoroutine(refreshUI_grid_tmp());

		},string.Empty,0,false);
	}

	/// <summary>
	/// For each reward, finds the existing row with the same grade and reopens it with the new
	/// data, which also restores its claim callback. Rewards with no matching row get a new one,
	/// and rows whose grade no longer appears are left as they are.
	/// </summary>
	IEnumerator refreshUI_grid_tmp()
	{
		// 一覧
		UI_GrowthFoundationItem[] items = grid.GetComponentsInChildren<UI_GrowthFoundationItem>();
		for (int i = 0; i < mGfData.result.foundationRewards.Count; i++) {
			bool found = false;
			foreach (UI_GrowthFoundationItem item in items) {
				if (item.Reward.grade == mGfData.result.foundationRewards[i].grade) {
					item.Open (mGfData.result.foundationRewards [i], OnClickReceive);
					found = true;
					break;
				}
			}
			if (found == false) {
				UI_GrowthFoundationItem.OpenGrowthFoundationItem(mGfData.result.foundationRewards[i], OnClickReceive, grid.gameObject);
			}
		}
		// Yields once, then repositions the grid and hides FrontalCollider.
		yield return new WaitForSeconds(0.0f);
		grid.Reposition();
		FrontalCollider.SetActive(false);
	}

	/// <summary>
	/// Loads the purchase prefab under the system GUI camera at unit scale and at the origin. When
	/// that screen closes, it is destroyed and OnComplete is told whether a purchase happened.
	/// </summary>
	private void openPurchaseUI(System.Action<bool> OnComplete)
	{
		// 購入UI作成.
		GameObject obj = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
		obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;

		// UI終了時のコールバック設定.
		UI_Purchase purchase = obj.GetComponent<UI_Purchase>();
		purchase.m_OnClose = delegate(bool bPurchased) {
			Object.Destroy(purchase.gameObject);
			OnComplete(bPurchased);
		};
	}

	/// <summary>
	/// Compares the player's crystal with requireGold; an equal amount counts as enough, for
	/// example 500 against a price of 500. With enough, a confirmed dialog leads to onBuy. With too
	/// little, the dialog offers the purchase screen and refreshes after a purchase.
	/// </summary>
	private void buyFound()
	{
		// 砂が足りてる
		if (Singleton<GlobalDataManager>.I.m_Player.status.crystal >= mGfData.result.requireGold) {
			string message = string.Format(Singleton<MessageManager>.I.GetLocallizeMessage (Message.Localize_msg.GROWTH_FOUNDATION_BUY),mGfData.result.requireGold);
			// 「成長ファンドを猫砂で獲得しますか？」
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, delegate (Dialog.Result sel) {
				if (sel == Dialog.Result.Yes) {
					onBuy();
				}
			}, false);
		// 砂が足りていない
		} else {
			string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY);
			// 「猫砂が足りません。購入しますか？」
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, delegate (Dialog.Result sel) {
				if (sel == Dialog.Result.Yes) {
					openPurchaseUI(delegate (bool bPurchased) {
						if (bPurchased == true) {
							refreshUI();
						}
					});
				}
			}, false);
		}
	}

	/// <summary>
	/// Sends the current crystal count. On an error, Yes retries with a freshly read count and No
	/// goes to the fatal scene. A reply without an error branches on result.success.
	/// </summary>
	private void onBuy()
	{
		GrowthFoundationBuySender sender = new GrowthFoundationBuySender();
		sender.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;

		Singleton<NetworkManager>.I.Request<GrowthFoundationBuySender, GrowthFoundationBuyModel>(
			GrowthFoundationBuyModel.URL, sender,

			delegate(GrowthFoundationBuyModel ret) {
				if (ret.Error != Error.None) {
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result sel) {
						if (sel == Dialog.Result.Yes) {
							onBuy();
						} else {
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					return;
				}

				if (ret.result.success == true) {
					onBuySuccess(ret);
				} else {
					onBuyFailed();
				}
			}
		,string.Empty,0);
	}

	private void onBuySuccess(GrowthFoundationBuyModel ret)
	{
		// Deducts the price locally and marks the GlobalDataManager copy of the list as bought.
		// mGfData itself is replaced by the refresh that runs after the OK dialog.
		Singleton<GlobalDataManager>.I.m_Player.status.crystal -= mGfData.result.requireGold;
		if (Singleton<OutGameManager>.IsValid()) { Singleton<OutGameManager>.I.Menu.RefreshTopMenu(); }

		Singleton<GlobalDataManager>.I.growthFoundationListModel.result.bought = true;
		string message = Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.GROWTH_FOUNDATION_BUY_SUCCESS);
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, delegate (Dialog.Result sel) {
			refreshUI();
		}, false);
	}

	/// <summary>
	/// Offers the purchase screen and refreshes if a purchase is made.
	/// </summary>
	private void onBuyFailed()
	{
		string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY);
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, delegate (Dialog.Result sel) {
			if (sel == Dialog.Result.Yes) {
				openPurchaseUI(delegate (bool bPurchased) {
					if (bPurchased == true) {
						refreshUI();
					}
				});
			}
		}, false);
	}

}
