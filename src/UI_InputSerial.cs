/*
 * Shows a list of redeemable code rows and sends each entered code to the server. Open stores the
 * completion callback and starts the SetupSerialList coroutine. The coroutine requests the
 * transfer-code list, waits frame by frame until it arrives, then builds one row per code plus a
 * gift-code row, each wired to OnSendSerial. OnSendSerial picks the invite, gift or normal request
 * by the row's type; each request blocks input with FrontalCollider until the reply comes and then
 * shows a result dialog. Close destroys the rows, hides the object and invokes the completion
 * callback once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using App.Network;

public class UI_InputSerial : MonoBehaviour
{
	/// <summary>
	/// Gap in local units added below each row's Height when rows are stacked downward.
	/// </summary>
	const int ItemOffset = 30;
	
	[SerializeField]
	GameObject m_ListObject;
	[SerializeField]
	UILabel m_LabelNotFound;

	/// <summary>
	/// Set by Open and nulled by Close right after it is invoked, so it fires at most once per
	/// Open.
	/// </summary>
	System.Action completeCallback;

	/// <summary>
	/// Rows built by SetupSerialList. DestroySerialList empties this both before building and on
	/// Close, so rows do not pile up when the panel is reopened.
	/// </summary>
	List<UI_SerialCodeListItem> listItems = new List<UI_SerialCodeListItem>();
	
	public void Open(System.Action onComplete)
	{
		// Activated first because Unity does not start a coroutine on an inactive GameObject, and
		// StartCoroutine is called below.
		gameObject.SetActive(true);

		m_LabelNotFound.text = Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.UI_InputSerial_NotFound);
        // Requires a child named Title with a child named TitleLabel; if either is missing, the
        // chained lookup ends in a null reference.
        transform.FindChild("Title").FindChild("TitleLabel").gameObject.GetComponent<UILabel>().text = Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.UI_InputSerial_Title);
		// The not-found label stays hidden until SetupSerialList knows whether any transfer code
		// came back.
		m_LabelNotFound.gameObject.SetActive(false);
		
		completeCallback = onComplete;
		
		StartCoroutine(SetupSerialList());
	}
	
	public void Close()
	{
		// Rows are destroyed before the object is hidden and the callback runs.
		DestroySerialList();
		
		gameObject.SetActive(false);
		
		if(completeCallback != null)
		{
			completeCallback();
			completeCallback = null;
		}
	}

	System.Collections.IEnumerator SetupSerialList()
	{
		// Clears any rows left from an earlier Open before the new request goes out.
		DestroySerialList();

		// 取得結果
		SerialListModel.Param serialList = null;

		// 引き継ぎコードリスト取得リクエスト
		RequestSerialList(delegate(SerialListModel.Param ret)
		{
			// The coroutine polls this captured local. RequestSerialList calls back only on
			// success; on error it either retries or leaves for the Fatal scene, so the loop keeps
			// waiting until a retry succeeds.
			serialList = ret;
		});
		
		// データ受信完了を待つ
		while(serialList == null)
		{
			// Checks once per frame until the callback has assigned the list.
			yield return new WaitForEndOfFrame();
		}
		
		UI_SerialCodeListItem item = null;
		Vector3 pos = Vector3.zero;

		// 引き継ぎコード
		foreach(SerialListModel.Serial serial in serialList.serials)
		{
			// Rows stack downward from y = 0. With Height 100 and ItemOffset 30, the first row
			// sits at 0, the second at -130, and after two codes the gift row sits at -260.
			item = CreateListItem(pos);
			item.Setup(serial.id, serial.name, serial.endDate.date, UI_SerialCodeListItem.SerialType.Serial, OnSendSerial);
			pos.y -= (item.Height + ItemOffset);
			
			listItems.Add(item);
		}

		// ギフトコード
		item = CreateListItem(pos);
		// The gift row has id 0, no end date and type Gift, so OnSendSerial sends its text to
		// RequestGiftCode.
		item.Setup(0, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_SERIAL_GIFT), string.Empty, UI_SerialCodeListItem.SerialType.Gift, OnSendSerial);
		// The length limit of 50 is set only on the gift row.
		item.SetSerialLength(50);
		pos.y -= (item.Height + ItemOffset);

		listItems.Add(item);

		// 結果が0件のときのメッセージの表示
		// The gift row is always there, so the label tells whether any transfer code came.
		bool isHasSerial = serialList.serials.Count > 0;
		m_LabelNotFound.gameObject.SetActive(!isHasSerial);

		yield break;
	}

	UI_SerialCodeListItem CreateListItem(Vector3 pos)
	{
		GameObject item = Instantiate(Resources.Load("UI/Prefabs/UI_SerialCodeListItem")) as GameObject;
		// Parent is set first and local position, scale and rotation are reset afterwards, because
		// assigning transform.parent keeps world values and would otherwise distort the row in the
		// list's local layout.
		item.transform.parent = m_ListObject.transform;
		item.transform.localPosition = pos;
		item.transform.localScale = Vector3.one;
		item.transform.localRotation = Quaternion.identity;

		return item.GetComponent<UI_SerialCodeListItem>();
	}

	void DestroySerialList()
	{
		foreach(UI_SerialCodeListItem item in listItems)
		{
            Destroy(item.gameObject);
		}
		
		// Cleared after destroying so the next call does not try to destroy the same rows again.
		listItems.Clear();
	}

	void OnButton(GameObject buttonObj)
	{
		switch(buttonObj.name)
		{
		case "ButtonClose":	// 戻るボタン
			Close();
			break;
		}
	}

	// 返還処理
    void OnSendSerial(int id, string serial, UI_SerialCodeListItem.SerialType type)
	{
		// Dispatch goes by the row's type: Invite and Gift send only the code, and every other
		// type goes to RequestSerialCode with the row's id.
		if (type == UI_SerialCodeListItem.SerialType.Invite) {
			// フレンドコード
			RequestInviteCode (serial);
		}else if (type == UI_SerialCodeListItem.SerialType.Gift) {
			// ギフトコード
			RequestGiftCode (serial);
		}else {
            // 引き継ぎコード
			RequestSerialCode (id, serial);
		}
	}

	/// ----------------------------------------------
	/// リクエスト
	/// ----------------------------------------------

	// 引き継ぎコードリスト取得
    void RequestSerialList(System.Action<SerialListModel.Param > onComplete)
    {
        // Input is blocked while the list request runs.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<SerialListModel>(SerialListModel.URL, (SerialListModel ret) =>
        {
            // Unlike the redeem requests, the collider is released before the error check, so the
            // retry dialog can be answered; choosing No leaves for the Fatal out-game scene.
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            if (ret.Error != Error.None )
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        // リトライ
                        RequestSerialList(onComplete);
                    }
                    else
                    {
                        // プレタイトルに戻す
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
                return;
            }

            if (onComplete != null)
            {
                // Hands ret.result to SetupSerialList, which ends its wait loop once this value is
                // non-null.
                onComplete.Invoke(ret.result);
            }
        });
    }

	// 通常のシリアルコードの引き換え
    void RequestSerialCode(int id, string serial)
	{
		// The request carries both the row's id and the typed code.
		SerialInputModel.Request req = new SerialInputModel.Request();
		req.id = id;
		req.code = serial;

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<SerialInputModel.Request, SerialInputModel>(SerialInputModel.Request.URL, req, (ret) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

			// The listed errors each get a single OK dialog and the panel stays open for another
			// try. Any other error offers a retry that resends the same id and code, and declining
			// moves to the Fatal scene.
			switch (ret.Error)
			{
			// エラーケース
			case Error.ERR_USER_CODE_ALREADY_USED_CODE:           // 使用済み招待コード
			case Error.ERR_USER_CODE_IS_TOO_SHORT:                // 招待コード短すぎます
			case Error.ERR_USER_CODE_IS_TOO_LONG:                 // 招待コード長すぎます
			case Error.ERR_USER_CODE_HAS_CANNOT_USE_CHARACTER:    // 無効な文字です"
			case Error.ERR_USER_CODE_NOT_FOUND:                   // 招待者がいません
			case Error.ERR_USER_LOGINBONUS:                       // ログインボーナスが存在しない
			case Error.ERR_USER_ALREADY_EXIST_INVITE_CODE:        // 招待コード 既にあります
			case Error.ERR_SERIAL_EMPTY_ID:                       // シリアル身分証明書はありません
			case Error.ERR_SERIAL_EMPTY_CODE:                     // シリアルコードはありません
			case Error.ERR_SERIAL_NOT_INPUT_PERIOD:               // 入力期間外です
			case Error.ERR_SERIAL_INPUT_LOCK:                     // 現在シリアルコード入力不可
			case Error.ERR_SERIAL_CODE_IS_INVALID:                // 無効のシリアルコードです
			case Error.ERR_SERIAL_CODE_IS_ALREADY_USED:           // 既に使用したシリアルコードです
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error);
				break;
				
			default:
				// Success shows the server's message. Dismissing that dialog calls Close, which
				// destroys the rows and fires completeCallback.
				if (ret.Error == Error.None)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.result.message, sel => {
						Close();
					});
				}
				else
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
					{
						if (sel == Dialog.Result.Yes)
						{
							RequestSerialCode(id, serial);
						}
						else
						{
					    	// プレタイトルに戻す
					    	SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
	                });
				}
				break;
			}
		});
	}

    // 招待コードの引き換え
    void RequestInviteCode(string inviteCode)
    {
        // Invite codes go to the user-info endpoint, which returns updated user info instead of a
        // message.
        UserInfoModel.RequestInputInviteCode request = new UserInfoModel.RequestInputInviteCode();
        request.inviteCode = inviteCode;

        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<UserInfoModel.RequestInputInviteCode, UserInfoModel>(UserInfoModel.RequestInputInviteCode.URL, request, (ret) =>
        {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

            // Uses the same error list and the same retry or Fatal handling as RequestSerialCode.
            switch (ret.Error)
            {
                // エラーケース
                case Error.ERR_USER_CODE_ALREADY_USED_CODE:           // 使用済み招待コード
                case Error.ERR_USER_CODE_IS_TOO_SHORT:                // 招待コード短すぎます
                case Error.ERR_USER_CODE_IS_TOO_LONG:                 // 招待コード長すぎます
                case Error.ERR_USER_CODE_HAS_CANNOT_USE_CHARACTER:    // 無効な文字です"
                case Error.ERR_USER_CODE_NOT_FOUND:                   // 招待者がいません
                case Error.ERR_USER_LOGINBONUS:                       // ログインボーナスが存在しない
                case Error.ERR_USER_ALREADY_EXIST_INVITE_CODE:        // 招待コード 既にあります
                case Error.ERR_SERIAL_EMPTY_ID:                       // シリアル身分証明書はありません
                case Error.ERR_SERIAL_EMPTY_CODE:                     // シリアルコードはありません
                case Error.ERR_SERIAL_NOT_INPUT_PERIOD:               // 入力期間外です
                case Error.ERR_SERIAL_INPUT_LOCK:                     // 現在シリアルコード入力不可
                case Error.ERR_SERIAL_CODE_IS_INVALID:                // 無効のシリアルコードです
                case Error.ERR_SERIAL_CODE_IS_ALREADY_USED:           // 既に使用したシリアルコードです
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error);
                    break;

                default:
                    if (ret.Error == Error.None)
                    {
                        // プレイヤー情報を更新
                        Singleton<GlobalDataManager>.I.m_Player.info = ret.result;

                        // フレンドコードからの申請は表示するメッセージは違います。だからこちらで表示する
                        string szMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_SERIAL_COMPLETE_2);
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, szMessage, (sel) => {
                            Close();
                        });

                    }
                    else
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
                        {
                            if (sel == Dialog.Result.Yes)
                            {
                                RequestInviteCode(inviteCode);
                            }
                            else
                            {
                                // プレタイトルに戻す
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                    }
                    break;
            }
        });
    }

    // ギフトコードの引き換え
	void RequestGiftCode(string serial)
	{
		// Gift codes send only the code text; the row id is not used.
		SerialGiftInputModel.Request req = new SerialGiftInputModel.Request();
		req.giftCode = serial;
		
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<SerialGiftInputModel.Request, SerialGiftInputModel>(SerialGiftInputModel.URL, req, ret =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

            string szMessage = string.Empty;
            // Specific gift-code errors are matched first; default handles both success and any
            // other error. Every failure text formats the exchange-failed template with
            // ret.result.name and a reason message, so error paths also read ret.result.
            switch (ret.Error)
			{
            default:
                if (ret.Error == Error.None)
			    {
                    // A reply with no error can still report failure through success; only the
                    // value 1 counts as redeemed.
                    if (ret.result.success != 1)
                    {
                        szMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_SERIAL_GIFT_EXCHANGE_FAILED),
                            ret.result.name,
                            Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_SERIAL_GIFT_CODE_FAILED));
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, szMessage);
                    }
                    else
                    {
                        StringBuilder sbRewards = new StringBuilder();
                        foreach (SerialGiftInputModel.GiftItem item in ret.result.rewards)
                        {
                            // Each reward becomes one line of name, "x" and count. For example,
                            // rewards Gem 10 and Potion 3 give "Gemx10\nPotionx3\n" for the
                            // success template.
                            sbRewards.Append(item.name).Append("x").Append(item.num).Append("\n");
                        }

                        // ギフトを受け取るボタンをつける。
                        Transform anchorParent = Singleton<UIManager>.I.CommonUI.CurrentDialog.transform.GetChild(0);
                        UISprite buttonYes = anchorParent.FindChild("Button OK").GetComponent<UISprite>();
                        GameObject anchortarget = anchorParent.FindChild("Sprite BG").gameObject;
                        GameObject anchorObj = CNFeatureManager.I.InstantiateWithParent("Resources_CN/UI/Prefabs/UI_Present_Entrance", anchorParent);
                        UI_Present_Entrance anchor = anchorObj.GetComponent<UI_Present_Entrance>();
                        // Opening the entrance closes the dialog with Result.No, shows Button OK
                        // again so the shared dialog is restored, and then closes this panel.
                        anchor.m_OnOpen = () =>
                        {
                            Singleton<UIManager>.I.CommonUI.CurrentDialog.Close(Dialog.Result.No);
                            buttonYes.gameObject.SetActive(true);
                            this.Close();
                        };
                        anchor.SetAnchorTarget(anchortarget);

                        szMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_SERIAL_GIFT_EXCHANGE_SUC),
                            ret.result.name,
                            sbRewards.ToString());
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, szMessage);
                        // 同じダイアログを使いまわすので、Yesは非表示にする。
                        buttonYes.gameObject.SetActive(false);
                    }
				}
				else
				{
                    // An error that no case lists gets the time-out reason text.
                    szMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_SERIAL_GIFT_EXCHANGE_FAILED),
                        ret.result.name,
                        Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_SERIAL_GIFT_CODE_TIME_OUT));
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, szMessage);
				}
                break;

            // Each specific error uses the same template and differs only in the reason message,
            // e.g. a missing code gets the not-found reason.
            case Error.ERR_GIFTCODE_CODE_NOT_EXIST:
                szMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_SERIAL_GIFT_EXCHANGE_FAILED),
                    ret.result.name,
                    Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_SERIAL_GIFT_CODE_NOT_FOUND));
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, szMessage);
                break;

            case Error.ERR_GIFTCODE_ALREADY_TAKEN:
                szMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_SERIAL_GIFT_EXCHANGE_FAILED),
                    ret.result.name,
                    Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_SERIAL_GIFT_CODE_ALREADY_TAKEN));
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, szMessage);
                break;

            case Error.ERR_GIFTCODE_CODE_USED:
                szMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_SERIAL_GIFT_EXCHANGE_FAILED),
                    ret.result.name,
                    Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_SERIAL_GIFT_CODE_ALREADY_USED));
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, szMessage);
                break;

            case Error.ERR_GIFTCODE_GIFT_CODE_FAILED:
                szMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_SERIAL_GIFT_EXCHANGE_FAILED),
                    ret.result.name,
                    Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_SERIAL_GIFT_CODE_FAILED));
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, szMessage);
                break;

            case Error.ERR_GIFTCODE_CAMPAIGN_TIME_OUT:
                szMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_SERIAL_GIFT_EXCHANGE_FAILED),
                    ret.result.name,
                    Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_SERIAL_GIFT_CODE_TIME_OUT));
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, szMessage);
                break;
            }
		});
	}
}
