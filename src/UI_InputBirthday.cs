/*
 * Lets the player pick a birth year and month, registers them with the server and reports the
 * outcome through m_OnClose. OnButton sends the OK button to RequestUpdateBirthday. That method
 * reads the texts of m_LabelYear and m_LabelMonth, shows a warning for empty or out-of-range
 * values, and otherwise asks for confirmation. A Yes answer calls SendBirthDay, which blocks input
 * with FrontalCollider, sends the request, stores the returned player info in GlobalDataManager
 * and invokes m_OnClose(true). The Back button, and declining a retry after a network error,
 * invoke m_OnClose(false).
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_InputBirthday : MonoBehaviour
{
    [SerializeField]
    private UIInput m_InputComment;

    /// <summary>
    /// The success and Back paths null this after calling it, so it fires once on those paths. A
    /// declined retry in SendBirthDay calls it with false and leaves it set.
    /// </summary>
    public System.Action<bool> m_OnClose;    // OK のときはTrueを渡す

    [SerializeField]
    private UIPopupList m_PopupYear;     // 年
    [SerializeField]
    private UIPopupList m_PopupMonth;    // 月

    private List<string> m_ListStringYear = new List<string>();  // "年"を追加した文字列データ
    private List<string> m_ListStringMonth = new List<string>(); // "月"を追加した文字列データ

    [SerializeField]
    private UILabel m_LabelYear;     // 年
    [SerializeField]
    private UILabel m_LabelMonth;    // 月

    private int m_nYear = 0;
    private int m_nMonth = 0;

    [SerializeField]
    private UI_NumSelector m_YearSelector;
    [SerializeField]
    private UI_NumSelector m_MonthSelector;
	
	// ユーザーは誕生日を登録しているか
	public static bool hasUserRegisterBirthDay ()
	{
      // Returns true without looking at any player data.
      return true;
	}

    // ***************************************************************************

    // SUI利用登録しているか
    public static bool IsUserEnableCommunity()
    {
       // Reads the flag from the player info object that SendBirthDay replaces on success, so it
       // reflects the latest registration reply.
       return Singleton<GlobalDataManager>.I.m_Player.info.communityFlag;
    }


    public void Setup()
    {
    }

    //***************************************************************************

    void RequestUpdateBirthday()
	{
        UserRegisterBirthdaySendParam sendParam = new UserRegisterBirthdaySendParam();
        // Year and month are taken from the label texts, not from the selectors, so whatever the
        // labels show when OK is pressed is what gets validated and sent.
        sendParam.year = m_LabelYear.text;
        sendParam.month = m_LabelMonth.text;
        // Only year and month are collected; the day is always sent as "1".
        sendParam.day = "1";    

        // イレギュラー対応
        int iTemp = 0;
        // The branches run in order and all show the same warning, so an empty field is caught
        // before any number check. For example, year "1899" fails the year range of 1900 to 2050,
        // and year "2000" with month "13" fails the month range of 1 to 12.
        if (string.IsNullOrEmpty(sendParam.year) || string.IsNullOrEmpty(sendParam.month))
        {
            // 入力ミス
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_BIRTHDAY), null);
        }
        else if (!int.TryParse(sendParam.year, out iTemp) || iTemp < 0 || iTemp < 1900 || iTemp > 2050)
        {
            // 入力ミス
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_BIRTHDAY), null);
        }
        else if (!int.TryParse(sendParam.month, out iTemp) || iTemp < 1 || iTemp > 12)
        {
            // 入力ミス
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_BIRTHDAY), null);
        }
        else
        {
            // ※不正チェックをしていないので、入力チェックはサーバ側でする。

            // 決定しますか?
            string szMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONFIRM_BIRTHDAY), sendParam.year, sendParam.month);
            // The request is sent only from the Yes callback; answering No just closes the dialog
            // and does not invoke m_OnClose.
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, szMessage, (sel) =>
            {
                // はい
                if (sel == Dialog.Result.Yes)
                {
                    SendBirthDay(sendParam);
                }
            });
        }
    }

    //***************************************************************************

    void SendBirthDay(UserRegisterBirthdaySendParam sendParam)
    {
        // Input stays blocked from here until the user answers the error or success dialog,
        // because the collider is reset only inside those dialog callbacks.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        // サーバへ登録
        Singleton<NetworkManager>.I.Request<UserRegisterBirthdaySendParam, UserBirthdayModel>(UserBirthdayModel.URL, sendParam, (ret) =>
        {
            // Any network error offers a retry instead of closing, so the registration is not
            // reported as finished.
            if (ret.Error != App.Network.Error.None)
            {
                // 例外
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
                {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    if (sel == Dialog.Result.Yes)
                    {
                        // A retry resends the same sendParam through a recursive call, which
                        // blocks input again before the new request.
                        SendBirthDay(sendParam);
                    }
                    else
                    {
                        if (m_OnClose != null)
                        {
                            m_OnClose(false);
                        }
                    }
                });

                return;
            }

            // On success the whole player info object is replaced with the server's result.
            Singleton<GlobalDataManager>.I.m_Player.info = ret.result;

            // **************************************************

            // メッセージ表示 OK時は非表示に戻る
            string szMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REGISTER_BIRTHDAY);
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, szMessage, (sel) =>
            {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                // OK
                if (m_OnClose != null)
                {
                    m_OnClose(true);
                    // Nulled after the call so a later Back press cannot report a second result.
                    m_OnClose = null;
                }
            });
        });
    }
    //***************************************************************************
    // オブジェクト
    //***************************************************************************

    // ボタン
    private void OnButton(GameObject buttonObj)
    {
        string name = buttonObj.name;

        // Buttons are told apart by GameObject name, so renaming the button objects breaks this
        // routing; unknown names do nothing.
        switch (name)
        {
            // OK
            case "Button OK": RequestUpdateBirthday(); break;

            // 戻るボタン
            case "Button Back":
                if (m_OnClose != null)
                {
                    // キャンセル
                    m_OnClose(false);
                    m_OnClose = null;
                }
                break;
        }
    }
}
